using UnityEngine;
using System.Collections;

/// <summary>
/// The run: the player, the distance ridden, kills, pausing and the way to game over.
/// </summary>
public class GameManager : MonoBehaviour {
	public enum PauseState { None, Full }
	
	public static GameManager instance;
	
	public GyroManager player;
	/// <summary>
	/// Units the player has travelled while riding.
	/// </summary>
	public float distance;
	public int enemiesKilled;
	public bool paused;
	public bool cinematic;
	float timeScaleBeforePause = 1f;
	
	private Vector3 lastPlayerPosition;
	private bool runStarted;
	
	void Awake() {
		instance = this;
		player = GameObject.FindGameObjectWithTag("Player").GetComponent<GyroManager>();
	}
	
	void Start() {
		lastPlayerPosition = player.transform.position;
		
		// Counts every run; the game over screen reads this for its store alert.
		PlayerPrefs.SetInt("RunAttempts", PlayerPrefs.GetInt("RunAttempts", 0) + 1);
		PlayerPrefs.Save();
	}
	
	void Update() {
		Vector3 playerPosition = player.transform.position;
		
		if (player.state == GyroManager.GyroState.Riding) {
			// The run starts the first time the engine is on.
			if (!runStarted) {
				runStarted = true;
				Singleton<WaypointManager>.Instance.StartTimer();
			}
			distance += Vector3.Distance(playerPosition, lastPlayerPosition);
		}
		
		// Kept every frame, so moves made while not riding (a revive) are never counted.
		lastPlayerPosition = playerPosition;
	}
	
	/// <summary>
	/// The frame's game time; 0 while paused.
	/// </summary>
	public static float GetDelta() {
		return Time.deltaTime;
	}
	
	/// <summary>
	/// Toggles the paused flag and stops game time, or restarts it at the scale it had before the
	/// pause.
	/// </summary>
	public static void Pause(PauseState state) {
		instance.paused = !instance.paused;
		if (instance.paused) {
			instance.timeScaleBeforePause = Time.timeScale;
			Time.timeScale = 0f;
		} else {
			Time.timeScale = instance.timeScaleBeforePause;
		}
	}
	
	/// <summary>
	/// Removes the game over and revive screens, if up, and resumes a paused game.
	/// </summary>
	public static void RemoveGameOverAndUnpause() {
		GameOverUIManager gameOver = FindObjectOfType<GameOverUIManager>();
		if (gameOver) {
			Destroy(gameOver.gameObject);
		}
		
		ReviveUIManager revive = FindObjectOfType<ReviveUIManager>();
		if (revive) {
			Destroy(revive.gameObject);
		}
		
		if (instance.paused) {
			Pause(PauseState.None);
		}
	}
	
	/// <summary>
	/// Starts a new run by loading the game scene again.
	/// </summary>
	public static void Reset() {
		Time.timeScale = 1f;
		Loader.instance.TransferToScene("Game");
	}
	
	/// <summary>
	/// After the delay, offers a revive when the player holds revive tokens, otherwise shows game
	/// over. Nothing is shown when the player was revived in the meantime.
	/// </summary>
	public static IEnumerator TimedGameOver(float seconds) {
		yield return new WaitForSeconds(seconds);
		
		if (instance.player.state != GyroManager.GyroState.Dead) {
			yield break;
		}
		
		if (instance.player.pm.hasReviveTokens()) {
			GameUIManager.instance.BringUpReviveScreen();
		} else {
			GameUIManager.instance.BringUpGameOver();
		}
	}
	
	/// <summary>
	/// Called for each new piece the player reaches. There is no death wall to move, so it only
	/// waits a frame.
	/// </summary>
	public IEnumerator WaitMoveDeathWall(Transform chunk) {
		yield return null;
	}
}
