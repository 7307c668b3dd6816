/*
 * Tracks a gyro's health, damage and regeneration. Damage goes through TakeDamage: a shield from
 * the PowerupManager absorbs the whole hit, otherwise health drops and regeneration pauses for 10
 * seconds. Reaching zero calls GyroManager.Die, crediting a kill only when a player weapon ends a
 * non-player gyro. Update eases health back toward totalHealth while regenerating.
 */
using UnityEngine;

public class HealthController : BaseController {
	[HideInInspector] public float totalHealth = 100f;
	public float health;
	public bool regenerating = true;
	private float regenWait = 10f;
	private float regenSpeed = 0.25f;
	private float timeTillRegen;
	
	public bool rubRight, rubLeft;
	private Rigidbody gyroRigidBody;
	
	private bool lastDamageFromPlayer;
	private PowerupManager powerupManager;
	private float lastVeloMag;
	
	void Start () {
		powerupManager = GetComponent<PowerupManager>();
		gyroRigidBody = rigidbody;
		lastVeloMag = 0f;
		SetFullHealth();
	}
	
	public void SetFullHealth()
	{
		health = totalHealth;
	}
	
	public override void Update()
	{
		base.Update();
		if (regenerating){
			// Lerp closes a fixed share of the gap each frame, so health nears totalHealth without
			// landing on it exactly; with health 40 and GetDelta() at 0.02, t is 0.005 and health
			// becomes 40.3.
			health = Mathf.Lerp(health,totalHealth,GameManager.GetDelta()*regenSpeed);
		}
		else{
			if (timeTillRegen<Time.time){
				regenerating = true;
			}
		}
	}
	
	public void UpdateVeloDetaSound() {
		if (!gyroManager.isPlayer) return;
		
		if(gyroRigidBody != null) {
			// A drop of more than 15 in vertical velocity between calls plays the landing sound,
			// for the player only.
			float deta = lastVeloMag - gyroRigidBody.velocity.y;
			Debug.Log(gyroRigidBody.velocity.y + " " + deta);
			
			if(deta > 15f) {
				Debug.LogWarning("sound!");
				Instantiate(Resources.Load("Sounds/LandJump"));
			}
			
			lastVeloMag = gyroRigidBody.velocity.y;
		}
	}
	
	public void TakeDamage( float amount, WeaponObject weapon )
	{
		if (weapon.weaponType == PlayerManager.UnlockableType.Machinegun || weapon.weaponType == PlayerManager.UnlockableType.Flail)
			Instantiate(Resources.Load("Sounds/WeaponImpact"), transform.position, Quaternion.identity);
		
		if (weapon.weaponType==PlayerManager.UnlockableType.ShrinkRay){
			Shrink(weapon);
		}
		else{
			// Only weapon hits set this flag, and every damage call clears it, so kill credit
			// never carries over to a later hit.
			lastDamageFromPlayer = true; 
			TakeDamage( amount, weapon.weaponType);
		}
	}
	
	public void Shrink(WeaponObject weapon)
	{
		// Each call shrinks the scale a step toward zero; below 0.35 on x, 10000 damage finishes
		// the gyro unless a shield takes it.
		transform.localScale = Vector3.Lerp( transform.localScale, Vector3.zero, GameManager.GetDelta());
		if (transform.localScale.x<0.35f){
			lastDamageFromPlayer = true;
			TakeDamage(10000, PlayerManager.UnlockableType.ShrinkRay);
		}
	}
	public void TakeDamage( float amount, PlayerManager.UnlockableType unlockableWeaponType)
	{
		// A shield takes the full amount and health is left untouched.
		if (powerupManager && powerupManager.hasShield()){
			powerupManager.ShieldDamaged(amount);
			lastDamageFromPlayer = false;
			return;
		}
		
		health -= amount;
		
		if (health<=0){
			health = 0;
			if (gyroManager.state != GyroManager.GyroState.Dead && lastDamageFromPlayer && !gyroManager.isPlayer)
			{		
					GameManager.instance.enemiesKilled++;
					CoinManager.instance.SpawnCoinsForGoonDeath(gyroManager.goonType, transform.position);
					AchievementsManager.instance.AddToWeaponAchievement(AchievementsManager.AchievementType.Goons,unlockableWeaponType);
			}
			
			gyroManager.Die();
		}
		
		regenerating = false;
		timeTillRegen = Time.time + regenWait;
		
		lastDamageFromPlayer = false;
	}
	
	
}
