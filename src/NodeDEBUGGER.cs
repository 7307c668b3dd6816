/*
 * Draws a red sphere and a forward ray at this object in the Scene view.
 */
using UnityEngine;

public class NodeDEBUGGER : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	void OnDrawGizmos () 
	{
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(transform.position, 0.5f);
		Gizmos.DrawRay(transform.position, transform.forward);
	}
}
