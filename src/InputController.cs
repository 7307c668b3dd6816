/*
 * Base for the input sources: Start finds the GyroManager on the same object, and Turn and Boost
 * pass straight to it.
 */
using UnityEngine;

public class InputController : MonoBehaviour {
	[HideInInspector] public GyroManager gyroManager;
	
	public virtual void Start () {
		gyroManager = GetComponent<GyroManager>();
	}
	
	public void Turn( float angle )
	{
		gyroManager.TurnGyro( angle );
	}
	
	public void Boost()
	{
		gyroManager.Boost();
	}
}
