/*
 * Builds the end-of-run screen. Start finds named widgets under the panel and tags each one with a
 * UIElement through the base AddReceiver. It fills in distance, kills and coins from the game and
 * coin singletons, then merges the run into a five-entry top list in PlayerPrefs before
 * SetMissions shows that list. It also counts the store upgrades the player can afford for a badge
 * and picks a random character sprite. Listener volume is lowered while the screen exists and
 * restored in OnDestroy. Clicks go through OnClick and are acted on by the DoClick coroutine after
 * a short delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameOverUIManager : GameUIManager {
	private Transform _storeButton, _homeButton, _GCButton, _webButton, _twitterButton, _moreButton, _moreAlert;
	private Transform _GOpanel, _gyroSprite, _bestDistance, _mostKills, _coinBag, _greenCircle, _yellowCircle;
	private Transform _achievementsCompleted, _achievements;
	private UILabel _bestDistanceLabel, _mostKillsLabel;
	private UISprite _gyroUISprite, _greenCircleSprite, _yellowCircleSprite;
	public GameObject UpgradeNumberObject;
	
	/// <summary>
	/// Holds one AchievementRecord per direct child of the Achievements transform, in child order.
	/// SetMissions writes the i-th stored top distance into the i-th entry, so every child needs
	/// that component.
	/// </summary>
	List<AchievementRecord> missions = new List<AchievementRecord>();
	
	/// <summary>
	/// Replaces the base Start without calling it. The base HUD lookups and event subscriptions
	/// therefore never happen on this screen, and of the shared fields only _retryButton, _coins,
	/// _distance, _coinLabel and _distanceLabel are set, here.
	/// </summary>
	public override void Start() {
		_GOpanel = transform.Find("Camera/Anchor/Panel");
		_storeButton = _GOpanel.Find("StoreButton");
		_homeButton = _GOpanel.Find("MainMenuButton");
		_GCButton = _GOpanel.Find("GameCenterButton");
		_webButton = _GOpanel.Find("WebpageButton");
		_retryButton = _GOpanel.Find("PlayButton");
		_twitterButton = _GOpanel.Find("TwitterButton");
		_moreButton = _GOpanel.Find("MoreCoinsButton");
		_coinBag = _GOpanel.Find("CoinBag");
		_coins = _GOpanel.Find("Coins");
		_distance = _GOpanel.Find("Distance");
		_gyroSprite = _GOpanel.Find("GyroBoy");
		_mostKills = _GOpanel.Find("MostKills");
		_greenCircle = _GOpanel.Find("CircleGreen");	//for upgrades
		_yellowCircle = _GOpanel.Find("CircleYellow");	//for Achievements
		_moreAlert = _GOpanel.Find("StoreAlert");
		
		_achievementsCompleted = _GOpanel.Find("AchievementsCompleted");
		_achievements = _GOpanel.Find("Achievements");
		_achievementsCompleted.gameObject.active = false;
		foreach(Transform achievement in _achievements){
			missions.Add(achievement.GetComponent<AchievementRecord>());
		}
		
		_coinLabel = _coins.GetComponent<UILabel>();
		_distanceLabel = _distance.GetComponent<UILabel>();
		_gyroUISprite = _gyroSprite.GetComponent<UISprite>();
		_greenCircleSprite = _greenCircle.GetComponent<UISprite>();
		_yellowCircleSprite = _yellowCircle.GetComponent<UISprite>();
		
		_mostKillsLabel = _mostKills.GetComponent<UILabel>();				
		
		AddReceiver(_storeButton, UIElement.StoreButton);
		AddReceiver(_homeButton, UIElement.HomeButton);
		AddReceiver(_GCButton, UIElement.GameCenterButton);
		AddReceiver(_coins, UIElement.Coins);
		AddReceiver(_distance, UIElement.Distance);
		AddReceiver(_twitterButton, UIElement.TwitterButton);
		AddReceiver(_moreButton, UIElement.MoreCoinsButton);
		AddReceiver(_webButton, UIElement.WebButton);
		AddReceiver(_retryButton, UIElement.Retry);
		AddReceiver(_moreAlert, UIElement.Support);
		
		// Grouped, no decimals, rounded; e.g. 12345.6 becomes "12,346 m".
		_distanceLabel.text = string.Format("{0:#,###0}", GameManager.instance.distance) + " m";
		// Must run before SetMissions below, so the list shown already includes this run.
		UpdateLocalHighScore(GameManager.instance.distance);
		_mostKillsLabel.text = GameManager.instance.enemiesKilled.ToString();
		_coinLabel.text = CoinManager.instance.coins.ToString();
		
		// Only lowers the volume when the Sound setting is on; OnDestroy restores it under the
		// same condition.
		if (Tools.GetBool("Sound", true))
		{
			AudioListener.volume = 0.25f;
		}
		
		int attempts = PlayerPrefs.GetInt("RunAttempts", 1);
		// The alert shows only when the attempt count is a multiple of 4 below 100 (4, 8, … 96).
		// The default of 1 hides it.
		if(attempts == 1 || attempts % 4 != 0 || attempts >= 100) {
			_moreAlert.gameObject.SetActiveRecursively(false);
		}else{
			// Stretches the alert's collider to the screen's pixel size and centres its x on the
			// negated world x of the alert. Clicking it sends Support, which hides the alert.
			BoxCollider alertBox = (BoxCollider)_moreAlert.collider;
			alertBox.center = new Vector3(_moreAlert.transform.position.x * -1, alertBox.center.y, -15);
			alertBox.size = new Vector3(Screen.width, Screen.height, 0);
		}
		
		RandomGyroSprite();
		SetMissions();

		AchievementsManager.instance.ReportLeaderboards();	//sync scores

		// Show the number of items the user can buy from the Store with their current money.
		CalcAndShowNumberOfItemsTheyCanBuy();
	}

	/// <summary>
	/// For each unlockable type index 0–9, one purchase counts when its price is above zero, no
	/// more than the player's money and the level is below 6. Power is checked for every type. Rate
	/// is checked for all types except Bomb, HeadStart and Revive. E.g. with 300 money, a Power
	/// price of 250 at level 2 and a Rate price of 400, that type adds 1. The total is capped at 99
	/// and shown on UpgradeNumberObject, which is hidden when the count is zero.
	/// </summary>
	private void CalcAndShowNumberOfItemsTheyCanBuy()
	{
		int playerMoney = PlayerManager.PlayerMoney;
		int numItemsCanBuy = 0;
		
		// Calculate how many unpurchased items the player can afford given the
		// money count, and set numItemsCanBuy to it.

		int num_UnlockableTypes = 10;
		// Casts indices 0–9 straight to the enum, so the first ten enum values must be the
		// purchasable types.
		for(int i = 0; i < num_UnlockableTypes; i++)
		{
			PlayerManager.UnlockableType powerupName = (PlayerManager.UnlockableType)i;
			string powerupNameAsString = PlayerManager.GetNameFromUnlockableType(powerupName);
			
			// Don't count the rate of powerup tokens because the player can only buy one at a time.
			bool isTokenBasedPowerup = false;
			if( (powerupName == PlayerManager.UnlockableType.Bomb) || 
			    (powerupName == PlayerManager.UnlockableType.HeadStart) ||
			    (powerupName == PlayerManager.UnlockableType.Revive) )
			{
				isTokenBasedPowerup = true;
			}
		
			// Power: How much damage the weapon does.
			int attribNameLevel = PlayerManager.GetLevelForItem(powerupNameAsString, StatManager.Type.Power);
			Hashtable attribNameLevelStats = StatManager.GetStatsForLevel(powerupNameAsString, StatManager.Type.Power, attribNameLevel);
			int attributePrice = StoreUIManager.GetPrice(attribNameLevelStats, powerupNameAsString);
			if(attributePrice > 0 && attributePrice <= playerMoney && attribNameLevel < 6)
			{
				numItemsCanBuy++;
			}

			// Rate: How much time the user has to wait until using the attribute again.
			if(!isTokenBasedPowerup)
			{
				int attribRateLevel = 0;
				int attribRatePrice = 0;	
				attribRateLevel = PlayerManager.GetLevelForItem(powerupNameAsString, StatManager.Type.Rate);
				attribNameLevelStats = StatManager.GetStatsForLevel(powerupNameAsString, StatManager.Type.Rate, attribRateLevel);
				attribRatePrice = StoreUIManager.GetPrice(attribNameLevelStats, powerupNameAsString);
				if(attribRatePrice > 0 && attribRatePrice <= playerMoney && attribRateLevel < 6)
				{
					numItemsCanBuy++;
				}
			}
		}
		
		// Make sure not to display 3 digits.
		numItemsCanBuy = Mathf.Min(numItemsCanBuy, 99);
		
		UILabel countLabel = UpgradeNumberObject.GetComponentInChildren<UILabel>();
		countLabel.text = numItemsCanBuy.ToString();
		
		// Only hides the badge; nothing here turns it back on.
		if(numItemsCanBuy == 0)	{
			NGUITools.SetActive(UpgradeNumberObject, false);
		}
	}
	
	public override void Update() {
		
	}
	

	
	/// <summary>
	/// Random.Range with int arguments excludes the upper bound, so the number is 1–5 and the name
	/// ends in _01 to _05. MakePixelPerfect then resizes the widget to the new sprite.
	/// </summary>
	void RandomGyroSprite() {
		int gSpriteNum = Random.Range(1,6);
		_gyroUISprite.spriteName = "gameover_gyroboy_0" + gSpriteNum.ToString();
		_gyroUISprite.MakePixelPerfect();
	}
	
	void SetMissions() {
		for(int i=0; i < missions.Count; i++) {
			// Reads keys TOP0, TOP1, and so on. A missing key shows "0 m".
			missions[i].label.text = string.Format("{0:#,###0}", PlayerPrefs.GetFloat("TOP"+i.ToString(),0)) + " m";
		}
	}
	
	/// <summary>
	/// Reads TOP0–TOP4 (0 when missing), inserts distance before the first smaller entry, sorts
	/// descending and writes back the first five, so a sixth value drops off. E.g. stored 900, 700,
	/// 500, 0, 0 and distance 600 gives 900, 700, 600, 500, 0 after the save. A distance no greater
	/// than every entry (ties included, since the test is strict) changes nothing.
	/// </summary>
	public void UpdateLocalHighScore(float distance) {
		ArrayList newDistances = new ArrayList();
		for(int i=0; i < 5; i++) {
			newDistances.Add(PlayerPrefs.GetFloat("TOP"+i.ToString(),0));
		}
		for(int i=0; i < newDistances.Count; i++) {
			float top = (float)newDistances[i];
			if(distance > top){
				newDistances.Insert(i, distance);
				break;
			}
		}
		
		// Sorting then reversing keeps the saved list descending even if the stored values were
		// not in order.
		newDistances.Sort();
		newDistances.Reverse();
		
		for(int i=0; i < 5; i++) {
			PlayerPrefs.SetFloat("TOP"+i.ToString(), (float)newDistances[i]);
		}
		
		PlayerPrefs.Save();
	}

	
	/// <summary>
	/// Removes the coin bag and spawns the Coin sound prefab at the camera's position. With more
	/// than 25 money it also starts flashing the yellow circle.
	/// </summary>
	void CoinBagFinished() {
		Destroy(_coinBag.gameObject);
		Instantiate(Resources.Load("Sounds/Coin"), transform.FindChild("Camera").transform.position, Quaternion.identity);
		
		if( PlayerManager.PlayerMoney > 25 )
		{
			StartCoroutine(FlashItem(_yellowCircleSprite));
		}
	}
		
	/// <summary>
	/// After a one-second wait, toggles the sprite between white and red every 0.25 s with no end
	/// condition. Any colour other than white turns white first. Unity stops the loop when this
	/// object is destroyed.
	/// </summary>
	IEnumerator FlashItem(UISprite item)
	{
		yield return new WaitForSeconds(1.0f);
		
		Color safeColor = Color.white;
		Color dangerColor = Color.red;
		while(true) 
		{
			if(item.color == safeColor)
			{
				item.color = dangerColor;
			}
			else
			{
				item.color = safeColor;
			}
			
			yield return new WaitForSeconds(0.25f);
		}
	}

	
	/// <summary>
	/// Mirrors the volume drop in Start.
	/// </summary>
	void OnDestroy() {
		if (Tools.GetBool("Sound", true))
		{
			AudioListener.volume = 1.0f;
		}
	}
	
	#region receiver control
	#region adding receivers to child elements
	public override void AddReceiver(Transform recipient, UIElement element) {
		
		base.AddReceiver(recipient, element);
	}
	#endregion
	
	#region interface
	public override void OnHover(bool isOver, UIElement element) {
	}
	
	/// <summary>
	/// Empty overrides replace the base handlers, so the base press logic for attack buttons does
	/// not run on this screen.
	/// </summary>
	public override void OnPress(bool isDown, UIElement element) {
	}
	
	/// <summary>
	/// Overrides the base click handling entirely, so only the cases in DoClick apply here.
	/// </summary>
	public override void OnClick(UIElement element, GameObject objectClicked) {
		StartCoroutine(DoClick(element));
	}
	
	IEnumerator DoClick(UIElement element) {
		// WaitForSeconds follows Time.timeScale, so with time stopped the action never runs.
		yield return new WaitForSeconds(0.2f);
		
		switch (element) {
		case UIElement.StoreButton:
			Loader.instance.TransferToScene("Store");
			break;
		case UIElement.HomeButton:
			Loader.instance.TransferToScene("MainMenu");
			break;
		case UIElement.GameCenterButton:
			break;
		case UIElement.TwitterButton:
			PluginManager.Instance.PostScoreToTwitter(string.Format("{0:#,###0}", GameManager.instance.distance)+" m");
			break;
		case UIElement.MoreCoinsButton:
			Instantiate(Resources.Load("Menus/CoinStore"));
			break;
		case UIElement.WebButton:
			Application.OpenURL("http://www.redirect.example/Redirect/GyroBoyRedirect.php");
			break;
		case UIElement.Retry:
			GameManager.Reset();
			break;
		case UIElement.Support:
			// Support comes from the full-screen alert collider set up in Start.
			_moreAlert.gameObject.SetActiveRecursively(false);
			break;
			
		}
	}

	public override void OnDoubleClick(UIElement element) {
	}
	
	public override void OnSelect(bool selected, UIElement element) {
	}
	
	public override void OnDrag(Vector2 delta, UIElement element) {
	}
	
	public override void OnDrop(GameObject drag, UIElement element) {
	}
	
	public override void OnInput(string text, UIElement element) {
	}
	
	public override void OnTooltip(bool show, UIElement element) {
	}
	
	public override void OnScroll(float delta, UIElement element) {
	}
	
	public override void OnKey(KeyCode key, UIElement element) {
	}
	#endregion
	#endregion
}
