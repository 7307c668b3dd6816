/*
 * A persistent singleton that fades a full-screen background sprite and spinner in or out over its
 * own high-depth camera, and can load a scene in the middle of the fade. FadeOut and FadeIn set
 * the starting alpha, switch the camera on and start the InterpolateAlpha coroutine, which steps
 * loadPercent every frame; the loadPercent setter copies each new value onto both sprites. When a
 * fade ends it raises onFadeFinish, then either loads the given level and runs the opposite fade,
 * or leaves the camera on or off according to destroyOnFinish.
 */
using UnityEngine;
using System.Collections;

public class Loader : MonoBehaviour {
	public delegate void FadeEvent(bool fadedOut);
	public static Loader instance;
	
	public event FadeEvent onFadeFinish;
	
	Camera cam;
	UISprite loadingBKG;
	UISprite spinner;
	
	float _loadPercent = 0f;
	public float loadPercent {
		get { return _loadPercent; }
		set {
			if (_loadPercent != value) {
				_loadPercent = value;
				UpdateTransparency();
			}
		}
	}
	
	public float defaultFadeTime = 1f; 
	
	bool _isOn = true;
	public bool isOn {
		get { return _isOn; }
		set { 
			if (_isOn != value) {
				cam.gameObject.SetActiveRecursively(value);
				_isOn = value; 
			}
		}
	}
	
	public void Awake() { 
		// Keeps only the first Loader: a later copy destroys its whole GameObject before touching
		// the shared instance.
		if (instance != null && instance.gameObject != this.gameObject) {
			DestroyImmediate(this.gameObject);
			return;
		}
		
		instance = this;
		cam = GetComponentInChildren<Camera>();
		cam.depth = 100;
		// _isOn starts true, so this assignment really runs SetActiveRecursively(false) and hides
		// the camera until the first fade.
		isOn = false;
		DontDestroyOnLoad(this.gameObject);
	}
	
	void Start() {
		Transform panel = this.transform.Find("Camera/Anchor/Panel");
		this.loadingBKG = panel.Find("LoadingBKG").GetComponent<UISprite>();
		this.spinner = panel.Find("Spinner").GetComponent<UISprite>();
		
		// Fades from fully covered (1) to clear (0) over one second; destroyOnFinish is true, so
		// the camera is switched off afterwards.
		instance.FadeIn(1f, false, string.Empty, true);
	}
	
	void UpdateTransparency() {
		// Relies on Start having found both sprites, so loadPercent should not change before
		// Start.
		loadingBKG.alpha = spinner.alpha = loadPercent;
	}
	
	/// <summary>
	/// Transfers to another scene by way of a black screen fade.
	/// </summary>
	/// <param name='levelName'>
	/// The name of the level to activate once the screen is blacked out.
	/// </param>
	public void TransferToScene(string levelName) {
		FadeOut(defaultFadeTime, true, levelName, true);
	}
	
	public void FadeOut(float time, bool fadeOppositeOnLevelLoad, string levelName, bool destroyOnFinish) {
		loadPercent = 0f;
		isOn = true;
		
		object[] param = new object[] { true, time, fadeOppositeOnLevelLoad, levelName, destroyOnFinish };
		// Arguments are packed in a fixed order that InterpolateAlpha unpacks by index: direction,
		// time, chain flag, level, destroy flag.
		StartCoroutine("InterpolateAlpha", param);
	}
	
	public void FadeIn(float time, bool fadeOppositeOnLevelLoad, string levelName, bool destroyOnFinish) {
		loadPercent = 1f;
		isOn = true;
		
		object[] param = new object[] { false, time, fadeOppositeOnLevelLoad, levelName, destroyOnFinish };
		StartCoroutine("InterpolateAlpha", param);
	}
	
	IEnumerator InterpolateAlpha(object[] paramz) {
		bool fadingOut = (bool)paramz[0];
		float fadeTime = (float)paramz[1];
		bool fadeOppositeOnLevelLoad = (bool)paramz[2];
		string levelToGoTo = (string)paramz[3];
		bool destroyOnFinish = (bool)paramz[4];
		
		
		float destAlpha;
		if(fadingOut) {
			destAlpha = 1f;
		} else {
			destAlpha = 0f;
			// Negating the time lets the same += step shrink loadPercent; for a one-second fade at
			// 60 frames per second each step is about 1/60, so roughly 60 frames pass.
			fadeTime = -fadeTime;
		}
		
		if(fadingOut) {
			// No clamp is applied, so the final value can land slightly past 1 (or below 0) on the
			// last frame.
			while(loadPercent < destAlpha) {
				loadPercent += Time.deltaTime / fadeTime;
				yield return null;
			}
		} else {
			while(loadPercent > destAlpha) {
				loadPercent += Time.deltaTime / fadeTime;
				yield return null;
			}
		}
		
		if(onFadeFinish != null) { onFadeFinish(fadingOut); }
		
		if(fadeOppositeOnLevelLoad) {
			if(levelToGoTo != string.Empty) {
				// Non-cumulative achievements are cleared before every scene load made here.
				AchievementsManager.instance.ResetNonCumulativeAchievements();
				Application.LoadLevel(levelToGoTo);
				if(fadingOut) {
					// The chained fade passes false for the chain flag, so it does not load the
					// level a second time.
					FadeIn(fadeTime, false, levelToGoTo, destroyOnFinish);
				} else {
					FadeOut(fadeTime, false, levelToGoTo, destroyOnFinish);
				}
			}
		} else {
			isOn = !destroyOnFinish;
		}
	}
}
