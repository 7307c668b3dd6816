using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The store screen: buys the next level of a weapon's power or rate, of a powerup or of boost with
/// the saved money, and sells powerup tokens.
/// </summary>
public class StoreUIManager : GameUIManager {
	
	Transform _panel;
	Transform _moreCoinsButton;
	UnityEngine.Object[] items;
	
	/// <summary>
	/// The price in a level's stats, or 0 when there are no stats for that level or no price.
	/// </summary>
	public static int GetPrice(Hashtable stats, string itemName) {
		if (stats != null && stats.ContainsKey("price")) {
			return Convert.ToInt32(stats["price"]);
		}
		return 0;
	}
	
	public override void Start () {
		_panel = transform.Find("Camera/Anchor/Panel");
		_coins = _panel.Find("CurrentMoney");
		_coinLabel = _coins.GetComponent<UILabel>();
		_moreCoinsButton = _panel.Find("MoreCoinsButton");
		_quitButton = _panel.Find("ExitButton");
		
		AddReceiver(_moreCoinsButton, UIElement.MoreCoinsButton);
		AddReceiver(_quitButton, UIElement.Quit);
		
		// The item elements follow the order of the unlockable types, from BaseBallBat to Boost.
		items = FindObjectsOfType(typeof(StoreItem));
		foreach (StoreItem storeItem in items) {
			AddReceiver(storeItem.powerButtonStates.transform, UIElement.BaseBallBat + (int)storeItem.item);
			if (storeItem.rateButtonStates) {
				AddReceiver(storeItem.rateButtonStates.transform, UIElement.BaseBallBat + (int)storeItem.item);
			}
		}
		
		UpdateBank();
	}
	
	public override void Update () {
	}
	
	/// <summary>
	/// The price of the next level of an item's power or rate, from its saved level.
	/// </summary>
	int ItemPrice (StoreItem storeItem, StatManager.Type type) {
		string itemName = PlayerManager.GetNameFromUnlockableType(storeItem.item);
		int level = PlayerManager.GetLevelForItem(itemName, type);
		return GetPrice(StatManager.GetStatsForLevel(itemName, type, level), itemName);
	}
	
	/// <summary>
	/// Buys as the game over screen counts an affordable upgrade: a price above 0, a level below 6
	/// and enough money. A token item's power price buys one token.
	/// </summary>
	void Buy (StoreItem storeItem, StatManager.Type type) {
		string itemName = PlayerManager.GetNameFromUnlockableType(storeItem.item);
		int level = PlayerManager.GetLevelForItem(itemName, type);
		int price = ItemPrice(storeItem, type);
		if (price <= 0 || level >= 6 || price > PlayerManager.PlayerMoney) {
			return;
		}
		PlayerManager.PlayerMoney = PlayerManager.PlayerMoney - price;
		
		if (storeItem.itemType == StoreItem.ItemType.Token) {
			storeItem.AddToken();
		} else {
			PlayerPrefs.SetInt(itemName + "_" + type, level + 1);
			PlayerPrefs.Save();
			// The first power level unlocks the item.
			if (type == StatManager.Type.Power && level == 0) {
				storeItem.Unlock();
			}
		}
	}
	
	// Update the money and price labels so they show the right amounts.
	void UpdateBank () {
		_coinLabel.text = PlayerManager.PlayerMoney.ToString();
		foreach (StoreItem storeItem in items) {
			storeItem.powerButtonPrice.text = ItemPrice(storeItem, StatManager.Type.Power).ToString();
			if (storeItem.rateButtonPrice) {
				storeItem.rateButtonPrice.text = ItemPrice(storeItem, StatManager.Type.Rate).ToString();
			}
		}
	}
	
	public override void OnClick (UIElement element, GameObject objectClicked) {
		switch (element) {
		case UIElement.MoreCoinsButton:
			Instantiate(Resources.Load("Menus/CoinStore"));
			break;
		case UIElement.Quit:
			Loader.instance.TransferToScene("MainMenu");
			break;
		default:
			foreach (StoreItem storeItem in items) {
				if (UIElement.BaseBallBat + (int)storeItem.item == element) {
					// The rate button upgrades the rate, every other button the power.
					if (storeItem.rateButtonStates && objectClicked == storeItem.rateButtonStates.gameObject) {
						Buy(storeItem, StatManager.Type.Rate);
					} else {
						Buy(storeItem, StatManager.Type.Power);
					}
				}
			}
			break;
		}
		UpdateBank();
	}
}
