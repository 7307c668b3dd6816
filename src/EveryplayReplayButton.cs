using UnityEngine;

public class EveryplayReplayButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	void OnClick () {
	}
}
