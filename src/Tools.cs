using UnityEngine;
using System.Collections;

/// <summary>
/// Small helpers shared by the scripts: bone lookup by name, parenting, shuffling and saved flags.
/// </summary>
public static class Tools {
	
	/// <summary>
	/// Depth-first search by name through the children, each checked before its own children, and
	/// the transform itself last, so a piece whose mesh child carries the piece's name finds the
	/// child, while a search from above finds the piece first. Null when none matches.
	/// </summary>
	public static Transform getBoneInTransform(Transform t, string name) {
		Transform found = FindInChildren(t, name);
		if (found == null && t.name == name) {
			found = t;
		}
		return found;
	}
	
	static Transform FindInChildren(Transform t, string name) {
		foreach (Transform child in t) {
			if (child.name == name) {
				return child;
			}
			Transform found = FindInChildren(child, name);
			if (found != null) {
				return found;
			}
		}
		return null;
	}
	
	public static void SnapToParent(Transform child, Transform parent) {
		child.parent = parent;
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;
	}
	
	/// <summary>
	/// Fisher-Yates shuffle in place using Unity's Random.
	/// </summary>
	public static void RandomizeArray(ArrayList array) {
		for (int i = array.Count - 1; i > 0; i--) {
			int r = Random.Range(0, i + 1);
			object tmp = array[i];
			array[i] = array[r];
			array[r] = tmp;
		}
	}
	
	/// <summary>
	/// Flags are saved as the ints 1 and 0.
	/// </summary>
	public static bool GetBool(string key, bool defaultValue) {
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
	}
	
	public static void SetBool(string key, bool value) {
		PlayerPrefs.SetInt(key, value ? 1 : 0);
		PlayerPrefs.Save();
	}
}
