using UnityEngine;

public class EveryplayManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
}
