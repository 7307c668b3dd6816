/*
 * An options menu that takes over GameUIManager.instance while it exists and hands it back to the
 * previous manager when destroyed. Start finds the buttons under the panel, registers them as
 * receivers and applies the saved sound and music settings through their properties. The soundFX
 * setter mutes or unmutes the AudioListener, saves the choice and swaps the button sprite; the
 * music setter drives the global audio source and the slider, and slider moves feed back through
 * OnSliderChange. OnClick reacts to calibrate, sound, support and quit presses.
 */
using UnityEngine;

public class OptionsUIManager : GameUIManager {
	
	/// <summary>
	/// The manager that was active when this menu woke; OnDestroy restores it, and whether it
	/// exists decides what Quit does.
	/// </summary>
	GameUIManager previousManager;
	
	

	Transform _calibrateButton;
	Transform _soundButton;
	Transform _panel;
	Transform _musicButton;
	Transform _supportButton;

	UIImageButton _soundButtonImage;
	UISprite _soundButtonBackgroundImage;
	
	UISlider _musicSlider;
	
	
	bool _soundFX = true;
	public bool soundFX {
		get { return _soundFX; }
		set { 
			if (value) {
				AudioListener.volume = 1f;
			} else {
				AudioListener.volume = 0f;
			}
			_soundFX = value;
			Tools.SetBool("Sound", _soundFX);
			UpdateSoundFXButton(_soundFX);
		}
	}
	
	float _music = 1f;
	public float music {
		get { return _music; }
		set { 
			_music = value;
			GlobalObject.instance.audio.volume = _music;
			// Checked because the public setter can run before Start has found the slider.
			if (_musicSlider) _musicSlider.sliderValue = _music;
		}
	}
	
	public override void Awake () {
		previousManager = GameUIManager.instance;
		// Done in Awake so code that reads GameUIManager.instance after this point talks to the
		// options menu.
		GameUIManager.instance = this;
	}
	
	public override void Start () {
		_panel = this.transform.Find("Camera/Anchor/Panel");
		_quitButton = _panel.Find("QuitButton");
		_calibrateButton = _panel.Find("CalibrateButton");
		_soundButton = _panel.Find("SoundButton");
		_musicButton = _panel.Find("VolumeControl");
		
		_soundButtonImage = _soundButton.GetComponent<UIImageButton>();
		_soundButtonBackgroundImage = _soundButton.GetComponentInChildren<UISprite>();
		_musicSlider = _musicButton.GetComponent<UISlider>();
		
		 _supportButton = _panel.Find("SupportButton");
		
		AddReceiver(_quitButton, UIElement.Quit);
		AddReceiver(_soundButton, UIElement.Sound);
		AddReceiver(_calibrateButton, UIElement.Calibrate);
		AddReceiver(_supportButton, UIElement.Support);
		
		//Force menu onto screen
		GetComponentInChildren<Camera>().depth = 100;
		
		// Slider events are sent to this GameObject, which is how OnSliderChange receives new
		// values.
		_musicSlider.eventReceiver = this.gameObject;
	
		// Assigning through the properties, not the fields, applies the volumes and button sprite
		// as well as storing the values.
		soundFX = Tools.GetBool("Sound", true);
		music = PlayerPrefs.GetFloat("Music", 1f);
	}
	
	void OnDestroy() {
		// Music volume is saved only here, while the sound setting is saved on every change in its
		// setter.
		PlayerPrefs.SetFloat("Music", music);
		
		GameUIManager.instance = previousManager;
	}
	
	public override void Update () {
	}

	void UpdateSoundFXButton(bool isOn) {
		string sprite;
		if (isOn) {
			sprite = "button_active_off";	
		} else {
			sprite = "button_inactive_off";
		}
		// One sprite name is copied to the normal, hover and pressed states and the background, so
		// the button looks the same in every state.
		_soundButtonImage.hoverSprite = _soundButtonImage.normalSprite = _soundButtonImage.pressedSprite = _soundButtonBackgroundImage.spriteName = sprite;
	}

	public void OnSliderChange(float val) {
		music = val;
	}
	
	#region GameUIManager
	public override void AddReceiver(Transform recipient, UIElement element) {
		base.AddReceiver(recipient, element);
	}

	public override void OnHover (bool isOver, UIElement element) {
	}

	public override void OnPress (bool isDown, UIElement element) {
	}

	public override void OnClick (UIElement element, GameObject objectClicked) {
		switch (element) {
		case UIElement.Calibrate:
			Accelerometer.CalibrateAccelerometer();
			break;
		case UIElement.Sound:
			// Toggles through the property, so muting, saving and the sprite swap all happen
			// together.
			soundFX = !soundFX;
			break;
		case UIElement.Support:
			UnityEngine.Application.OpenURL("http://www.support.example/Redirect/GyroBoyRedirect.php");
			break;
		case UIElement.Quit:
			Debug.Log("Quitting: " + previousManager);
			// If the menu was opened over another manager, destroying it runs OnDestroy and
			// returns control to that manager; opened on its own, it fades back to the MainMenu
			// scene instead.
			if (previousManager) {
				Object.Destroy(this.gameObject);
			} else {
				Loader.instance.TransferToScene("MainMenu");
			}
			break;
		}
	}

	public override void OnDoubleClick (UIElement element) {
	}

	public override void OnSelect (bool selected, UIElement element) {
	}

	public override void OnDrag (Vector2 delta, UIElement element) {
	}

	public override void OnDrop (GameObject drag, UIElement element) {
	}

	public override void OnInput (string text, UIElement element) {
	}

	public override void OnTooltip (bool show, UIElement element) {
	}

	public override void OnScroll (float delta, UIElement element) {
	}

	public override void OnKey (KeyCode key, UIElement element) {
	}
	#endregion

}
