using UnityEngine;

/// <summary>
/// Revive screen that temporarily replaces GameUIManager.instance: spend a revive token, or go on
/// to game over.
/// </summary>
public class ReviveUIManager : GameUIManager {
	
	GameUIManager previousManager;
	
	Transform _panel;
	Transform _reviveYesButton;
	Transform _reviveNoButton;
	UILabel _reviveTokensLabel;
	
	public override void Awake() {
		previousManager = GameUIManager.instance;
		GameUIManager.instance = this;
	}
	
	public override void Start() {
		_panel = this.transform.Find("Camera/Anchor/Panel");
		_reviveYesButton = _panel.Find("ReviveYesButton");
		_reviveNoButton = _panel.Find("ReviveNoButton");
		_reviveTokensLabel = _panel.Find("ReviveTokens").GetComponent<UILabel>();
		
		_reviveTokensLabel.text = PlayerManager.GetTokenAmount(PlayerManager.UnlockableType.Revive).ToString();
		
		AddReceiver(_reviveYesButton, UIElement.ReviveYesButton);
		AddReceiver(_reviveNoButton, UIElement.ReviveNoButton);
	}
	
	/// <summary>
	/// Going on to game over hands the instance back first, so it is only restored here when it is
	/// still this screen.
	/// </summary>
	void OnDestroy() {
		if (GameUIManager.instance == this) {
			GameUIManager.instance = previousManager;
		}
	}
	
	public override void Update() {
	}
	
	public override void OnPress(bool isDown, UIElement element) {
	}
	
	public override void OnClick(UIElement element, GameObject objectClicked) {
		switch (element) {
		case UIElement.ReviveYesButton:
			// The revive removes this screen through GameManager.RemoveGameOverAndUnpause.
			GameManager.instance.player.pm.ActivateTokenBasedPowerup(PlayerManager.UnlockableType.Revive);
			break;
		case UIElement.ReviveNoButton:
			GameUIManager.instance = previousManager;
			previousManager.BringUpGameOver();
			Destroy(this.gameObject);
			break;
		}
	}
}
