/*
 * Blends the fog colour by a phase that bounces between 0 and 1, then moves this object onto the
 * player, retrying the tag search each frame until a player exists.
 */
using UnityEngine;

public class SkyboxController : MonoBehaviour
{
	Transform playerTransform;
	Transform myTransform;
	float dayValue;
	Color dayColor = new Color(177.0f/255.0f, 226.0f/255.0f, 1f);
	Color nightColor = new Color(8.0f/255.0f, 10.0f/255.0f, 67.0f/255.0f);
	float dayTimeSpeed = .025f;

	void Start ()
	{
		myTransform = transform;
	}

	void LateUpdate ()
	{
		RenderSettings.fogColor = Color.Lerp(dayColor, nightColor, dayValue);
		// At 0.025 per unit, one sweep needs deltas summing to 40.
		dayValue += GameManager.GetDelta() * dayTimeSpeed;
		
		// Overshoot is harmless because Color.Lerp clamps the phase.
		if (dayValue > 1f)
		{
			dayTimeSpeed = -Mathf.Abs(dayTimeSpeed);
		}
		else if (dayValue < 0f)
		{
			dayTimeSpeed = Mathf.Abs(dayTimeSpeed);
		}
		
		if (playerTransform == null)
		{
			GameObject tempGo = GameObject.FindGameObjectWithTag("Player");
			if (tempGo)
			{
				playerTransform = tempGo.transform;
			}
		}
		
		if (playerTransform != null)
		{
			myTransform.position = playerTransform.position;
		}
	}
}
