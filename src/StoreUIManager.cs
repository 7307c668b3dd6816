using UnityEngine;
using System;
using System.Collections;

public class StoreUIManager : MonoBehaviour {
	
	/// <summary>
	/// The price in a level's stats, or 0 when there are no stats for that level or no price.
	/// </summary>
	public static int GetPrice(Hashtable stats, string itemName) {
		if (stats != null && stats.ContainsKey("price")) {
			return Convert.ToInt32(stats["price"]);
		}
		return 0;
	}
}
