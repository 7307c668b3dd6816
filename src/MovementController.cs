/*
 * Drives a gyro's rigidbody along the track surface on each physics step, with separate branches
 * for the player and AI riders. FixedUpdate casts rays down to find the road normal and the
 * current chunk, then eases the acceleration and boost multipliers. It pushes the body forward up
 * to MaxSpeed and toward the surface, and turns it to match the surface. Update fades the visual
 * model's bank and counts time spent off the road, which road hits refill. Waypoint hits, rival
 * wake triggers, boosts and slowdowns feed multipliers into the force and the speed cap.
 */
using UnityEngine;
using System.Collections;

public class MovementController : BaseController {
	Transform gyroTransform;
	Transform modelTransform;
	
	/// <summary>
	/// Grows by 0.06 per waypoint hit and scales both the forward force and MaxSpeed, so after five
	/// hits it is 1.3.
	/// </summary>
	float waypointFactor = 1.0f;
	float headStartMaxSpeedFactor = 1.0f;
	
	public float speed;
	/// <summary>
	/// Starts at zero for the player and climbs in FindAcceleration; AI riders copy the player's
	/// value in Setup.
	/// </summary>
	float accelerationFactor;	
    bool _boosting; 
	float boostFactor = 1.0f;
	float maxBoostFactor = 3.0f;
	float slowFactor = 1.0f;
	/// <summary>
	/// Road contact minus elapsed time: raycast hits add to it and Update subtracts. It is capped
	/// at 1.5, and below -2.5 the gyro takes damage.
	/// </summary>
	public float offTrackCounter;
	
	/// <summary>
	/// Current visual bank; TurnGyro pulls it toward the turn input and Update lets it fade.
	/// </summary>
	public float fakeTiltAmount = 10f;
	public float fakeTiltMultiplier = 2.075f;
	
	/// <summary>
	/// 1.15 while a rival is inside the wake box, otherwise 1.
	/// </summary>
	float wakeFactor = 1.0f;
	BoxCollider _wakeDetection;
	
	Vector3 desiredPosition;
	public float curSpeed;
	Vector3 lastPos;
	public Vector3 lastNormal = Vector3.up;
	Chunk _currentChunk;
	
	Ray r;
	Ray rForward;
	Ray rBackward;
	
	void Start () {
		gyroTransform = transform;
		modelTransform = GetComponentInChildren<GyroModelManager>().transform;
		
		Setup();
	}
	void Setup() {
		// A child box trigger in front of the gyro detects rivals; RegisterTrigger forwards its
		// enter and exit events to the wake handlers below.
		GameObject wakeDetector = new GameObject("wakeDetector",typeof(BoxCollider),typeof(RegisterTrigger),typeof(MeshRenderer));
		wakeDetector.tag = "Sensor";
		_wakeDetection = wakeDetector.GetComponent<BoxCollider>();
		wakeDetector.transform.parent = transform;
		wakeDetector.transform.localPosition = new Vector3(0,2.5f,0);
		wakeDetector.transform.localEulerAngles = new Vector3(0,0,0);
		_wakeDetection.isTrigger = true;

		// The center sits half the depth ahead, so AI boxes reach from 0 to 200 units forward and
		// are 40 wide, while the player's reach 100 forward and are 10 wide.
		if (!gyroManager.isPlayer) {
			_wakeDetection.center = new Vector3(0,0,100);
			_wakeDetection.size = new Vector3(40,30,200);
		}
		else {
			_wakeDetection.center = new Vector3(0,0,50);
			_wakeDetection.size = new Vector3(10,15,100);
		}

		RegisterTrigger rt = wakeDetector.GetComponent<RegisterTrigger>();
		rt.controller = this;
		rt.TriggerEnter += OnTriggerEnterFake;
		rt.TriggerExit += OnTriggerExitFake;
		
		if (!gyroManager.isPlayer) {
			accelerationFactor = GameManager.instance.player.movement.accelerationFactor;
			rigidbody.velocity = GameManager.instance.player.rigidbody.velocity/2f; //start player off with some speed
		}
		
		// Each waypoint hit raises waypointFactor, and nothing in this class lowers it again.
		Singleton<WaypointManager>.Instance.OnWaypointHit += HandleWaypointHit;
	}
	
	public override void Update() {
		base.Update();
		
		if (modelTransform) {
			// Shrinks the bank by five times the frame delta each frame: a tilt of 10 with a delta
			// of 0.01 becomes 9.5.
			fakeTiltAmount *= (1.0f - GameManager.GetDelta()*5);
			Vector3 newEuler = modelTransform.localEulerAngles;
			newEuler.z = -fakeTiltAmount * fakeTiltMultiplier;
			modelTransform.localEulerAngles = newEuler;
		}
		
		// Counts down every frame; UpdateOrientation adds time back while its rays land on a
		// chunk, so the counter drifts negative once road stops being found.
		offTrackCounter -= Time.deltaTime;
		
		if (offTrackCounter > 1.5f) {
			offTrackCounter = 1.5f;
		}
		
		// Checked each frame, so the damage call repeats while the counter stays below -2.5; from
		// the cap of 1.5 that takes four seconds without road.
		if (offTrackCounter < -2.5f) {
			gyroManager.life.TakeDamage(200f,PlayerManager.UnlockableType.NumberPlayerUnlockables);
		}
	}
	
	void FixedUpdate () {
		if (modelTransform) {
			UpdateMovement();
		}
	}
	
	/// <summary>
	/// Five rays start at increasing depths below the gyro, and each one that lands on a chunk
	/// overwrites lastNormal, so a later hit takes precedence.
	/// </summary>
	void UpdateMovement() {
		//Update reference vector
		UpdateOrientation(0);
		UpdateOrientation(5f);
		UpdateOrientation(7f);
		UpdateOrientation(10f);
		UpdateOrientation(20f);
		
		FindAcceleration();
		CheckBoost();
		
        
		Vector3 normalForce = Vector3.zero;
		curSpeed = rigidbody.velocity.magnitude;
		
		//----------------------  Add Acceleration force/speed ------------------------
		
		if (curSpeed < MaxSpeed()) {
			// Added only while speed is below MaxSpeed; nothing here pulls a faster gyro back
			// down.
			normalForce += gyroTransform.forward*GameManager.GetDelta()*speed*100f * accelerationFactor * waypointFactor * boostFactor * wakeFactor;
		}
		
		// AI riders get a quarter of their push while the player is boosting.
		if (!gyroManager.isPlayer && GameManager.instance.player.movement._boosting) {
			normalForce *= 0.25f;
		}
		

		
		//----------------------  Add surface offset ------------------------			
		normalForce += -gyroTransform.up*GameManager.GetDelta()*speed*10f;
		
		
		
		// VelocityChange adds the vector straight to the velocity regardless of mass, and the
		// vector already includes the frame delta.
		rigidbody.AddForce(normalForce,ForceMode.VelocityChange);
		
		// Crossing right with the surface normal gives a forward axis perpendicular to the normal.
		// The look rotation therefore keeps roughly the current heading while standing the gyro
		// upright on the surface.
		Vector3 localNormal = Vector3.Cross(gyroTransform.right,lastNormal);
		
		// A lerp factor of delta*2 spreads the turn over several steps instead of snapping to it.
		gyroTransform.rotation = Quaternion.Lerp(gyroTransform.rotation,Quaternion.LookRotation(localNormal,lastNormal),GameManager.GetDelta()*2f);

	}

	public float MaxSpeed() {
		
		// The nose-to-down angle, clamped to 60..135 degrees, gives a slope factor of 90/angle:
		// level flight gives 1, a 60-degree dive gives 1.5 and a 135-degree climb gives about
		// 0.67.
		float gyroAngleToGround = Vector3.Angle(gyroTransform.forward,Vector3.down);
		
		gyroAngleToGround = Mathf.Clamp(gyroAngleToGround,60,135);
		float angleBasedContributionFactor = 90.0f/gyroAngleToGround;
		
		
		if (!gyroManager.isPlayer) {
			float aiMaxSpeed = 190.0f;
			
			float distanceDiff = gyroManager.ai.distanceDiff;

            // Ranges from 1 to 2.5. A distanceDiff of 50 gives 1.75, so on level ground with base
            // factors a leading AI is capped near 109 and a trailing one near 333.
            float distanceMaxSpeedFactor = 1+1.5f*Mathf.Clamp((distanceDiff/100),0f,1f);

			
			
			
			if (gyroManager.ai.isAhead) {
				return aiMaxSpeed*angleBasedContributionFactor*waypointFactor*wakeFactor/distanceMaxSpeedFactor;
			}
			else {
				return aiMaxSpeed*angleBasedContributionFactor*waypointFactor*wakeFactor*distanceMaxSpeedFactor;
			}
		}
		// The player's cap is 170 times the slope, waypoint and wake factors, then scaled by the
		// head-start and slow factors.
		return (170f*angleBasedContributionFactor*waypointFactor*wakeFactor)*headStartMaxSpeedFactor*slowFactor;
	}
	
	public void SetHeadStartMaxSpeedFactor(float amount) {
		headStartMaxSpeedFactor = amount;
	}

	public void FindAcceleration() {
		
		// The closer the factor is to 1, the slower it approaches: the rate falls from 0.25 to
		// 0.005 times delta, and at 1 or above the factor is left alone.
		if (gyroManager.state == GyroManager.GyroState.Riding) {
			
			if (accelerationFactor < 0.25f) {
				accelerationFactor = Mathf.Lerp(accelerationFactor,1,GameManager.GetDelta()*0.25f);
			}
			else if (accelerationFactor < 0.5f) {
				accelerationFactor = Mathf.Lerp(accelerationFactor,1,GameManager.GetDelta()*0.1f);
			}
			else if (accelerationFactor < 0.75f) {
				accelerationFactor = Mathf.Lerp(accelerationFactor,1,GameManager.GetDelta()*0.01f);
			}
			else if (accelerationFactor < 1f) {
				accelerationFactor = Mathf.Lerp(accelerationFactor,1,GameManager.GetDelta()*0.005f);
			}
		}
		else {
			// Outside the Riding state the factor falls to zero almost at once.
			accelerationFactor = Mathf.Lerp(accelerationFactor,0,GameManager.GetDelta()*80);
		}
	}
	
	/// <summary>
	/// The boost multiplier eases toward maxBoostFactor while boosting and back to 1 afterwards, at
	/// delta*2.5.
	/// </summary>
	public void CheckBoost() {
		
		if (_boosting) {
			boostFactor = Mathf.Lerp(boostFactor,maxBoostFactor,GameManager.GetDelta()*2.5f);
		}
		else {
			boostFactor = Mathf.Lerp(boostFactor,1.0f,GameManager.GetDelta()*2.5f);
		} 
	}
	

	
	/// <summary>
	/// When the cut is at least the current factor, the method recurses with half the factor, so
	/// the factor ends up halved: 0.4 with a cut of 1 becomes 0.2. A factor at or below zero stays
	/// as it is.
	/// </summary>
	public void LowerAcceleration(float amount) {
		if (amount < accelerationFactor) {
			accelerationFactor -= amount;
		}
		else if (accelerationFactor > 0) {
		 	LowerAcceleration(accelerationFactor/2);
		}
		
	}
	
	public void TurnGyro(float amountToTurn) {
		
		//default turn is 1
		
		float gyroTurnFactor = 1.0f;
		
		// A head start turns five times harder, and a boost divides the turn by boostFactor, so at
		// 3 the gyro turns a third as much.
		if (gyroManager.headStartOccuring) {
			gyroTurnFactor = 5.0f;
		}
		else if (!_boosting) {
			gyroTurnFactor = 1.0f;
		}
		else {
			gyroTurnFactor = 1.0f/boostFactor;
		}
		
			
		gyroTransform.RotateAroundLocal(gyroTransform.up,amountToTurn*gyroTurnFactor*GameManager.GetDelta()*80);
		
		// The bank target is 400 times the effective turn, approached gradually at delta*4.
		fakeTiltAmount = Mathf.Lerp(fakeTiltAmount,amountToTurn*400*gyroTurnFactor,GameManager.GetDelta()*4.0f);
	}
	
	public IEnumerator SlowTemporarily(float time) {
		// Halves only the player's cap, since slowFactor appears only in the player branch of
		// MaxSpeed. If two runs overlap, the first one to end restores 1.0.
		slowFactor = 0.5f;
		
		yield return new WaitForSeconds(time);
		
		slowFactor = 1.0f;
	}
	
	public void Boost(float boostSpeedFactor) {
		// Each call updates the target multiplier, but effects start only on the first call before
		// BoostOff.
		maxBoostFactor = boostSpeedFactor;
		
		if (!_boosting) {
			_boosting = true;
			gyroManager.effects.Boost();
		}
		
	}
	
	public void BoostOff() {
		_boosting = false;
		gyroManager.effects.BoostOff();
	}


	void OnDrawGizmos() {

		Gizmos.color = Color.red;
		
		if (gyroTransform != null) {
			Ray r = new Ray(gyroTransform.position + gyroTransform.up * 10.0f, -gyroTransform.up);
			Gizmos.DrawRay(r);
			
			Gizmos.color = Color.green;
			Gizmos.DrawRay(lastPos,lastNormal);
		}
	}
	
	public Chunk currentChunk{
		get {
			return _currentChunk;
		}
		set {
			if (_currentChunk != value) {
				_currentChunk = value;
				
				// Runs only when the chunk changes, and the new chunk must be non-null because its
				// transform is read.
				StartCoroutine(GameManager.instance.WaitMoveDeathWall(_currentChunk.transform));
			}
		}
	}
	
	
	//---------------------------- Calculates the rotation of the gyro from the surface below -------------------------------
	public void UpdateOrientation(float posOffsetFactor){
		
		// Casts 300 units down from a point offset along -up and collects every collider hit, not
		// just the nearest.
		r = new Ray(gyroTransform.position - gyroTransform.up * posOffsetFactor, -gyroTransform.up);
			
		RaycastHit[] rayHits = Physics.RaycastAll(r,300f);
		
		float normalsCount = 1.0f;
		
		foreach(RaycastHit hit in rayHits) {
			
			if (hit.collider.tag == "Road" || hit.collider.tag == "Obstacle") { 
				normalsCount = 1;
				int triangleIndex = hit.triangleIndex;
				
				// The Chunk component is looked up two parents above the hit collider.
				Chunk chunk = hit.collider.transform.parent.parent.gameObject.GetComponent<Chunk>();
				if (chunk != null) {
					
					// Only the player updates currentChunk and reports contact to the chunk.
					if (gyroManager.isPlayer) {
						if (currentChunk != chunk) {
							currentChunk = chunk;
						}
						chunk.PlayerRegisteringContact(gameObject);
					}
					
					Vector3 localNormalFirstHit = chunk.GetNormalFromTriangleIndex(triangleIndex);
					lastPos = hit.point;
					lastNormal = localNormalFirstHit;
					
					
					// A negative counter is set back to zero on landing, so earlier time off the
					// road leaves no debt.
					if (offTrackCounter < 0.0f) { 
						offTrackCounter = 0.0f;
					}
					
					offTrackCounter += Time.deltaTime;
				}
			}
		}
        lastNormal /= normalsCount;

	}
	
	public void ResetGyroToCurrentChunk() {
		// Needs at least three path nodes: the gyro is placed on the second and faces the third.
		transform.position = ((Transform)currentChunk.pathNodes[1]).position;
		Quaternion newRotation;
		
		Transform point1 = (Transform)currentChunk.pathNodes[1];
		Transform point2 = (Transform)currentChunk.pathNodes[2];
		
		newRotation = Quaternion.LookRotation(point2.position - point1.position);
		
		transform.rotation = newRotation;
	}
	
	
	//---------------------------- Calculates the wake from other gyros for design and race strategy -------------------------------
	
	private void OnTriggerEnterFake(Object[] info) {

		// info holds the trigger's transform followed by the entering collider, as packed by
		// RegisterTrigger.
		if (info.Length == 2) {
			Collider col = (Collider)info[1];
			
			if (col.transform != transform) {
				// && binds tighter than ||, so an AI reacts to the Player tag and the player
				// reacts to Opponent tags.
				if (col.tag == "Player" && !gyroManager.isPlayer || col.tag == "Opponent" && gyroManager.isPlayer) {
					wakeFactor = 1.15f;
					gyroManager.effects.TurnOnLightTrail();
				}
			}
		}
	}
	
	private void OnTriggerExitFake(Object[] info) {

		if (info.Length == 2) {
			Collider col = (Collider)info[1];

			if (col.transform != transform) {
				if (col.tag == "Player" && !gyroManager.isPlayer || col.tag == "Opponent" && gyroManager.isPlayer) {
					wakeFactor = 1f;
					gyroManager.effects.TurnOffLightTrail();
				}
			}
		}
	}
	
	private void HandleWaypointHit(int currentWaypoint) {
		Debug.Log("Increasing speed of game!");
		waypointFactor += 0.06f;
	}
}
