/*
 * Passes trigger contacts from a hazard's child collider to the Hazard that registered itself
 * here, skipping them during a head start.
 */
using UnityEngine;

public class HazardCollisionHandler : MonoBehaviour 
{
	Hazard hazardScript;
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	/// <summary>
	/// Called by Hazard.Start. Until this call, hazardScript is unset.
	/// </summary>
	public void RegisterHazardScript(Hazard script){
		hazardScript = script;
	}
    void OnTriggerEnter(Collider collider)
    {
    	if(!GameManager.instance.player.headStartOccuring){
	        if(collider.tag == "Player" || collider.tag == "Opponent")
	        {
	        	hazardScript.CollisionDetected(collider);
	        }
        }
    }
}
