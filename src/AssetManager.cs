using UnityEngine;

/// <summary>
/// Holds the player's damage textures for the three health bands.
/// </summary>
public class AssetManager : MonoBehaviour {
	public static AssetManager instance;
	public Texture gyroHi, gyroMed, gyroLow;
	
	void Awake() {
		instance = this;
	}
}
