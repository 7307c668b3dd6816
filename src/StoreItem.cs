/*
 * Binds a store entry's UI widgets by child name in Awake, then shows it as locked or owned in
 * Start. Which widgets get bound depends on itemType: every type gets the power button, its price
 * and container, and the icon; weapons and powerups also get the lock overlay and power image;
 * weapons add the rate row and bar; tokens add a count label. Lock and Unlock swap the overlay
 * with the stats, and for weapons they also move the power button. Token items cannot be locked,
 * and their count is read from and written back to PlayerManager.
 */
using UnityEngine;

public class StoreItem : MonoBehaviour {
	
	// Store Item Type
	public enum ItemType
	{
		Weapon = 0,
		Powerup = 1,
		Token = 2
	}
	
	// The unlockable this store item represents.
	public PlayerManager.UnlockableType item;
	
	// Reference to power, rate, and item UI elements.
	[HideInInspector]
	public UIImageButton powerButtonStates = null;
	[HideInInspector]
	public UIImageButton rateButtonStates = null;
	[HideInInspector]
	public UILabel powerButtonPrice = null;
	[HideInInspector]
	public UILabel rateButtonPrice = null;
	[HideInInspector]
	public UISprite powerButtonImage = null;
	[HideInInspector]
	public UISprite rateButtonImage = null;
	[HideInInspector]
	public UISprite itemPowerImage = null;
	[HideInInspector]
	public UISprite itemRateImage = null;
	[HideInInspector]
	public UISprite itemImage = null;
	[HideInInspector]
	public UISprite addImage = null;
	[HideInInspector]
	public UISprite addBackground = null;
	[HideInInspector]
	public UISprite barBackground = null;
	[HideInInspector]
	public UILabel tokenLabel = null;
	
	// Position storage.
	Vector3 storedPosition;
	
	// The kind of store item.
	public ItemType itemType;
	
	// Setup references based on itemType.
	public void Awake()
	{
		// Children are found by name, so the layout must keep these object names for every item
		// type.
		powerButtonStates = Tools.getBoneInTransform(transform, "UpgradePowerButton").GetComponent<UIImageButton>();
		powerButtonPrice = Tools.getBoneInTransform(transform, "PowerPrice").GetComponent<UILabel>();
		powerButtonImage = Tools.getBoneInTransform(transform, "PowerPriceContainer").GetComponent<UISprite>();
		
		// Only weapons and powerups have the lock overlay and power image, which is why Lock and
		// Unlock refuse token items.
		if (itemType == ItemType.Weapon || itemType == ItemType.Powerup)
		{
			itemPowerImage = Tools.getBoneInTransform(transform, "ItemPower").GetComponent<UISprite>();
			addImage = Tools.getBoneInTransform(transform, "AddImage").GetComponent<UISprite>();
			addBackground = Tools.getBoneInTransform(transform, "AddBackground").GetComponent<UISprite>();
		}

		// Only weapons have a second upgrade row for rate, so the rate fields stay null on other
		// types.
		if (itemType == ItemType.Weapon)
		{
			rateButtonStates = Tools.getBoneInTransform(transform, "UpgradeRateButton").GetComponent<UIImageButton>();
			rateButtonPrice = Tools.getBoneInTransform(transform, "RatePrice").GetComponent<UILabel>();
			rateButtonImage = Tools.getBoneInTransform(transform, "RatePriceContainer").GetComponent<UISprite>();
			itemRateImage = Tools.getBoneInTransform(transform, "ItemRate").GetComponent<UISprite>();
			barBackground = Tools.getBoneInTransform(transform, "BarBackground").GetComponent<UISprite>();
		}

		// SetupTokenAmount writes to tokenLabel, so it must run after this lookup.
		if (itemType == ItemType.Token)
		{
			tokenLabel = Tools.getBoneInTransform(transform, "TokenAmount").GetComponent<UILabel>();
			SetupTokenAmount();
		}
		
		itemImage = Tools.getBoneInTransform(transform, "ItemIcon").GetComponent<UISprite>();
	}

	// Lock the item, then unlock it again if the player already owns it.
	public void Start()
	{
		// Locking first and unlocking only if owned means every owned item ends up unlocked. It
		// also means Unlock always has a position that Lock stored.
		if (itemType == ItemType.Weapon || itemType == ItemType.Powerup)
		{
			Lock();
			string id = PlayerManager.GetNameFromUnlockableType(item);
			if (PlayerManager.ItemIsUnlocked(id)) 
			{
				Unlock();
			}
		}
	}
	
	// Lock this item if it is locked before it's shown.
	public void Lock()
	{		
		if (itemType == ItemType.Token)
		{
			Debug.LogError("Cannot lock/unlock a token based powerup");
			return;
		} 
		
		addImage.gameObject.active = true;
		addBackground.gameObject.active = true;
		itemPowerImage.gameObject.active = false;

		if (itemType == ItemType.Weapon)
		{
			// While locked, the rate row is hidden and the power button takes its place. Unlock
			// restores the saved position, so Unlock must follow a Lock, or storedPosition is
			// still its zero default.
			storedPosition = powerButtonStates.transform.localPosition;
			powerButtonStates.transform.localPosition = new Vector3(rateButtonStates.transform.localPosition.x,rateButtonStates.transform.localPosition.y, rateButtonStates.transform.localPosition.z);
			itemRateImage.gameObject.active = false;
			rateButtonStates.gameObject.active = false;
			barBackground.gameObject.active = false;
		}
	}
	
	// Unlock this item if it is unlocked before it's shown.
	public void Unlock()
	{
		if (itemType == ItemType.Token)
		{
			Debug.LogError("Cannot lock/unlock a token based powerup");
			return;
		} 
		
		addImage.gameObject.active = false;
		addBackground.gameObject.active = false;
		itemPowerImage.gameObject.active = true;

		if (itemType == ItemType.Weapon)
		{
			powerButtonStates.transform.localPosition = new Vector3(storedPosition.x, storedPosition.y, storedPosition.z);
			itemRateImage.gameObject.active = true;
			rateButtonStates.gameObject.active = true;
			barBackground.gameObject.active = true;
		}
	}
	
	// Call to setup initial amount of tokens.
	void SetupTokenAmount()
	{
		// Shows the count saved for this token type when the item wakes.
		int amount = PlayerManager.GetTokenAmount(item);
		tokenLabel.text = amount.ToString();
	}
	
	// Call to buy a token.
	public void AddToken()
	{
		// Reads the saved count, adds one, and updates both the label and the stored value, so 3
		// becomes 4 in both. Only token items have tokenLabel set.
		int amount = PlayerManager.GetTokenAmount(item);
		amount = amount + 1;
		tokenLabel.text = amount.ToString();
		PlayerManager.SetTokenAmount(item, amount);
	}
}
