/*
 * Drives one gyro vehicle, player or AI, by tying together the controllers found on its object and
 * children. Awake gathers them and disables the input components that currentInput does not use;
 * Start sets the Idle state and plays the engine start. Each frame, an Idle gyro only checks for
 * road contact and starts riding once grounded. A riding gyro also runs bump, skid, coin and
 * off-road explosion checks and updates the boost cooldown. Boost, HeadStart, Die and Revive are
 * called from outside; Die goes through AttemptToChangeState, which keeps Dead final until Revive.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;

public class GyroManager : MonoBehaviour {
	public bool isPlayer = true;

//enumerator
	public enum GyroDirection {Straight,BearLeft,BearRight,HardLeft,HardRight,None};
	public enum GyroState {Riding,Idle,RagDoll,Dead}
	public enum InputControls {KeyboardMobile, Keyboard, Mobile, AI};
	
	public int goonType;
	[HideInInspector] public GyroModelManager modelManager;
	
	//input controls
	[HideInInspector] public InputController input;
	[HideInInspector] public MovementController movement;
	[HideInInspector] public MobileControls mobile;
	[HideInInspector] public KeyboardControls keyboard;
	[HideInInspector] public AI ai;
	[HideInInspector] public EffectsController effects;
	[HideInInspector] public PlayerController player;
	[HideInInspector] public HealthController life;
	[HideInInspector] public AnimationController animationController;
	[HideInInspector] public AttackController attack;
	[HideInInspector] public PowerupManager pm;

	//collisions
	private float groundCheckRadius = 1.5f;
	private Collider[] groundHit;
	private string groundTag = "Road";
	private float explosionTime = 10f;
	private float timeLeftGround;
	
	private float collisionRadius = 1.5f;
	private float maxTurn = 0.02f;
	/// <summary>
	/// Hits every layer except 13 and 15; layer 15 is the coin layer queried in CoinCollectHandler,
	/// so coins never count as bumps or ground.
	/// </summary>
	private int bumpLayerMask = ~(1<<13 | 1<<15);
	private Collider[] leftHits, rightHits;
	
	//coin
	private float detectionRadius = 7.5f;
	/// <summary>
	/// Coins within this radius start animating, while only those within detectionRadius are
	/// collected.
	/// </summary>
	private float spinRadius = 190.5f;
	private Collider[] coinsInArea;
	private Coin currentCoin;

	//boost
	public bool canBoost;
	/// <summary>
	/// Time.time after which boost unlocks; Setup and HeadStart push it 100000000 seconds ahead,
	/// which keeps boost locked until Revive, HeadStartOff or a Boost sets a near time.
	/// </summary>
	public float nextBoostAvailable;
	private float boostCD;
	private float _boostCDPct;
	public delegate void BoostEvent(float percent);
	public event BoostEvent onBoostCooldownUpdate;
	/// <summary>
	/// Share of the cooldown still to run, 1 just after a boost and 0 when ready; the setter raises
	/// onBoostCooldownUpdate only when the value changes. With boostCD 8 and 2 seconds left it
	/// reads 0.25.
	/// </summary>
	public float boostCooldownPercent
	{
		get { return _boostCDPct; }
		set {
			if (_boostCDPct != value)
			{
				_boostCDPct = value;
				if (onBoostCooldownUpdate != null)
					onBoostCooldownUpdate(_boostCDPct);
			}
		}
	}
	
	//states
	public bool onGround;
	/// <summary>
	/// Set once the gyro is known to be off the road, so later frames can time the air against
	/// timeLeftGround.
	/// </summary>
	private bool offground;
	private bool _isJumping;
	/// <summary>
	/// Seconds off the road before the gyro counts as jumping; only a qualifying jump plays the
	/// landing sound when it touches down.
	/// </summary>
	private float timeToQualifyAsJump = 1f;
	public InputControls currentInput;
	public GyroState state;
	
	//movement
	public float health;
	public float maxHealth;
	public float currentTurnAmount;

	//headstart
	public bool headStartOccuring;
	private GameObject boostSound;

	private void Awake(){
		modelManager = GetComponentInChildren<GyroModelManager>();
		
		//get controlllers that may or may not exist
		input = GetComponentInChildren<InputController>();
		movement = GetComponentInChildren<MovementController>();
		mobile = GetComponentInChildren<MobileControls>();
		keyboard = GetComponentInChildren<KeyboardControls>();
		ai = GetComponentInChildren<AI>();
		effects = GetComponentInChildren<EffectsController>();
		player = GetComponentInChildren<PlayerController>();
		life = GetComponentInChildren<HealthController>();
		animationController = GetComponent<AnimationController>();
		attack = GetComponentInChildren<AttackController>();
		pm = GetComponentInChildren<PowerupManager>();
		
		//set the control scheme ->disable what's not needed
		switch(currentInput){
		case InputControls.KeyboardMobile:
			ai.enabled = false;
			break;
		
		case InputControls.Keyboard:
			ai.enabled = false;
			mobile.enabled = false;

			break;
		
		case InputControls.Mobile:
			ai.enabled = false;
			keyboard.enabled = false;
			break;
		
		case InputControls.AI:
			isPlayer = false;
			keyboard.enabled = false;
			mobile.enabled = false;
			break;
		}
	
	}
	
	/// <summary>
	/// Shared by Start and Revive: back to Idle, a player is held at zero speed until EngineOn, and
	/// boost is locked.
	/// </summary>
	private void Setup(){
		state = GyroState.Idle;
		if (isPlayer){movement.speed = 0f;}
		canBoost = false;
		nextBoostAvailable = Time.time+100000000f;
	}
	
	private void Start () {
		Setup();
		PlayStartEngine();
	}
	
	private void PlayStartEngine()
	{
		if (isPlayer){
			string path = "Sounds/StartEngine";
			GameObject sound = Instantiate(Resources.Load(path)) as GameObject;
			// The looping engine sound starts at three quarters of the start clip, so the two
			// overlap for its last quarter.
			StartCoroutine(StartEngineLoop(sound.audio.clip.length*0.75f));
		}
	}
	
	private IEnumerator StartEngineLoop(float delay)
	{
		yield return new WaitForSeconds(delay);
		if (audio){audio.Play();}
	}
	
	private void StopEngineSound()
	{
		if (audio){audio.Stop();}
	}
	
	private void Update () {
		// Dead skips everything; Idle only waits for road contact, since EngineOn is what turns
		// Idle into Riding.
		if (state==GyroState.Dead){return;}
		
		if (state==GyroState.Idle){
			GroundHandler();
			if (onGround){EngineOn();}
			return;
		}
		
		GroundHandler();
		BumpHandler();
		TrailHandler();
		if (isPlayer){CoinCollectHandler();}
		if (!onGround){ExplosionHandler();}
		
		//check for boost cooldown
		if (Time.time>nextBoostAvailable){
			canBoost = true;
			boostCooldownPercent = 0f;
		}
		else{
			boostCooldownPercent = (nextBoostAvailable-Time.time)/boostCD;
		}
	}
	
	private void CoinCollectHandler()
	{
		// Every collider on layer 15 is treated as a coin and must carry a Coin component. Pickup
		// runs first, then the much larger sphere, which also holds the coins just picked up,
		// starts animation.
		coinsInArea = Physics.OverlapSphere(transform.position,detectionRadius,1<<15);
		foreach(Collider c in coinsInArea){
			currentCoin = c.GetComponent<Coin>();
			currentCoin.GotPickedUp();
		}
		
		coinsInArea = Physics.OverlapSphere(transform.position,spinRadius,1<<15);
		foreach(Collider c in coinsInArea){
			currentCoin = c.GetComponent<Coin>();
			currentCoin.StartAnimating();
		}
	}
	
	private void BumpHandler()
	{
		// One sphere per side, centered on that side's spark effect.
		leftHits = Physics.OverlapSphere(effects.leftSpark.transform.position, collisionRadius, bumpLayerMask);
		rightHits = Physics.OverlapSphere(effects.rightSpark.transform.position, collisionRadius, bumpLayerMask);
		bool leftBump = false;
		bool rightBump = false;
		
		foreach (Collider c in leftHits) {
			// A Hazard on any hit collider ends the check for this frame, leaving both sparks and
			// the acceleration as they were.
			if (c.GetComponentInChildren<Hazard>()){return;}
			
			// Ignores the gyro's own transform, sensors, obstacles and road, so only other solid
			// objects count as scraping.
			if (c.transform != transform && c.tag != "Sensor" && c.tag != "Obstacle" && c.tag != groundTag) {			
				leftBump = true;
			}
		}
		
		foreach (Collider c in rightHits) {
			if (c.GetComponentInChildren<Hazard>()){return;}
			
			if (c.transform != transform && c.tag != "Sensor" && c.tag != "Obstacle" && c.tag != groundTag) {
				rightBump = true;
			}
		}
		
		// Each scraping side cuts acceleration by a quarter of GameManager.GetDelta(), so contact
		// on both sides cuts twice as much in one frame.
		if (leftBump)
		{
			movement.LowerAcceleration(GameManager.GetDelta()*0.25f);
			effects.TurnOnLeft();
		}
		else
		{
			effects.TurnOffLeft();
			
		}
		
		if (rightBump)
		{
			movement.LowerAcceleration(GameManager.GetDelta()*0.25f);
			effects.TurnOnRight();
		}
		else
		{
			effects.TurnOffRight();
			
		}
	}
	
	private void TrailHandler()
	{
		// Turn size relative to maxTurn; a skid shows on the road once this exceeds 0.75, that is,
		// when the absolute value of currentTurnAmount is above 0.015.
		float turnAmount = Mathf.Abs(currentTurnAmount/maxTurn);
		if (onGround && turnAmount>0.75f){
			effects.TurnOnSkid();
		}
		else{
			effects.TurnOffSkid();
		}
	}

	/// <summary>
	/// Set by GroundHandler after long air time; the setter acts only on a change and plays the
	/// landing sound when a player's jump ends.
	/// </summary>
	public bool isJumping {
		get{return _isJumping;}
		set {
			if(_isJumping != value) {
				_isJumping = value;
				if (isPlayer && !_isJumping) Instantiate(Resources.Load("Sounds/LandJump"));
			}
		}
	}
	private void GroundHandler()
	{
		//check under the chunk if needed
		groundHit = Physics.OverlapSphere(effects.gyroTrail.transform.position, groundCheckRadius, bumpLayerMask);
		foreach(Collider c in groundHit){
			if (c.transform!=transform && c.tag == groundTag){
				// Clearing offground here restarts the off-road sequence for the next takeoff;
				// after a short hop offground stays set.
				if (!onGround && isJumping) {
					isJumping = offground = false;
				}
				
				onGround = true;
				effects.TurnOnShadow();
				return;
			}
			
			
		}
		// Off the road: the first frame clears onGround and stamps timeLeftGround; if offground is
		// not yet set, the next frame sets it and restamps; after that, more than
		// timeToQualifyAsJump seconds since the stamp makes the gyro jumping. Leaving at t=5 marks
		// a jump just after t=6.
		if (onGround){
			onGround = false;
			effects.TurnOffShadow();
			timeLeftGround = Time.time;
		}
		else if (offground){
			
			if (isJumping) return;
			if (Time.time > timeLeftGround + timeToQualifyAsJump) isJumping = true;
		}
		else {
			offground = true;
			timeLeftGround = Time.time;
		}
	}
	
	private void ExplosionHandler()
	{
		if (state==GyroState.Dead){return;}
		// Ten seconds continuously away from the road destroys the gyro; timeLeftGround is the
		// same stamp GroundHandler uses for jumps.
		if (!onGround && Time.time>timeLeftGround+explosionTime){
			Die();	
		}
	}
	
	//ACTIONS
	public void EngineOn()
	{
		state = GyroState.Riding;
		// Only the player's speed is set here; an AI gyro's speed is not touched.
		if (isPlayer){movement.speed = 6f;}
	}
	
	public void Die()
	{
		// The guard makes repeated calls harmless; the state change comes first, so the game-over
		// or destroy timer starts before the model is hidden and effects run.
		if (state != GyroState.Dead){
			AttemptToChangeState(GyroState.Dead);
			
			if (pm) {pm.ResetPowerups();}
			modelManager.DisableGyro();
			movement.speed = 0f;
			movement.curSpeed = 0f;
			effects.Explode();
			StopEngineSound();
			attack.HideAllWeapons();
			if (isPlayer){HeadStartOff();}
		}
		
	}
	
	public void Revive()
	{
		// Needs the Dead state. Setup assigns Idle directly, the only way out of Dead because
		// AttemptToChangeState refuses to leave it; boost is then unlocked at once, overriding the
		// lock Setup applies.
		if (state==GyroState.Dead){
			movement.ResetGyroToCurrentChunk();
			modelManager.EnableGyro();
			CameraManager.instance.ResetCamera();
			GameManager.RemoveGameOverAndUnpause();
			Singleton<WaypointManager>.Instance.StartTimer();
			life.SetFullHealth();
			movement.offTrackCounter = 0f;
			Accelerometer.Reset();
			Accelerometer.CalibrateAccelerometer();
			Setup();
			canBoost = true;
			nextBoostAvailable = Time.time;
			PlayStartEngine();
		}
	}
	public void RagDoll()
	{}
	
	
	public void HeadStart(float distance)
	{
		// Only starts from the road. Control passes to the AI by disabling the keyboard and mobile
		// components on this object and enabling ai.
		if (!onGround){return;}
		
		
		GetComponent<KeyboardControls>().enabled = false;
		GetComponent<MobileControls>().enabled = false;
		ai.enabled = true;
		
		//wipe the slate
		foreach (Transform chunk in ChunkManager.instance.activeChunks){
			ObstacleManager.instance.RemoveAllObstaclesOnChunk(chunk);	
		}
		OpponentManager.instance.ClearAllOpponents();
		
		headStartOccuring = true;
		Instantiate(Resources.Load("Sounds/BoostActivate"), transform.position, Quaternion.identity);
		
		if (boostSound == null) {
			boostSound = Instantiate(Resources.Load("Sounds/BoostLoop"), transform.position, Quaternion.identity) as GameObject;
			boostSound.transform.parent = transform;
		}
		
		// Game time runs at double speed until HeadStartOff, and boost stays locked for the
		// duration.
		Time.timeScale = 2f;
		
		canBoost = false;
		nextBoostAvailable = Time.time + 100000000f;
		movement.Boost(1f);
		movement.SetHeadStartMaxSpeedFactor(1f);
		// Started by name; HeadStartDistance polls each frame until GameManager's distance reaches
		// the target, then ends the head start.
		StartCoroutine("HeadStartDistance", distance);
	}
	
	private IEnumerator HeadStartDistance(float distance)
	{
		while (GameManager.instance.distance<distance){
			yield return null;
		}
		HeadStartOff();
	}
	
	public void HeadStartOff()
	{
		headStartOccuring = false;
		Time.timeScale = 1f;
		// Keyboard comes back unless input is Mobile, mobile unless it is Keyboard, so
		// KeyboardMobile gets both. This also runs on a player's death, with or without an active
		// head start, and leaves boost ready immediately.
		GetComponent<KeyboardControls>().enabled = currentInput != InputControls.Mobile;
		GetComponent<MobileControls>().enabled = currentInput != InputControls.Keyboard;
		ai.enabled = false;
		nextBoostAvailable = Time.time;
		movement.BoostOff();
		movement.SetHeadStartMaxSpeedFactor(1f);
		if (boostSound != null) Destroy(boostSound);
	}
	
	public void Boost()
	{
		// Needs road contact and an unlocked boost. The loop sound object is shared with
		// HeadStart, so a second one is not created while one exists.
		if (!onGround){return;}
		if (!canBoost){return;}
		
		Instantiate(Resources.Load("Sounds/BoostActivate"), transform.position, Quaternion.identity);
		
		if (boostSound == null) {
			boostSound = Instantiate(Resources.Load("Sounds/BoostLoop"), transform.position, Quaternion.identity) as GameObject;
			boostSound.transform.parent = transform;
		}
		
		// Duration, strength and cooldown come from the stat table for the owned level, parsed
		// with invariant culture. Without a table, a 1 second boost of 3 is used and no cooldown
		// is set, so canBoost stays true. Duration 2 and coolDownValue 8 give a 2 second boost
		// with the next allowed 8 seconds after the press.
		int boostLevel = PlayerManager.GetLevelForItem("Boost",StatManager.Type.Power);
		float boostDuration = 1f;
		float boostAmount = 3f;
		Hashtable boostHash = StatManager.GetStatsForLevel("Boost",StatManager.Type.Power,boostLevel);
		if (boostHash!=null){
			boostDuration = Convert.ToSingle( boostHash["duration"], CultureInfo.InvariantCulture );
			boostAmount = Convert.ToSingle( boostHash["stat1"], CultureInfo.InvariantCulture );
			boostCD = Convert.ToSingle( boostHash["coolDownValue"], CultureInfo.InvariantCulture );
			nextBoostAvailable = Time.time+boostCD;
			canBoost = false;
		}
		
		movement.Boost(boostAmount);
		StartCoroutine("BoostTime",boostDuration);
	}
	
	public void BoostOff()
	{
		movement.BoostOff();
		if (boostSound != null) Destroy(boostSound);
	}
	private IEnumerator BoostTime( float time )
	{
		// Polls Time.time each frame until the duration passes, then ends the boost and its loop
		// sound.
		float endTime = Time.time + time;
		while (Time.time<endTime){
			yield return null;
		}
		BoostOff();
	}
	
	public void TurnGyro(float amountToTurn)
	{
		// Stored for TrailHandler's skid check before the turn is applied.
		currentTurnAmount = amountToTurn;
		movement.TurnGyro( amountToTurn );
	}
	
	
	
	public void AttemptToChangeState(GyroState newState)
	{
		// Dead is final here; every other state accepts any new state. Entering Dead makes a
		// player end any head start, stop the waypoint timer and get a game over after 3 seconds,
		// and schedules a non-player's object for destruction after 3 seconds.
		switch (state){
		case GyroState.Dead:
			return;
		
		case GyroState.Riding:
		case GyroState.Idle:
		case GyroState.RagDoll:
		default:
			if (newState == GyroState.Dead){
				if (isPlayer) {
					HeadStartOff();
					Singleton<WaypointManager>.Instance.StopTimer();
					CameraManager.instance.OnDeath();
					StartCoroutine(GameManager.TimedGameOver(3.0f));
				}
				else{
					StartCoroutine(TimedDestroy(3f));
				}
			}
			state = newState;
			break;
		}
	}
	
	private IEnumerator TimedDestroy(float time)
	{
		float endTime = Time.time + time;
		while (Time.time<endTime){
			yield return null;
		}
		Destroy(gameObject);
	}
}
