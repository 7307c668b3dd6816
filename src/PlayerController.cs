/*
 * Only the Player-tagged object registers its CameraNode transform with the camera manager.
 */
using UnityEngine;

public class PlayerController : BaseController {
	
	Transform cameraNode;
	
	
	void Start () {
		if (tag == "Player") {
			cameraNode = Tools.getBoneInTransform(transform,"CameraNode");
			CameraManager.instance.RegisterTarget(cameraNode,true);
		}
	}
}
