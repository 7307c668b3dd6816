/*
 * Keeps a gyro's powerups: timed Shield and Magnet effects, plus bomb, head-start and revive
 * tokens. Start builds one token object per stored count and resets the timed state.
 * ActivatePowerup reads the duration and stat1 for the item's level from StatManager, attaches an
 * effect model and adds the powerup to activePowerups, which Update counts down and expires.
 * Shield and Magnet are static slots, so at most one of each is active across every instance. The
 * static powerups list is a weighted table that GetPowerupToSpawn draws pickups from.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;

public class PowerupManager : MonoBehaviour {
	
	public GyroManager gyroManager;
	
	private static int totalPowerupTypes = 2;
	
	static BasePowerup Shield;
	static BasePowerup Magnet;
	
	List<TokenBasedPowerup> bombTokens;
	List<TokenBasedPowerup> headStartTokens;
	List<TokenBasedPowerup> reviveTokens;
	
	ArrayList activePowerups;
	ArrayList powerupsToRemove;
	
	public static ArrayList powerups;
	
	void Start () {
		gyroManager = GetComponent<GyroManager>();
		bombTokens = new List<TokenBasedPowerup>();
		headStartTokens = new List<TokenBasedPowerup>();
		reviveTokens = new List<TokenBasedPowerup>();

		SetupTokens(bombTokens,PlayerManager.UnlockableType.Bomb);
		SetupTokens(headStartTokens,PlayerManager.UnlockableType.HeadStart);
		SetupTokens(reviveTokens,PlayerManager.UnlockableType.Revive);
		
		activePowerups = new ArrayList();
		
		ResetPowerups();
	}
	
	void SetupTokens(List<TokenBasedPowerup> list, PlayerManager.UnlockableType type) {
		// The bound is re-read on each pass and is the stored count for this type.
		for (int i = 0; i < PlayerManager.GetTokenAmount(type); i++) {
			list.Add(new TokenBasedPowerup(this,type));
		}
	}
	
	IEnumerator TestAddPowerup() {
		yield return new WaitForSeconds(2f);
		ActivatePowerup("Magnet");
	}
	
	public void ResetPowerups() {
		RefreshUpgradeStats();
		
		foreach( BasePowerup pu in activePowerups) {
			DeactivatePowerup(pu.name);
		}
		
		activePowerups.Clear();
		Magnet = null;
		Shield = null;
	}
	
	void Update() {
		// Expired entries are gathered first because removing from an ArrayList while enumerating
		// it throws.
		powerupsToRemove = new ArrayList();
		
		foreach(BasePowerup pu in activePowerups) {
			pu.duration -= GameManager.GetDelta();
			
			if (pu.duration < 0) {
				powerupsToRemove.Add(pu);
			}
		}
		
		foreach(BasePowerup pu in powerupsToRemove) {
			DeactivatePowerup(pu.name);
			activePowerups.Remove(pu);
		}
		
		powerupsToRemove.Clear();
	}
	
	public void ActivateTokenBasedPowerup(PlayerManager.UnlockableType type) {
		// Types other than the three token kinds keep this empty list, so nothing is activated.
		List<TokenBasedPowerup> tokens = new List<TokenBasedPowerup>();

		if (type == PlayerManager.UnlockableType.Bomb)
			tokens = bombTokens;

		if (type == PlayerManager.UnlockableType.HeadStart) 
			tokens = headStartTokens;

		if (type == PlayerManager.UnlockableType.Revive)	
			tokens = reviveTokens;
		
		if (tokens.Count > 0) {
			// Tokens are used first in, first out, and the stored count drops by one for each.
			tokens[0].Activate();
			tokens.RemoveAt(0);
			PlayerManager.SetTokenAmount(type,PlayerManager.GetTokenAmount(type)-1);
		}
	}
	
	public void ActivatePowerup(string powerupName) {
		BasePowerup pu = new BasePowerup();
		pu.name = powerupName;

		// Stats come from the record for the item's upgrade level; without them the powerup keeps
		// its default values.
		int puLevel = PlayerManager.GetLevelForItem(powerupName,StatManager.Type.Power);
		Hashtable stats = StatManager.GetStatsForLevel(powerupName,StatManager.Type.Power,puLevel);
		
		if (stats != null) {
			pu.duration = System.Convert.ToSingle(stats["duration"], CultureInfo.InvariantCulture);
			pu.stat1 = System.Convert.ToSingle(stats["stat1"], CultureInfo.InvariantCulture);
			pu.modelName = System.Convert.ToString(stats["modelName"]);
		}
		else {
			Debug.Log("No Data for" + powerupName);
		}

		switch (powerupName) {
		// An active Shield or Magnet is neither replaced nor extended.
		case "Shield": if (Shield != null) {return;} break;
		case "Magnet": if (Magnet != null) {return;} break;
		}
		
		Debug.Log(Resources.Load("Powerups/" + pu.modelName));

		pu.effectModel = (GameObject)Instantiate(Resources.Load("Powerups/" + pu.modelName),transform.position,transform.rotation);
		// The model is snapped to the bike bone, then its world rotation is reset to identity.
		Tools.SnapToParent(pu.effectModel.transform,Tools.getBoneInTransform(transform,"bike"));	
		pu.effectModel.transform.rotation = Quaternion.identity;
		
		switch (powerupName) {
		case "Shield": Shield = pu; break;
		case "Magnet": Magnet = pu; break;
		}
		
		activePowerups.Add(pu);
	}
	
	void DeactivatePowerup(string powerupName) {
		switch (powerupName) {
		case "Shield":
			if (Shield != null) {
				Destroy(Shield.effectModel);
			}
			Shield = null;
			break;
		case "Magnet": 
			if (Magnet != null) {
				Destroy(Magnet.effectModel);
			}
			Magnet = null;
			break;
		}
	}
	
	public bool hasMagnet() {
		return (Magnet != null);
	}
	
	public bool hasShield() {
		return (Shield != null);
	}

	public bool hasBombTokens() {
		return bombTokens.Count > 0;
	}
	
	public bool hasHeadStartTokens() {
		return headStartTokens.Count > 0;
	}
	
	public bool hasReviveTokens() {
		return reviveTokens.Count > 0;
	}
	
	public void ShieldDamaged(float damage) {
		if (Shield != null) {
			// stat1 serves as the shield's remaining strength: 100 after two hits of 60 is -20,
			// which ends the shield.
			Shield.stat1 -= damage;
			if (Shield.stat1 <= 0) {
				// Dropped from activePowerups now, so a shield picked up before the next Update stays.
				activePowerups.Remove(Shield);
				DeactivatePowerup(Shield.name);
			}
		}
	}
	
	//=============================== STATIC FUNCTIONS ==============================
	public static void RefreshUpgradeStats() {
		// Rebuilt from scratch on each call, so unlock or level changes take effect at the next
		// reset.
		powerups = new ArrayList();
		
		AddPowerupToList("Shield",powerups);
		AddPowerupToList("Magnet",powerups);
	}
	
	static void AddPowerupToList(string name, ArrayList list) {
		
		if (!PlayerManager.ItemIsUnlocked(name)) {
			return;
		}
		
		int puLevel = PlayerManager.GetLevelForItem(name,StatManager.Type.Power);
		BasePowerup pu = new BasePowerup();
		Hashtable stats = StatManager.GetStatsForLevel(name,StatManager.Type.Power,puLevel);
		
		if (stats != null) {
			pu.name = name;
			pu.pickupName = System.Convert.ToString(stats["pickupName"]);

			// Added once per level to weight the draw: level 3 adds three entries and level 0 adds
			// none.
			for (int i = 0; i < puLevel; i++) {
				list.Add(pu);
			}
		}
		
	}
	
	public static string GetPowerupToSpawn() {
		
		int totalPowerupValue = totalPowerupTypes * 10; //percent chance spawn/no spawn if all powerups unlocked and max level
		// r falls in 0..19, and only values below the table size pick an entry. With Shield at
		// level 3 and Magnet at level 2 the table has five entries, so a pickup spawns a quarter
		// of the time and it is a Shield 15 percent of the time.
		int r = Random.Range(0,totalPowerupValue);
		if (r < powerups.Count) {
			BasePowerup pu = (BasePowerup)powerups[r];

			switch (pu.name) {
			// Returns null rather than a pickup when that powerup is already active.
			case "Shield": if (Shield != null) {return null;} break;
			case "Magnet": if (Magnet != null) {return null;} break;
			}
			
			return pu.pickupName;
		}
		return null;
	}
	
}
