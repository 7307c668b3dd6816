using UnityEngine;

public class AchievementRecord : MonoBehaviour {

	[HideInInspector]
	public UISprite background;
	[HideInInspector]
	public UILabel label;
	// Use this for initialization
	void Awake () {
		// Needs child transforms named "Background" and "Label", found in Awake before any other
		// script reads them.
		background = Tools.getBoneInTransform(transform, "Background").GetComponent<UISprite>();
		label = Tools.getBoneInTransform(transform, "Label").GetComponent<UILabel>();
	}
	
	// Update is called once per frame
	void Update () {
	}
}
