/*
 * Drives a timed hazard through an animation cycle and applies damage when a Player or Opponent
 * touches it. Start gives each child HazardCollisionHandler a reference back to this script and
 * sets the timings for the hazard type. Update then loops through the states: active idle, a
 * transition to passive, passive idle, then either an idle clip or a transition back to active.
 * The collider named COLLISION_PASSIVE is disabled when the active idle ends and enabled when the
 * passive idle ends. Handlers report contacts to CollisionDetected, which debounces them before
 * ExecuteTypeSpecificEffects plays a sound, applies the visual effects and deals the damage.
 */
using UnityEngine;

public class Hazard : Obstacle 
{
	/// <summary>
	/// Seconds spent in the active and passive idle states. Start overrides both for each hazard
	/// type.
	/// </summary>
	private float passiveTime = 1f, activeTime = 1f;
	private Animation anim;
	private HazardCollisionHandler COLLISION_ACTIVE, COLLISION_PASSIVE;
	[HideInInspector]
	public string idleActiveAnimation = "idle_active";
	[HideInInspector]
	public string activeToPassiveAnimation = "active_to_passive";
	[HideInInspector]
	public string idlePassiveAnimation = "idle_passive";
	[HideInInspector]
	public string passiveToActiveAnimation = "passive_to_active";
	[HideInInspector]
	public string idleAnimation = "idle";
	public enum HazardState{
		IdleActive,
		ActiveToPassive,
		IdlePassive,
		PassiveToActive,
		Idle
	}
	public enum HazardType{
		BarrierArm,
		GasLeak,
		TeslaCoil
	}
	private HazardState state;
	public HazardType type;

	private ParticleSystem gasLeakSpillage;
	Material defaultMat;
	Material fireMat;
	
	Color defaultColor;
	Color fireColor;
	void Start () 
	{
		COLLISION_ACTIVE = FindHazardCollisionHandler("COLLISION_ACTIVE");
		COLLISION_PASSIVE = FindHazardCollisionHandler("COLLISION_PASSIVE");
		anim = GetComponentInChildren<Animation>();
		state = HazardState.IdleActive;
		anim.Play(idleActiveAnimation);
		startTime = Time.time;
		foreach(HazardCollisionHandler h in gameObject.GetComponentsInChildren<HazardCollisionHandler>()){
			h.RegisterHazardScript(this);		
		}
		// With activeTime 0, a barrier arm leaves the active idle on the first frame where
		// Time.time has moved past startTime.
		if(type == HazardType.BarrierArm){
			passiveTime = 1f;
			activeTime = 0f;
		}else if(type == HazardType.GasLeak){
			passiveTime = 1f;
			activeTime = 0.5f;
			gasLeakSpillage = GetComponentInChildren<ParticleSystem>();
			
			// The current material and colour are saved so that returning to the active idle can
			// undo the flame look.
			defaultMat = gasLeakSpillage.renderer.material;
			fireMat = (Material) Resources.Load("Obstacles/Materials/GasLeakFlame");
			
			defaultColor = gasLeakSpillage.startColor;
			// Byte-scale values scaled to the float Color's 0..1.
			fireColor = new Color(226 / 255f, 199 / 255f, 0, 1);
		}else if(type == HazardType.TeslaCoil){
			passiveTime = 0.5f;
			activeTime = 0.5f;
		}
	}
	
	/// <summary>
	/// Returns the first child handler whose GameObject has that name, or null if there is none.
	/// </summary>
	HazardCollisionHandler FindHazardCollisionHandler(string name){
		HazardCollisionHandler[] handlers = gameObject.GetComponentsInChildren<HazardCollisionHandler>();
		foreach(HazardCollisionHandler h in handlers){
			if(h.name == name)
				return h;
		}
		return null;
	}
	
	void Update () 
	{
		switch(state){
		case HazardState.IdleActive:
			// startTime is reset on entering either idle state. The transition state keeps the old
			// value, because it waits for its clip to finish.
			if(Time.time > startTime + activeTime){
				state = HazardState.ActiveToPassive;
				anim.Play(activeToPassiveAnimation);
				if(type == HazardType.GasLeak){
					gasLeakSpillage.renderer.material = defaultMat;
					gasLeakSpillage.startColor = defaultColor;
				}
				COLLISION_PASSIVE.transform.collider.enabled = false;
			}
			break;
		case HazardState.ActiveToPassive:
			if(!anim.isPlaying){
				state = HazardState.IdlePassive;
				anim.Play(idlePassiveAnimation);
				startTime = Time.time;
			}
			break;
		case HazardState.IdlePassive:
			if(Time.time > startTime + passiveTime){
				// The AnimationState lookup is null when no clip has this name, so hazards with an
				// "idle" clip use it in place of the passive-to-active transition.
				if(anim[idleAnimation]){
					state = HazardState.Idle;
					anim.Play(idleAnimation);
				}else{
					state = HazardState.PassiveToActive;
					anim.Play(passiveToActiveAnimation);
				}
				// A sound is created and parented to the hazard each time the passive idle ends.
				GameObject sound;
				if(type == HazardType.BarrierArm){
					sound = (GameObject) Instantiate(Resources.Load("Sounds/GateArm"), transform.position, Quaternion.identity);
					sound.transform.parent = transform;
				}else if(type == HazardType.GasLeak){
					sound = (GameObject) Instantiate(Resources.Load("Sounds/GasLeakIgnited"), transform.position, Quaternion.identity);
					sound.transform.parent = transform;
					gasLeakSpillage.renderer.material = fireMat;
					gasLeakSpillage.startColor = fireColor;
				}else if(type == HazardType.TeslaCoil){
					sound = (GameObject) Instantiate(Resources.Load("Sounds/TeslaCoil"), transform.position, Quaternion.identity);
					sound.transform.parent = transform;
				}
				COLLISION_PASSIVE.transform.collider.enabled = true;
			}
			break;
		// Both states return to the active idle once their clip finishes.
		case HazardState.PassiveToActive:
		case HazardState.Idle:
			if(!anim.isPlaying){
				state = HazardState.IdleActive;
				anim.Play(idleActiveAnimation);
				startTime = Time.time;
			}
			break;
		}
	}
	
	float lastPlayerCollisionTime;
	float lastOpponentCollisionTime;
	/// <summary>
	/// Ignores repeat hits from the same side within 0.2 seconds of level time. Player contacts use
	/// one timer and all other contacts use another. That second timer is only updated for the
	/// "Opponent" tag, so the handler's tag filter keeps the two cases matched.
	/// </summary>
	public void CollisionDetected(Collider collider){
		float lastCollisionTime = 0;
		if(collider.tag == "Player")
			lastCollisionTime = lastPlayerCollisionTime;
		else
			lastCollisionTime = lastOpponentCollisionTime;
		if(Time.timeSinceLevelLoad - lastCollisionTime > 0.2f){
			ExecuteTypeSpecificEffects(collider);
			if(collider.tag == "Player")
				lastPlayerCollisionTime = Time.timeSinceLevelLoad;
			if(collider.tag == "Opponent")
				lastOpponentCollisionTime = Time.timeSinceLevelLoad;
		}
	}
	float startTime;
	/// <summary>
	/// The collider must carry a GyroManager. Damage is 35 for a barrier arm, 60 for a gas leak and
	/// 80 for a tesla coil, and every type slows, darkens or smokes the target for one second.
	/// </summary>
	public void ExecuteTypeSpecificEffects(Collider collider){
		GyroManager man = collider.gameObject.GetComponent<GyroManager>();
		GameObject sound;
		float damage = 0;
		switch(type){
		case HazardType.BarrierArm:
			damage = 35f;
			sound = (GameObject) Instantiate(Resources.Load("Sounds/WeaponImpact"), collider.transform.position, Quaternion.identity);
			sound.transform.parent = collider.transform;					
			StartCoroutine(man.movement.SlowTemporarily(1));
			if(collider.tag == "Player"){
				CameraManager.instance.Shake();
				Handheld.Vibrate();
			}
			break;
		case HazardType.GasLeak:
			damage = 60;
			sound = (GameObject) Instantiate(Resources.Load("Sounds/Burned"), collider.transform.position, Quaternion.identity);
			sound.transform.parent = collider.transform;					
			if(collider.tag == "Player"){
				man.effects.SmokeEffect();
				
				StartCoroutine(man.modelManager.GoBlackTemporarily(1));
			}
			break;
		case HazardType.TeslaCoil:
			damage = 80f;
			sound = (GameObject) Instantiate(Resources.Load("Sounds/Zapped"), collider.transform.position, Quaternion.identity);
			sound.transform.parent = collider.transform;					
			if(collider.tag == "Player"){
				StartCoroutine(man.modelManager.GoBlackTemporarily(1));
			}
			
			break;
		}
		// Damage is applied for every type after the switch.
		man.life.TakeDamage(damage, PlayerManager.UnlockableType.NumberPlayerUnlockables);
		Debug.Log(collider.tag+" collided with "+type+". "+damage+" damage taken. Health left: "+man.life.health);
	}
}
