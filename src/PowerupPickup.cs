using UnityEngine;

public class PowerupPickup : MonoBehaviour {
	Collider[] objs;
	float detectionRadius = 5.0f;
	bool calculatedPositionOnce = false;
	public string powerupName;
	
	// Use this for initialization
	void Start () 
	{	
		// Start animation.
	 	GetComponentInChildren<Animation>()["Take 001"].wrapMode = WrapMode.Loop;
		
		// double the size of the power-up.
		transform.localScale *= 2;
	}
	
	// Update is called once per frame
	void Update () 
	{		
		if (!calculatedPositionOnce)
		{
			calculatedPositionOnce = true;
			CheckLocation();
		}
		
		// Pickup detection range
		objs = Physics.OverlapSphere(transform.position, detectionRadius);
        foreach (Collider col in objs) 
		{
			// Assign a powerup to the player.
            if (col.tag == "Player") 
			{
				PowerupManager pm = col.GetComponent<PowerupManager>();
				pm.ActivatePowerup(powerupName);
				Destroy(gameObject);
				return;
			}
		}
		
		// Align powerup to the camera. This makes the powerup always face the player at the same angle.
		transform.LookAt(CameraManager.instance.transform, GameManager.instance.player.transform.up);
	}
	
	void CheckLocation()
	{	
		bool done = false;
		while (!done)
		{
			done = true;
			objs = Physics.OverlapSphere(transform.position, detectionRadius - 1);
	        foreach (Collider col in objs) 
			{
				if (col.tag == "Road" || col.tag == "Obstacle") 
				{
					done = false;
					transform.position += Vector3.up;
				}
			}
		}
	}
}
