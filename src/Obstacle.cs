/*
 * Marks an object as an obstacle and counts Jump and Tunnel achievement progress when the player
 * enters its trigger. It can also place itself on a road surface with a downward raycast, falling
 * back to an upward raycast, and take its orientation from the chunk normal at the hit.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour {
	/// <summary>
	/// Distance the ray's start point is moved away from the obstacle before casting.
	/// </summary>
	float posOffsetFactor = 5;
	public ObstacleType obstacleType = ObstacleType.Unknown; //edit this in inspector!
	
	public enum ObstacleType
    {
		Unknown,
		Jump,
		Tunnel,
		Rail
    }

	// Use this for initialization
	void Start () {
		this.tag = "Obstacle";
	}

    /// <summary>
    /// Each trigger entry by the player adds one, so re-entering the same obstacle counts again.
    /// </summary>
    public void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Player"))
        {
			if (obstacleType == ObstacleType.Jump)
				AchievementsManager.instance.AddToAchievement(AchievementsManager.AchievementType.Jump, 1);
			if (obstacleType == ObstacleType.Tunnel)
				AchievementsManager.instance.AddToAchievement(AchievementsManager.AchievementType.Tunnel, 1);
		}
    }

	/// <summary>
	/// The first pass accepts hits tagged Road or on this object's own transform. Each accepted hit
	/// overwrites the last, so the result comes from the last one in the hit array. If nothing is
	/// accepted, a second cast upward, starting above the obstacle, uses Road hits only.
	/// </summary>
	void PositionMyself(){
		Ray castRay = new Ray(transform.position - (Vector3.up * posOffsetFactor), -Vector3.up);
		RaycastHit[] hits = Physics.RaycastAll(castRay, 300);
		bool foundRoadCollider = false;

		foreach(RaycastHit rHit in hits)
		{
			if(rHit.collider.tag != "Road" && rHit.transform != transform)
				continue;

			foundRoadCollider = true;
			int triangleIndexAtHit = rHit.triangleIndex;
			Vector3 normalAtHit;

			// Expects the Chunk component two levels above the road collider.
			Chunk chunkInstance = rHit.collider.transform.parent.parent.gameObject.GetComponent<Chunk>();
			normalAtHit = chunkInstance.GetNormalFromTriangleIndex(triangleIndexAtHit);
			
			transform.position = rHit.point;
			transform.eulerAngles = normalAtHit;
		}
		
		if(!foundRoadCollider){
			castRay = new Ray(transform.position + (Vector3.up * posOffsetFactor), Vector3.up);
			hits = Physics.RaycastAll(castRay, 300);
			foreach(RaycastHit rHit in hits)
			{
				//Is our ray colliding with a road piece?
				if(rHit.collider.tag != "Road")
					continue;

				foundRoadCollider = true;
				int triangleIndexAtHit = rHit.triangleIndex;
				Vector3 normalAtHit;

				Chunk chunkInstance = rHit.collider.transform.parent.parent.gameObject.GetComponent<Chunk>();
				normalAtHit = chunkInstance.GetNormalFromTriangleIndex(triangleIndexAtHit);
				
				transform.position = rHit.point;
				transform.eulerAngles = normalAtHit;
			}
		}
	}
}
