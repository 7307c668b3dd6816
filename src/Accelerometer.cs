using UnityEngine;

/// <summary>
/// Device tilt measured against a calibrated level.
/// </summary>
public static class Accelerometer {
	static Vector3 calibration = Vector3.zero;
	
	public static void Reset() {
		calibration = Vector3.zero;
	}
	
	/// <summary>
	/// Takes the present tilt as level.
	/// </summary>
	public static void CalibrateAccelerometer() {
		calibration = Input.acceleration;
	}
	
	public static Vector3 GetAccelerometer() {
		return Input.acceleration - calibration;
	}
}
