using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The coin store screen: sells coin packs through the platform's in-app purchase system
/// and grants a one-time bonus for liking the game's social page.
/// </summary>

public class CoinStoreUIManager : GameUIManager
{
	// Static skus so the In-App store plugin can request the same products.
	public static string[] skus = new string[] { "com.velreto.gyroboy.coins1", "com.velreto.gyroboy.coins2", "com.velreto.gyroboy.coins3", "com.velreto.gyroboy.coins4" };
	
	GameUIManager previousManager = null;
	
	Transform _coin1Button;
	Transform _coin2Button;
	Transform _coin3Button;
	Transform _coin4Button;
	Transform _fbLikeButton;
	Transform _panel;
	bool canLeaveStore = true;
	bool canMakePayments = false;
	
	int[] coinValues = new int[] { 1500, 3500, 9000, 15000 };
	int lockRemoverDefaultValue = 900;
	int lockRemoverCounter;
	
	// Keep track of what item we are on so we can verify purchases.
	string productAttemptingToBeBought;

	public override void Awake () 
	{		
		previousManager = GameUIManager.instance;
		GameUIManager.instance = this;
	}
		
	public override void Start ()
	{
		// Set up all buttons that we are going to need.
		_panel = transform.Find("Camera/AnchorCenter/Panel");

		_coin1Button = _panel.Find("Coin1Button");
		_coin2Button = _panel.Find("Coin2Button");
		_coin3Button = _panel.Find("Coin3Button");
		_coin4Button = _panel.Find("Coin4Button");
		_fbLikeButton = _panel.Find("LikeFBButton");
		_coins = _panel.Find("CurrentMoney");
		_coinLabel = _coins.GetComponent<UILabel>();
		_quitButton = _panel.Find("ExitButton");

		// Setup the buttons so they call respective methods.
		AddReceiver(_coin1Button, UIElement.Coin1Button);
		AddReceiver(_coin2Button, UIElement.Coin2Button);
		AddReceiver(_coin3Button, UIElement.Coin3Button);
		AddReceiver(_coin4Button, UIElement.Coin4Button);
		AddReceiver(_fbLikeButton, UIElement.FB);
		AddReceiver(_quitButton, UIElement.Quit);

		// Hide the facebook button if they have liked us already.
		if (Tools.GetBool("FacebookLiked", false) == true)
		{
			_fbLikeButton.gameObject.SetActiveRecursively(false);
		}
		
		// Update the amount of coins.
		UpdateBank();
		
		// Setup In-App Purchases.
		bool overrideBillingSetup = true;
		// Amazon store.
		if (PluginManager.StoreID == 3)
		{
			overrideBillingSetup = false;
			
			// listen for events
			AmazonIAPManager.itemDataRequestFailedEvent += itemDataRequestFailedEvent;
			AmazonIAPManager.itemDataRequestFinishedEvent += itemDataRequestFinishedEvent;
			AmazonIAPManager.purchaseFailedEvent += purchaseFailedEvent;
			AmazonIAPManager.purchaseSuccessfulEvent += purchaseSuccessfulEvent;
			
			// send of the item data request to load prices
			// This call tells Amazon we want to setup in-app billing now.
			AmazonIAP.initiateItemDataRequest(skus);
		} 

		// Setup Google & Apple Purchase System.
		if (overrideBillingSetup == true)
		{
			string publicKey = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
			IAP.init(publicKey);
			
			// Setup product info so we can display the right Localized cost in the product button info labels.
			IAP.requestProductData(skus, skus, (List<IAPProduct> productList) =>
			{
				Debug.Log("Product list received" + productList.ToString());	
			});
		}
		
		// Precaution for payments.
		canMakePayments = true;
	}
	
	public void OnDestroy () 
	{
		// remove the event handlers when this scene is destroyed
		if (PluginManager.StoreID == 3)
		{
			AmazonIAPManager.itemDataRequestFailedEvent -= itemDataRequestFailedEvent;
			AmazonIAPManager.itemDataRequestFinishedEvent -= itemDataRequestFinishedEvent;
			AmazonIAPManager.purchaseFailedEvent -= purchaseFailedEvent;  
			AmazonIAPManager.purchaseSuccessfulEvent -= purchaseSuccessfulEvent;
		}
		
		// Update the coin amount in a preivous UI manager if there is one.
		if (previousManager)
		{
			GameUIManager.instance = previousManager;
			GameUIManager.instance.SendMessage("UpdateBank", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	// Locks out the screen for a few seconds so people can't accidently buy another coin pack.
	public void LockScreenForStore ()
	{
		lockRemoverCounter = lockRemoverDefaultValue;
		canLeaveStore = false;
	}
	
	public override void Update ()
	{
		if (canLeaveStore == false)
		{
			lockRemoverCounter = lockRemoverCounter - 1;
			if (lockRemoverCounter < 0)
			{
				canLeaveStore = true;
			}
		}
	}
	
	public void BuyProduct (string identifier)
	{
		LockScreenForStore();
		productAttemptingToBeBought = identifier;
		
		// Buy physical Amazon Product.
		bool overrideBillingSetup = true;
		if (PluginManager.StoreID == 3)
		{
			overrideBillingSetup = false;
			AmazonIAP.initiatePurchaseRequest(identifier);
		}

		// Buy the product.
		if (overrideBillingSetup == true)
		{
			IAP.purchaseConsumableProduct(identifier, (bool didSucceed) => 
			{
				Debug.Log("purchasing product " + identifier + " result: " + didSucceed);
				if (didSucceed == true)
				{
					PurchaseSuceeded(identifier);
				} else 
				{
					PurchaseFailed("Failed");
				}
			});
		}
	}
	
	public void PurchaseSuceeded (string identifier)
	{
		if (identifier == productForIndex(0))
		{
			PlayerManager.PlayerMoney = PlayerManager.PlayerMoney + coinValues[0];
		} else if (identifier == productForIndex(1))
		{
			PlayerManager.PlayerMoney = PlayerManager.PlayerMoney + coinValues[1];
		} else if (identifier == productForIndex(2))
		{
			PlayerManager.PlayerMoney = PlayerManager.PlayerMoney + coinValues[2];
		} else if (identifier == productForIndex(3))
		{
			PlayerManager.PlayerMoney = PlayerManager.PlayerMoney + coinValues[3];
		}
		canLeaveStore = true;
		UpdateBank();
	}
	
	public void PurchaseFailed (string error)
	{
		Debug.Log("PurchaseFailed");
		canLeaveStore = true;
	}
	
	private string productForIndex (int index)
	{
		return skus[index];
	}

	#region Amazon Payment Event Functions
	private void itemDataRequestFailedEvent()
	{
		Debug.Log("itemDataRequestFailedEvent");
	}  
	
	
	private void itemDataRequestFinishedEvent( List<string> unavailableSkus, List<AmazonItem> availableItems )
	{
		Debug.Log( "itemDataRequestFinishedEvent. unavailable skus: " + unavailableSkus.Count + ", avaiable items: " + availableItems.Count );
	}
	
	
	private void purchaseFailedEvent( string reason )
	{
		if (reason == "Already Entitled")
		{
			PurchaseSuceeded(this.productAttemptingToBeBought);
		}
		else
		{
			PurchaseFailed(reason);
		}
		Debug.Log( "purchaseFailedEvent: " + reason );
	}  
	
	
	private void purchaseSuccessfulEvent( AmazonReceipt receipt )
	{
		PurchaseSuceeded(receipt.sku);
		Debug.Log( "purchaseSuccessfulEvent: " + receipt );
	}
	#endregion

	/// <summary>
	/// Find the coin value displayed in the text label.
	/// REASON: This is so we can mass change coin values later in layout.
	/// </summary>
	/// <returns>The coin value.</returns>
	int GetButtonCoinValue(Transform button)
	{
		Transform label = button.FindChild("CoinValue");
		UILabel coinValueLabel = label.GetComponent<UILabel>();
		string cost = coinValueLabel.text;
		Debug.Log(button.name + " COST: " + cost);
		return int.Parse(cost);
	}

	// Update banks so they show the right amounts.
	void UpdateBank ()
	{
		_coinLabel.text = PlayerManager.PlayerMoney.ToString();
		if (previousManager)
		{
			previousManager.SendMessage("UpdateBank", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Register a new recipient for click events.
	/// </summary>
	
	public override void AddReceiver (Transform recipient, UIElement element)
	{
		base.AddReceiver(recipient, element);
	}
	
	public override void	OnHover (bool isOver, UIElement element)
	{
	}
		
	public override void OnPress (bool isDown, UIElement element)
	{
	}
	
	public override void OnClick (UIElement element, GameObject objectClicked)
	{
		if (canLeaveStore == false) { return; }
		// Do actions.
		switch (element)
		{
		case UIElement.Coin1Button:
			if (canMakePayments == true)
			{
				BuyProduct(productForIndex(0));
			}
			break;
		case UIElement.Coin2Button:
			if (canMakePayments == true)
			{
				BuyProduct(productForIndex(1));
			}
			break;
		case UIElement.Coin3Button:
			if (canMakePayments == true)
			{
				BuyProduct(productForIndex(2));
			}
			break;
		case UIElement.Coin4Button:
			if (canMakePayments == true)
			{
				BuyProduct(productForIndex(3));
			}
			break;
		case UIElement.FB:
			Application.OpenURL("http://www.facebook.com/pages/Gyro-Boy/000000000000000");
			PlayerManager.PlayerMoney = PlayerManager.PlayerMoney + int.Parse(_fbLikeButton.GetComponentInChildren<UILabel>().text);
			Tools.SetBool("FacebookLiked", true);
			_fbLikeButton.gameObject.SetActiveRecursively(false);
			break;
		case UIElement.Quit:
			if (previousManager)
			{
				Destroy (this.gameObject);
			}
			else
			{
				Loader.instance.TransferToScene("MainMenu");
			}
			break;
		}
		// Update coin amounts.
		UpdateBank();
	}
	
	public override void OnDoubleClick (UIElement element)
	{
	}
	
	public override void OnSelect (bool selected, UIElement element)
	{
	}
	
	public override void OnDrag (Vector2 delta, UIElement element)
	{
	}
	
	public override void OnDrop (GameObject drag, UIElement element)
	{
	}
	
	public override void OnInput (string text, UIElement element)
	{
	}
	
	public override void OnTooltip (bool show, UIElement element)
	{
	}

	public override void OnScroll (float delta, UIElement element)
	{
	}
	
	public override void OnKey (KeyCode key, UIElement element)
	{
	}
}
