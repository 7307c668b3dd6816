using UnityEngine;

/// <summary>
/// While its timer runs, a waypoint is hit every waypointInterval seconds; the first hit is
/// waypoint 1.
/// </summary>
public class WaypointManager : MonoBehaviour {
	public delegate void WaypointEvent(int currentWaypoint);
	public event WaypointEvent OnWaypointHit;
	
	private float waypointInterval = 20f;
	private float timer;
	private int currentWaypoint;
	private bool timerRunning;
	
	public void StartTimer() {
		timerRunning = true;
	}
	
	/// <summary>
	/// Keeps the time and count reached, so a later StartTimer carries on from them.
	/// </summary>
	public void StopTimer() {
		timerRunning = false;
	}
	
	void Update() {
		if (!timerRunning) {
			return;
		}
		
		timer += Time.deltaTime;
		if (timer >= waypointInterval) {
			timer -= waypointInterval;
			currentWaypoint++;
			if (OnWaypointHit != null) {
				OnWaypointHit(currentWaypoint);
			}
		}
	}
}
