/*
 * Steers from device tilt: Start resets and calibrates the accelerometer, and each Update turns by
 * 0.06 times its y reading. Tilt beyond 0.25 passes GyroManager's skid threshold of 0.015.
 */
using UnityEngine;

public class MobileControls : InputController {
	public Vector3 accelerometerOrientation;
	MovementController moveControls;
	EffectsController effectsControls;
	public float turnValue;
	private float turnSpeed = 0.06f;
	
	public override void Start () {
		base.Start();
		Accelerometer.Reset();
		Accelerometer.CalibrateAccelerometer();
		moveControls = GetComponent<MovementController>();
		effectsControls = GetComponent<EffectsController>();

	}
	
	private void Update () {
		accelerometerOrientation = Accelerometer.GetAccelerometer();
		turnValue = turnSpeed * accelerometerOrientation.y;
		Turn(turnSpeed * accelerometerOrientation.y);
	}
}
