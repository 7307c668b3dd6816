/*
 * Fires a one-shot powerup, chosen by powerupType, through the PowerupManager's gyroManager. Bomb
 * uses its level-1 power stat as explosion damage, HeadStart uses it as a distance, and Revive
 * takes no stat. Any other type does nothing.
 */
using UnityEngine;
using System;
using System.Collections;

/*
	This is a powerup that is free for everyone but only to be used 
	by players a certain number of times per run.
*/

[Serializable]
public class TokenBasedPowerup
{
	public PlayerManager.UnlockableType powerupType;
	public PowerupManager powerupManager;
	
	public TokenBasedPowerup (PowerupManager pm, PlayerManager.UnlockableType type)
	{
		this.powerupManager = pm;
		this.powerupType = type;
	}
	
	public void Activate()
	{
		Hashtable theData;
		if (powerupType == PlayerManager.UnlockableType.Bomb)
		{
			theData = StatManager.GetStatsForLevel("Bomb", StatManager.Type.Power, 1);
			// stat1 goes through Convert.ToInt32, so the float damage is always a whole number.
			float damage = Convert.ToInt32(theData["stat1"]);
			Debug.Log("Bomb powerup exploded for " + damage + " damage");
			powerupManager.gyroManager.effects.BombExplosion();
			powerupManager.gyroManager.attack.DamageEnemiesInRadius(damage, PlayerManager.UnlockableType.Bomb);
		}
		else if (powerupType == PlayerManager.UnlockableType.HeadStart)
		{
			theData = StatManager.GetStatsForLevel("HeadStart", StatManager.Type.Power, 1);
			// The distance is converted to a whole number in the same way as bomb damage.
			float distanceAmount = Convert.ToInt32(theData["stat1"]);
			Debug.Log("HeadStart powerup activated for " + distanceAmount + " distance");
			powerupManager.gyroManager.HeadStart(distanceAmount);
		}
		else if (powerupType == PlayerManager.UnlockableType.Revive)
		{
			Debug.Log("Revive powerup activated");
			powerupManager.gyroManager.Revive();
		}
	}
}
