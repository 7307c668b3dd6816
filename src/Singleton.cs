using UnityEngine;

/// <summary>
/// Gives the scene's one component of type T, making an object to hold it when there is none.
/// </summary>
public static class Singleton<T> where T : MonoBehaviour {
	static T instance;
	
	public static T Instance {
		get {
			// The cached component is dropped once it is destroyed, for example by a scene load.
			if (instance == null) {
				instance = Object.FindObjectOfType<T>();
				if (instance == null) {
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return instance;
		}
	}
}
