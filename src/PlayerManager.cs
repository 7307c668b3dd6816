using UnityEngine;

/// <summary>
/// The player's saved progress: money, item levels and powerup tokens, all kept in PlayerPrefs.
/// </summary>
public static class PlayerManager {
	
	/// <summary>
	/// The first ten values are counted by index on the game over screen, so their order matters.
	/// </summary>
	public enum UnlockableType {
		BaseBallBat, Flail, ShrinkRay, Flamethrower, Magnet, Shield, Bomb, HeadStart, Revive, Boost,
		Machinegun, NumberPlayerUnlockables
	}
	
	public static int PlayerMoney {
		get { return PlayerPrefs.GetInt("PlayerMoney", 0); }
		set {
			PlayerPrefs.SetInt("PlayerMoney", value);
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// The item name used by the stat data and the saved levels.
	/// </summary>
	public static string GetNameFromUnlockableType(UnlockableType type) {
		switch (type) {
		case UnlockableType.BaseBallBat:
			return "Baseball Bat";
		case UnlockableType.Flail:
			return "Flail";
		case UnlockableType.ShrinkRay:
			return "Shrink Ray Gun";
		case UnlockableType.Flamethrower:
			return "Flamethrower";
		default:
			return type.ToString();
		}
	}
	
	/// <summary>
	/// A computer fighter's weapon, such as "Computer Flail", maps to the player's type of the same
	/// weapon. An unknown name gives NumberPlayerUnlockables.
	/// </summary>
	public static UnlockableType GetUnlockableTypeFromName(string name) {
		if (name.StartsWith("Computer ")) {
			name = name.Substring("Computer ".Length);
		}
		for (int i = 0; i < (int)UnlockableType.NumberPlayerUnlockables; i++) {
			if (GetNameFromUnlockableType((UnlockableType)i) == name) {
				return (UnlockableType)i;
			}
		}
		return UnlockableType.NumberPlayerUnlockables;
	}
	
	/// <summary>
	/// Saved level of an item's power or rate. Items start at 0, locked, except the Baseball Bat,
	/// whose power starts at 1.
	/// </summary>
	public static int GetLevelForItem(string name, StatManager.Type type) {
		int defaultLevel = 0;
		if (name == "Baseball Bat" && type == StatManager.Type.Power) {
			defaultLevel = 1;
		}
		return PlayerPrefs.GetInt(name + "_" + type, defaultLevel);
	}
	
	public static bool ItemIsUnlocked(string name) {
		return GetLevelForItem(name, StatManager.Type.Power) > 0;
	}
	
	public static int GetTokenAmount(UnlockableType type) {
		return PlayerPrefs.GetInt(type + "_Tokens", 0);
	}
	
	public static void SetTokenAmount(UnlockableType type, int amount) {
		PlayerPrefs.SetInt(type + "_Tokens", amount);
		PlayerPrefs.Save();
	}
}
