/*
 * Forwards this object's trigger enter, stay and exit callbacks as events carrying its own
 * transform and the other collider. They fire only while a controller is set and a handler is
 * subscribed.
 */
using UnityEngine;

public class RegisterTrigger : MonoBehaviour {
	
	public Component controller;

	public delegate void RegisterTriggerEvent(Object[] info);
	public event RegisterTriggerEvent TriggerEnter;
	public event RegisterTriggerEvent TriggerStay;
	public event RegisterTriggerEvent TriggerExit;
	
	void OnTriggerEnter(Collider other) {
		if (controller && TriggerEnter != null) {
			TriggerEnter(new Object[]{transform,other});
		}
	}
	
	void OnTriggerStay(Collider other) {
		if (controller && TriggerStay != null) {
			TriggerStay(new Object[]{transform,other});
		}
	}
	
	void OnTriggerExit(Collider other) {
		if (controller && TriggerExit != null) {
			TriggerExit(new Object[]{transform,other});
		}
	}
}
