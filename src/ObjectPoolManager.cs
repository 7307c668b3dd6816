using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One ObjectPool per prefab. Objects made here go back to the pool they came from.
/// </summary>
public static class ObjectPoolManager {
	static Dictionary<GameObject, ObjectPool> pools = new Dictionary<GameObject, ObjectPool>();
	static Dictionary<GameObject, ObjectPool> owners = new Dictionary<GameObject, ObjectPool>();
	
	public static GameObject CreatePooled(GameObject prefab, Vector3 position, Quaternion rotation) {
		ObjectPool pool;
		// A pool object destroyed by a scene load is replaced by a new, empty one.
		if (!pools.TryGetValue(prefab, out pool) || pool == null) {
			pool = new GameObject(prefab.name + " Pool").AddComponent<ObjectPool>();
			pool.Prefab = prefab;
			pools[prefab] = pool;
		}
		
		GameObject obj = pool.Instanciate(position, rotation);
		owners[obj] = pool;
		return obj;
	}
	
	/// <summary>
	/// Recycles the object into its pool; an object no live pool owns is destroyed.
	/// </summary>
	public static void DestroyPooled(GameObject obj) {
		ObjectPool pool;
		if (owners.TryGetValue(obj, out pool) && pool != null) {
			pool.Recycle(obj);
		} else {
			Object.Destroy(obj);
		}
	}
}
