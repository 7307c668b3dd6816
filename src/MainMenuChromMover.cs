/*
 * Scrolls the environment map on the mesh's second material leftward at one unit per second,
 * wrapping the offset back by 2.
 */
using UnityEngine;

public class MainMenuChromMover : MonoBehaviour {

	public Material chrome;
	private Renderer mesh;
	private float offset = 0f;
	
	
	private void Start () {
		mesh = GetComponent<SkinnedMeshRenderer>();
		chrome = mesh.materials[1];
	}
	private void Update () {
		
		chrome.SetTextureOffset("_EnvMap", new Vector2(-offset,0));
		offset+=Time.deltaTime;
		if (offset>2f){
			offset -=2f;
		}
	}
}
