using UnityEngine;

/// <summary>
/// A rider entering the out-of-bounds volume under the track dies.
/// </summary>
public class OutOfBounds : MonoBehaviour {
	
	void OnTriggerEnter(Collider other) {
		GyroManager gyro = other.GetComponent<GyroManager>();
		if (gyro) {
			gyro.Die();
		}
	}
}
