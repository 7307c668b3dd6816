/*
 * Runs the in-run HUD and serves as the base class for other screens. Awake stores the latest
 * instance in a static field. Start finds named children by fixed path, attaches a
 * ClickEventReceiver to each one, tagged with its UIElement and pointed at this object, and
 * subscribes to coin, attack, boost and waypoint events. Update redraws the distance every frame
 * and moves the waypoint popup's alpha in the direction that HandleWaypointHit and WaypointFlagOff
 * set. The virtual On* methods use the UIElement tag to decide which control was used and drive
 * the player's attacks, boost, pausing and scene changes. Subclasses override them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameUIManager : MonoBehaviour {
	/// <summary>
	/// One enum covers HUD controls and the controls of other screens. The shown code only compares
	/// values and never relies on their numeric order.
	/// </summary>
	public enum UIElement {
		PauseButton, BoostButton, WeaponButton, Coins, Distance, Quit, Retry, Resume,
		StoreButton, HomeButton, GameCenterButton, WebButton,
		TwitterButton, MoreCoinsButton, AttackLeft,AttackRight,UsePowerupButton,
		Options, Calibrate, Sound, Music, Support,
		FB, BaseBallBat, Flail, ShrinkRay, Flamethrower, Magnet, Shield, Bomb, HeadStart, Revive, Boost,
		Coin1Button, Coin2Button, Coin3Button, Coin4Button,
		ReviveYesButton, ReviveNoButton, ReviveTokens
	};
	
	/// <summary>
	/// Assigned in Awake, so it points at whichever instance woke last; subclasses that keep this
	/// Awake take it over.
	/// </summary>
	public static GameUIManager instance;
	
	[HideInInspector] public Transform _pauseButton, _optButton, _boostButton, _weaponButton, _usePowerupButton, _coins, _distance, _tokenCount, _quitButton, _retryButton, _resumeButton;
	[HideInInspector] public Transform _pausePanel, _waypointPopup;
	[HideInInspector] public UILabel _coinLabel, _distanceLabel, _tokenCountLabel;
	[HideInInspector] public UISprite _waypointPopupSprite;
	[HideInInspector] public UISlicedSprite _usePowerupButtonBackground;
	[HideInInspector] public PlayerManager.UnlockableType _currentPowerupButtonType;
	
	[HideInInspector] public Transform _attackLeft, _attackRight;
	[HideInInspector] public UISlider _leftCooldown, _rightCooldown, _boostCooldown;
	
	public Camera camera;
	
	/// <summary>
	/// A direction of +1 fades the popup in and -1 fades it out. At speed 4 a full fade takes 0.25
	/// s, and the popup holds for 2 s before fading out.
	/// </summary>
	float waypointFadeDir = -1.0f;
	float waypointFadeSpeed = 4.0f;
	float waypointPopupDuration = 2.0f;
	float waypointAlpha;
	string distanceToDisplay = "0 m";
	
	public virtual void Awake() {
		instance = this;
	}
	
	/// <summary>
	/// Each fixed path must exist under this object, or the GetComponent and AddReceiver calls
	/// below fail. CoinManager.instance and GameManager.instance.player must also already exist for
	/// the subscriptions.
	/// </summary>
	public virtual void Start() {
		
		camera = GetComponentInChildren<Camera>();
		
		_pauseButton = transform.Find("Camera/TopRight/Panel/PauseButton");
		_boostButton = transform.Find("Camera/BottomRight/Panel/BoostButton");
		_weaponButton = transform.Find("Camera/BottomLeft/Panel/WeaponButton");
		_usePowerupButton = transform.Find("Camera/BottomLeft2/Panel/PowerupButton");
		_coins = transform.Find("Camera/TopLeft/Panel/Coins");
		_distance = transform.Find("Camera/TopLeft/Panel/Distance");
		_tokenCount = transform.Find("Camera/BottomLeft2/Panel/TokenCount");
		
		_pausePanel = transform.Find("Camera/Middle/PausePanel");
		_quitButton = _pausePanel.Find("QuitButton");
		_resumeButton = _pausePanel.Find("ResumeButton");
		_retryButton = _pausePanel.Find("ReplayButton");
		_optButton = _pausePanel.Find("OptionsButton");
		
		_attackLeft = transform.Find("Camera/Left/Panel/LeftAttack");
		_attackRight = transform.Find("Camera/Right/Panel/RightAttack");
		
		_waypointPopup = transform.Find("Camera/Top/Panel/WaypointPopup");

		_coinLabel = _coins.GetComponent<UILabel>();
		_distanceLabel = _distance.GetComponent<UILabel>();
		_tokenCountLabel = _tokenCount.GetComponent<UILabel>();

		_leftCooldown = _attackLeft.GetComponentInChildren<UISlider>();
		_rightCooldown = _attackRight.GetComponentInChildren<UISlider>();
		_boostCooldown = _boostButton.GetComponentInChildren<UISlider>();
		_usePowerupButtonBackground = _usePowerupButton.GetComponentInChildren<UISlicedSprite>();
		
		_waypointPopupSprite = _waypointPopup.GetComponent<UISprite>();
		
		AddReceiver(_pauseButton, UIElement.PauseButton);
		AddReceiver(_boostButton, UIElement.BoostButton);
		AddReceiver(_weaponButton, UIElement.WeaponButton);
		AddReceiver(_usePowerupButton, UIElement.UsePowerupButton);
		AddReceiver(_coins, UIElement.Coins);
		AddReceiver(_distance, UIElement.Distance);
		AddReceiver(_quitButton, UIElement.Quit);
		AddReceiver(_resumeButton, UIElement.Resume);
		AddReceiver(_retryButton, UIElement.Retry);
		AddReceiver(_optButton, UIElement.Options);
		AddReceiver(_attackLeft, UIElement.AttackLeft);
		AddReceiver(_attackRight, UIElement.AttackRight);
		
		CoinManager.instance.OnAmountUpdate += UpdateCoins;
		
		GameManager.instance.player.attack.onReadyAttack += ToggleAttack;
		// The same ready signal drives both the attack buttons and the bomb button.
		GameManager.instance.player.attack.onReadyAttack += ToggleBomb;
		
		GameManager.instance.player.attack.updateCooldown += UpdateCooldown;
		GameManager.instance.player.onBoostCooldownUpdate += UpdateBoostCooldown;

		// Shows the HeadStart button at the start of the run; the coroutine removes it after 5 s
		// unless a bomb button has replaced it.
		ShowPowerupButtonOfType(PlayerManager.UnlockableType.HeadStart);
		StartCoroutine(HidePowerupButtonAfterSeconds(5.0f));



		Singleton<WaypointManager>.Instance.OnWaypointHit += HandleWaypointHit;
		
		// Also sets the volume to 1.0 when Sound is on. The attack buttons stay hidden until
		// onReadyAttack reports true.
		TogglePause(false);
		ToggleAttack(false);
		
	}
	
	public virtual void Update() {
		// The HUD uses no space before "m", unlike the game-over screen; e.g. "12,346m".
		distanceToDisplay = string.Format("{0:#,###0}", GameManager.instance.distance)+"m";
		_distanceLabel.text = distanceToDisplay;		
		
		// E.g. at 60 fps, deltaTime ≈ 0.0167, so alpha moves by about 0.067 per frame and goes
		// from 0 to 1 in about 15 frames. Clamp01 keeps it within 0–1.
		waypointAlpha += waypointFadeDir * waypointFadeSpeed * Time.deltaTime;
		waypointAlpha = Mathf.Clamp01(waypointAlpha);
		
		_waypointPopupSprite.color = new Color(_waypointPopupSprite.color.r, _waypointPopupSprite.color.g, _waypointPopupSprite.color.b, waypointAlpha);
		
	}

	/// <summary>
	/// E.g. waypoint 3 selects "icon_waypoint3". The string-named stop and start pair restarts the
	/// 2-second hold, so a second hit during the hold extends it rather than running two timers.
	/// </summary>
	void HandleWaypointHit(int currentWaypoint) {		
		string spriteName = "icon_waypoint" + currentWaypoint;
		_waypointPopupSprite.spriteName = spriteName;
		waypointFadeDir = 1.0f;
		StopCoroutine("WaypointFlagOff");
		StartCoroutine("WaypointFlagOff", waypointPopupDuration);
	}
	
	/// <summary>
	/// Measures scaled Time.time, so the hold does not run out while time is stopped.
	/// </summary>
	IEnumerator WaypointFlagOff(float time) {
		float endTime = Time.time + time;
		while(Time.time < endTime) {
			yield return null;
		}
		waypointFadeDir = -1.0f;
	}
	
	void OnApplicationPause(bool pauseStatus) {
		// Auto-pauses only when the app goes to the background during a live, non-cinematic,
		// unpaused run past 50 distance, and only on the current instance. On subclasses whose
		// Start never sets _pausePanel, the first check fails and nothing happens.
		if(_pausePanel && pauseStatus == true && GameManager.instance.paused == false && !GameManager.instance.cinematic && instance == this && GameManager.instance != null && GameManager.instance.distance > 50) {
		
			TogglePause(pauseStatus);
			GameManager.Pause(GameManager.PauseState.Full);
			Debug.Log("Application paused");
		}
	}
	
	/// <summary>
	/// Only shows or hides the panel and adjusts camera and volume; callers invoke
	/// GameManager.Pause separately.
	/// </summary>
	public void TogglePause(bool onoff) {
		_pausePanel.gameObject.SetActiveRecursively(onoff);
		CameraManager.instance.TogglePause(onoff);	

		//Lower/restore the sound volume
		if (Tools.GetBool("Sound", true))
		{
			if(onoff == true)
			{
				AudioListener.volume = 0.25f;
			}
			else
			{
				AudioListener.volume = 1.0f;
			}
		}		
	}
	
	
	// sets powerup button to display the type of powerup you can activate
	public void ShowPowerupButtonOfType(PlayerManager.UnlockableType type) {
		// Only HeadStart and Bomb have sprites. Any other type logs an error, yet the button is
		// still shown, its token count set and its type recorded.
		if(type == PlayerManager.UnlockableType.HeadStart) {
			_usePowerupButtonBackground.spriteName = "button_headstart";
		} else if(type == PlayerManager.UnlockableType.Bomb)	{
			_usePowerupButtonBackground.spriteName = "button_bomb";
		}
		else
		{
			Debug.LogError("Could not find powerup sprite of type " + type); 
		}
		
		
		_usePowerupButton.parent.gameObject.active = true;
		
		_tokenCountLabel.text = System.Convert.ToString(PlayerManager.GetTokenAmount(type));
		
		_currentPowerupButtonType = type;
	}
	
	public void HidePowerupButton() {
		_usePowerupButton.parent.gameObject.active = false;
	}
	
	/// <summary>
	/// After the wait, boosting is enabled, with nextBoostAvailable set to the current time.
	/// </summary>
	IEnumerator HidePowerupButtonAfterSeconds(float seconds) {
		yield return new WaitForSeconds(seconds);
		// A bomb button that took its place stays.
		if(_currentPowerupButtonType == PlayerManager.UnlockableType.HeadStart) {
			HidePowerupButton();
		}
		
		GameManager.instance.player.canBoost = true;
		GameManager.instance.player.nextBoostAvailable = Time.time;
		
	}
	
	// Shows the bomb powerup button when attacking is ready and hides it otherwise.
	public void ToggleBomb(bool onoff) {
		if (onoff == true) {
			ShowPowerupButtonOfType(PlayerManager.UnlockableType.Bomb);
		} else {
			// The check keeps a not-ready signal from hiding a HeadStart button still on display.
			if (_currentPowerupButtonType == PlayerManager.UnlockableType.Bomb) {
				HidePowerupButton();
			}
		}
	}
	
	public void UpdateCooldown(float cooldownPercent) {
		// Both attack sliders always show the same cooldown.
		_leftCooldown.sliderValue = _rightCooldown.sliderValue = cooldownPercent;
	}
	
	public void UpdateBoostCooldown(float cooldownPercent) {
		_boostCooldown.sliderValue = cooldownPercent;
	}
	
	public void ToggleAttack(bool onoff) {
		_attackLeft.gameObject.SetActiveRecursively(onoff);
		_attackRight.gameObject.SetActiveRecursively(onoff);
	}
	
	/// <summary>
	/// Tracks which side's button is down during a ranged attack, so releasing one side does not
	/// end an attack the other side still holds.
	/// </summary>
	bool leftAttackHeld, rightAttackHeld;
	
	public void UpdateCoins() {
		_coinLabel.text = CoinManager.instance.coins.ToString();
	}
	
	public virtual void BringUpReviveScreen() {
		Instantiate(Resources.Load("Menus/ReviveScreen"));
	}
	
	public virtual void BringUpGameOver() {
		Instantiate(Resources.Load("Menus/GameOver"));
	}
	
	/// <summary>
	/// Toggling only the camera hides the HUD, while the objects stay active and Update keeps
	/// running.
	/// </summary>
	public void ShowHUD() {
		
		camera.enabled = true;
	}
	
	public void HideHUD() {
		camera.enabled = false;
	}
	
	/// <summary>
	/// Maps weapon names to sprites and falls back to the bat for unknown names. Normal, hover and
	/// pressed all get the same sprite, so the button looks the same in every state.
	/// </summary>
	public virtual void UpdateWeaponIcon() {
		UIImageButton button = _weaponButton.GetComponent<UIImageButton>();
		switch(GameManager.instance.player.attack.currentWeapon.weaponName) {
			
			case "Baseball Bat":
				button.normalSprite = button.hoverSprite = button.pressedSprite = "button_switchweapon_bat";
				button.GetComponentInChildren<UISprite>().spriteName = "button_switchweapon_bat";
				break;
			
			case "Flail":
				button.normalSprite = button.hoverSprite = button.pressedSprite = "button_switchweapon_flail";
				button.GetComponentInChildren<UISprite>().spriteName = "button_switchweapon_flail";
				break;
			
			case "Shrink Ray Gun":
				button.normalSprite = button.hoverSprite = button.pressedSprite = "button_switchweapon_shrinkray";
				button.GetComponentInChildren<UISprite>().spriteName = "button_switchweapon_shrinkray";
				break;
			
			case "Flamethrower":
				button.normalSprite = button.hoverSprite = button.pressedSprite = "button_switchweapon_flamethrower";
				button.GetComponentInChildren<UISprite>().spriteName = "button_switchweapon_flamethrower";
				break;
			
			default:
				button.normalSprite = button.hoverSprite = button.pressedSprite = "button_switchweapon_bat";
				button.GetComponentInChildren<UISprite>().spriteName = "button_switchweapon_bat";
				break;
		}
	}
	
	#region receiver control
	#region adding receivers to child elements
	/// <summary>
	/// Each call adds another ClickEventReceiver, so registering the same transform twice leaves
	/// two receivers on it.
	/// </summary>
	public virtual void AddReceiver(Transform recipient, UIElement element) {
		ClickEventReceiver receiver = recipient.gameObject.AddComponent<ClickEventReceiver>();
		receiver.thisElement = element;
		receiver.target = this;
	}
	#endregion
	
	#region interface
	public virtual void OnHover(bool isOver, UIElement element) {
	}
	
	/// <summary>
	/// With a ranged weapon, a press starts an attack unless one is already held, and a release
	/// ends it only if the other side is not held. E.g. press left starts it, press right is
	/// ignored, release right returns because left is held, release left ends the left attack.
	/// </summary>
	public virtual void OnPress(bool isDown, UIElement element) {
		switch(element) {
			case UIElement.AttackLeft:
				if(GameManager.instance.player.attack.isRanged) {
					if(isDown) {
						if(GameManager.instance.player.attack.attackHeld) {
							return;
						}
						GameManager.instance.player.attack.AttackLeft();
						GameManager.instance.player.attack.attackHeld = isDown;
						leftAttackHeld = true;
					} else {
						if(rightAttackHeld) {
							return;
						}
						GameManager.instance.player.attack.attackHeld = isDown;
						GameManager.instance.player.attack.EndLeftRangedAttack();
						leftAttackHeld = false;
					}
				}
				break;
			case UIElement.AttackRight:
				if(GameManager.instance.player.attack.isRanged) {
					if(isDown) {
						if(GameManager.instance.player.attack.attackHeld) {
							return;
						}
						GameManager.instance.player.attack.AttackRight();
						GameManager.instance.player.attack.attackHeld = isDown;
						rightAttackHeld = true;
					} else {
						if(leftAttackHeld) {
							return;
						}
						GameManager.instance.player.attack.attackHeld = isDown;
						GameManager.instance.player.attack.EndRightRangedAttack();
						rightAttackHeld = false;
					}
				}
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Melee attacks fire here on click, while ranged attacks are handled on press. Pause and
	/// Resume take the same action.
	/// </summary>
	public virtual void OnClick(UIElement element, GameObject objectClicked) {
		switch(element) {
			
			case UIElement.BoostButton:
				GameManager.instance.player.Boost();
				break;
			
			case UIElement.PauseButton:
				TogglePause(!GameManager.instance.paused);
				GameManager.Pause(GameManager.PauseState.Full);
				break;
			
			case UIElement.WeaponButton:
				// Weapon swaps are refused while an attack is in progress.
				if(GameManager.instance.player.attack._isAttacking) {
					return;
				}
				GameManager.instance.player.attack.SwapWeapon();
				UpdateWeaponIcon();
				break;
			
			case UIElement.Resume:
				TogglePause(!GameManager.instance.paused);
				GameManager.Pause(GameManager.PauseState.Full);
				break;
			
			case UIElement.Quit:
				// Restores normal time and sound before leaving, since pausing changed both.
				Time.timeScale = 1;
				TogglePause(false);
				Loader.instance.TransferToScene("MainMenu");
				break;
			
			case UIElement.Retry:
				GameManager.Reset();
				break;
			
			case UIElement.TwitterButton:
				PluginManager.Instance.PostScoreToTwitter(string.Format("{0:#,###0}", GameManager.instance.distance)+" m");
				break;
			
			case UIElement.Options:
				Instantiate(Resources.Load("Menus/Options"));
				break;
			
			case UIElement.AttackLeft:
				if(!GameManager.instance.player.attack.isRanged) {
					GameManager.instance.player.attack.AttackLeft();
				}
				break;
			
			case UIElement.AttackRight:
				if(!GameManager.instance.player.attack.isRanged) {
					GameManager.instance.player.attack.AttackRight();
				}
				break;
			
			case UIElement.UsePowerupButton:
				// Bomb is activated without a token check here. HeadStart needs tokens and hides
				// its button once used.
				if(_currentPowerupButtonType == PlayerManager.UnlockableType.Bomb) {
					GameManager.instance.player.pm.ActivateTokenBasedPowerup(PlayerManager.UnlockableType.Bomb);
				} else if(_currentPowerupButtonType == PlayerManager.UnlockableType.HeadStart && GameManager.instance.player.pm.hasHeadStartTokens()) {
					GameManager.instance.player.pm.ActivateTokenBasedPowerup(PlayerManager.UnlockableType.HeadStart);
					HidePowerupButton();
				}
				break;
			
			default:
				break;
		}
	}

	/// <summary>
	/// Empty hooks that subclasses may override.
	/// </summary>
	public virtual void OnDoubleClick(UIElement element) {
	}
	
	public virtual void OnSelect(bool selected, UIElement element) {
	}
	
	public virtual void OnDrag(Vector2 delta, UIElement element) {
	}
	
	public virtual void OnDrop(GameObject drag, UIElement element) {
	}
	
	public virtual void OnInput(string text, UIElement element) {
	}
	
	public virtual void OnTooltip(bool show, UIElement element) {
	}
	
	public virtual void OnScroll(float delta, UIElement element) {
	}
	
	public virtual void OnKey(KeyCode key, UIElement element) {
	}
	#endregion
	#endregion
}
