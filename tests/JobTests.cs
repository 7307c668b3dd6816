/*
 * Drives whole game scenes through the Run helper and checks what the HUD, saved preferences and
 * live objects show afterwards. Every test starts a scene with Run.Start, either directly or
 * through TakePickup. Some pass a lambda that sets preferences, tokens, money, the culture or the
 * random seed. Each test then moves time on with Run.Seconds, feeds keys, tilt and clicks, and
 * asserts on the result. The helpers read the player through GameManager.instance, so they are
 * only meaningful after Run.Start. The UI paths are built from the Hud, Pause, PausePanel,
 * GameOver and Opts prefixes, so they must match the object names in the loaded scenes.
 */
using System;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Token = PlayerManager.UnlockableType;

/// <summary>
/// One test per job of the program: each starts the scene that play builds, plays it through input, clicks
/// and frames, and checks what the player would see or what is saved.
/// </summary>
public class JobTests
{
	/// <summary>
	/// These are object paths in the form GameObject.Find and Run.Click take. The (Clone) segments
	/// follow the name an instantiated copy gets, so renaming a panel or prefab breaks every
	/// assertion that uses these paths.
	/// </summary>
	const string Hud = "HUD/Camera/";
	const string Pause = Hud + "TopRight/Panel/PauseButton", PausePanel = Hud + "Middle/PausePanel/";
	const string GameOver = "GameOver(Clone)/Camera/Anchor/Panel/", Opts = "Options(Clone)/Camera/Anchor/Panel/";

	/// <summary>
	/// This is read through GameManager.instance on every use rather than stored, so it follows
	/// whatever player the instance holds at that moment. That matters for the tests that start a
	/// second run.
	/// </summary>
	static GyroManager Player { get { return GameManager.instance.player; } }

	/// <summary>
	/// Gives every live object of type T as a typed array. The tests use it to count riders,
	/// obstacles, hazards and pickups.
	/// </summary>
	static T[] Live<T>() where T : Component { return Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

	/// <summary>
	/// Returns only computer riders: each GyroManager whose isPlayer is false. Riders().Single()
	/// therefore asserts that exactly one is on the track.
	/// </summary>
	static GyroManager[] Riders() { return Live<GyroManager>().Where(g => !g.isPlayer).ToArray(); }

	/// <summary>
	/// Cooldowns are read through sliderValue. Boost expects 1 while locked, about 0.78 one second
	/// into a cooldown, and 0 once it is over.
	/// </summary>
	static float Slider(string path) { return GameObject.Find(path).GetComponent<UISlider>().sliderValue; }

	static string Sprite(string path) { return GameObject.Find(path).GetComponent<UISprite>().spriteName; }

	/// <summary>Keeps the rider alongside the player, side units to the player's right, for the given time.</summary>
	static void Beside(GyroManager rider, float side, float seconds) {
		// The frame count is the duration over one frame, rounded, so a duration that is a whole
		// number of frames is not cut short by float error in the division. Each frame re-pins the
		// rider before time moves on.
		for (int i = 0; i < Math.Round(seconds / Run.Frame); i++) {
			rider.transform.position = Player.transform.position + Player.transform.right * side;
			rider.transform.rotation = Player.transform.rotation;
			// Copying the velocity keeps the rider from falling behind or pulling ahead during the
			// frame that follows.
			rider.rigidbody.velocity = Player.rigidbody.velocity;
			Run.Seconds(Run.Frame);
		}
	}

	/// <summary>Runs frames until the player is dead.</summary>
	static void UntilDead() {
		// Runs at most 500 frames. A player still alive after them fails the assertion below
		// instead of hanging the test.
		for (int i = 0; i < 500 && Player.state != GyroManager.GyroState.Dead; i++) Run.Seconds(Run.Frame);
		Assert.Equal(GyroManager.GyroState.Dead, Player.state);
	}

	/// <summary>What the game printed (pages it opened) while the action ran.</summary>
	static string Printed(Action action) {
		// The original writer is put back in finally, so an exception in the action does not leave
		// later output captured.
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		try { action(); } finally { Console.SetOut(console); }
		return printed.ToString();
	}

	[Fact]
	public void StartARun() {
		Run.Start("Game");
		Assert.Equal(1f, Loader.instance.loadPercent, 1); // black, fading in
		Run.Seconds(2);
		Assert.Equal(GyroManager.GyroState.Riding, Player.state);
		Assert.True(Player.movement.curSpeed > 50f);
		Assert.True(Loader.instance.loadPercent <= 0f);
		Assert.Null(GameObject.Find("Loader/Camera"));
		// This is exact equality, so any camera offset or smoothing still active two seconds in
		// fails here.
		Assert.Equal(Player.transform.Find("CameraNode").position, CameraManager.instance.transform.position);
	}

	[Fact]
	public void RideTheEndlessTrack() {
		Run.Start("Game");
		// The first piece is kept to check later that it is recycled: gone from activeChunks,
		// parked far below, and its nodes dropped from nodesInOrder.
		Transform first = (Transform)ChunkManager.instance.activeChunks[0];
		Run.Seconds(19);
		// "{0:#,###0}m" groups thousands, so a distance of 1234.5 shows as "1,235m". The pattern
		// below needs a four-digit value with a comma after 19 s.
		Assert.Equal(string.Format("{0:#,###0}m", GameManager.instance.distance), Run.Label(Hud + "TopLeft/Panel/Distance"));
		Assert.Matches(@"^\d,\d{3}m$", Run.Label(Hud + "TopLeft/Panel/Distance"));
		Transform[] pieces = ChunkManager.instance.activeChunks.Cast<Transform>().ToArray();
		// Consecutive pieces must join exactly, with the second starting at the first's end
		// connection node.
		Assert.Equal(pieces[0].GetComponent<Chunk>().endConnectionNode.position, pieces[1].position);
		Assert.DoesNotContain(first, pieces);
		Assert.True(first.position.y < -1000f); // parked
		Assert.DoesNotContain(ChunkManager.instance.nodesInOrder.Cast<Transform>(), n => n.root == first);
		// Moving 25 units to the right leaves the road, and the frames in UntilDead then end in
		// death.
		Player.transform.position += Player.transform.right * 25; // off the road
		UntilDead();
		string distance = Run.Label(Hud + "TopLeft/Panel/Distance");
		// After death the distance must stop counting, so the label a second later is unchanged.
		Run.Seconds(1);
		Assert.Equal(distance, Run.Label(Hud + "TopLeft/Panel/Distance"));
	}

	[Fact]
	public void Steer() {
		Run.Start("Game");
		Run.Seconds(1);
		Run.Press(KeyCode.LeftArrow);
		float heading = Player.transform.forward.x;
		Assert.True(heading > 0.05f); // the player faces -z, so its left is +x
		// The tilt goes through the accelerometer, and a y of 0.1 must turn the heading right
		// within 0.2 s.
		Input.acceleration = new Vector3(0, 0.1f, 0);
		Run.Seconds(0.2f);
		Assert.True(Player.transform.forward.x < heading - 0.05f); // tilted right
		Run.Click(Pause);
		Run.Click(PausePanel + "OptionsButton");
		// A frame is run after opening the options, and again after closing them, before the next
		// button is clicked.
		Run.Seconds(Run.Frame);
		// Calibration happens while the 0.1 tilt is still held, which the heading check after
		// resuming relies on.
		Run.Click(Opts + "CalibrateButton");
		Run.Click(Opts + "QuitButton");
		Run.Seconds(Run.Frame);
		Run.Click(PausePanel + "ResumeButton");
		heading = Player.transform.forward.x;
		Run.Seconds(0.5f);
		Assert.Equal(heading, Player.transform.forward.x, 3); // the held tilt is now level
		float speed = Player.movement.curSpeed;
		Input.SetKey(KeyCode.RightArrow, true); // a hard steer: round into the right wall and across to the left one
		Run.Seconds(2);
		Assert.Equal(GyroManager.GyroState.Riding, Player.state);
		Assert.Equal(100f, Player.life.health);
		Assert.True(Player.onGround && Player.transform.position.x < 15f); // held on the road by the wall
		Assert.True(Player.effects.leftSpark.isPlaying && !Player.effects.rightSpark.isPlaying); // scraping it
		// Scraping the wall costs speed, while the health check above shows it costs no health.
		Assert.True(Player.movement.curSpeed < speed);
	}

	[Fact]
	public void Boost() {
		Run.Start("Game", () => {
			// The culture is set inside the set-up lambda, so the boost timings below are checked
			// under a decimal comma.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a decimal comma
			PlayerPrefs.SetInt("Boost_Power", 2);
		});
		Camera view = CameraManager.instance.camera;
		Run.Seconds(1);
		Run.Press(KeyCode.Space); // locked while the head start is offered
		Assert.Equal(1f, Slider(Hud + "BottomRight/Panel/BoostButton/Cooldown"));
		Assert.True(view.fieldOfView < 75f);
		// An opponent placed three units to the right for 0.1 s brings up the bomb icon. It is
		// destroyed before the boost itself is checked.
		Object near = Object.Instantiate(Resources.Load("Riders/Opponent"), Player.transform.position + Player.transform.right * 3, Player.transform.rotation);
		Run.Seconds(0.1f);
		Assert.Equal("button_bomb", Sprite(Hud + "BottomLeft2/Panel/PowerupButton/Background")); // in the offer's place
		Object.Destroy(near);
		Run.Seconds(4.4f);
		// The click comes about 5.5 s into the run (1 + 0.1 + 4.4). One second later the slider is
		// 1 - 1/4.5 ≈ 0.78, and after 1 + 3.5 = 4.5 s it must be 0.
		Run.Click(Hud + "BottomRight/Panel/BoostButton");
		Run.Seconds(1);
		Assert.Equal(0.78f, Slider(Hud + "BottomRight/Panel/BoostButton/Cooldown"), 2); // 1 s of level 2's "4.5" s
		Assert.True(view.fieldOfView > 100f);
		Assert.True(Player.effects.leftLight.enabled);
		// The blur plane's tint alpha is 0.25 while boosting and back at 0 once the cooldown ends.
		Assert.Equal(0.25f, CameraBlur.Instance.blurPlaneMaterial.GetColor("_TintColor").a, 2);
		Run.Press(KeyCode.Space); // refused during the cooldown
		Assert.True(Slider(Hud + "BottomRight/Panel/BoostButton/Cooldown") < 0.78f);
		Run.Seconds(3.5f);
		Assert.Equal(0f, Slider(Hud + "BottomRight/Panel/BoostButton/Cooldown"));
		Assert.Equal(0f, CameraBlur.Instance.blurPlaneMaterial.GetColor("_TintColor").a);
	}

	[Fact]
	public void AttackAndSwap() {
		// Power level 1 unlocks the shrink ray, which the S press below swaps to.
		Run.Start("Game", () => PlayerPrefs.SetInt("Shrink Ray Gun_Power", 1));
		Run.Seconds(6.5f);
		GyroManager rider = Riders().Single();
		Beside(rider, 3, 0.1f);
		// D swings at the right side, where the rider is held three units away; the RightAttack
		// cooldown is then checked.
		Run.Press(KeyCode.D);
		Beside(rider, 3, 0.4f);
		Assert.Equal(60f, rider.life.health, 0); // the level 1 bat's 40
		Assert.True(Slider(Hud + "Right/Panel/RightAttack/Cooldown") > 0.5f);
		Beside(rider, 3, 0.3f);
		Run.Press(KeyCode.S); // the locked flail is skipped
		Assert.Equal("button_switchweapon_shrinkray", Sprite(Hud + "BottomLeft/Panel/WeaponButton/Icon"));
		rider.transform.localScale = Vector3.one * 0.355f; // as after many rays
		Input.SetKey(KeyCode.A, true); // the ray is held, then released
		// A side of -3 holds the rider on the player's left while A is held and after it is
		// released.
		Beside(rider, -3, 0.5f);
		Input.SetKey(KeyCode.A, false);
		Beside(rider, -3, 0.5f);
		Assert.Equal(1, GameManager.instance.enemiesKilled); // shrunk below 0.35: a kill
		Run.Click(Hud + "BottomLeft/Panel/WeaponButton");
		Assert.Equal("button_switchweapon_bat", Sprite(Hud + "BottomLeft/Panel/WeaponButton/Icon"));
	}

	[Fact]
	public void ComputerRiders() {
		Run.Start("Game", () => {
			UnityEngine.Random.seed = 4; // the first rider swings a bat
			PlayerPrefs.SetInt("Baseball Bat_Power", 6);
			PlayerPrefs.SetInt("Baseball Bat_Rate", 6);
		});
		// There is no rider at 5.9 s and one by 6.1 s, which pins the first spawn to that window
		// for seed 4.
		Run.Seconds(5.9f);
		Assert.Empty(Riders());
		Run.Seconds(0.2f);
		GyroManager rider = Riders().Single();
		// The rider is spawned more than 250 units from the camera and steers for one of the
		// track's nodes.
		Assert.True(Vector3.Distance(rider.transform.position, CameraManager.instance.transform.position) > 250f);
		Assert.Contains(rider.ai.target, ChunkManager.instance.nodesInOrder.Cast<Transform>());
		rider.transform.position = Player.transform.position - Player.transform.right * 10; // near the left wall
		// A single frame must be enough for the AI to choose LeftWall as its priority.
		Run.Seconds(Run.Frame);
		Assert.Equal(AI.TurnPriority.LeftWall, rider.ai.priorityAction);
		Beside(rider, 3, 1);
		Assert.True(rider.effects.leftLight.enabled); // drafting the player
		Assert.True(Player.life.health < 100f);
		AnimationState wheel = rider.GetComponentInChildren<Animation>()["wheel_turn"];
		float turned = wheel.time;
		Run.Seconds(Run.Frame);
		Assert.NotEqual(turned, wheel.time); // its wheel spins on
		Run.Press(KeyCode.D); // a hit of 100 at full health kills
		Beside(rider, 3, 0.3f);
		Assert.Equal(GyroManager.GyroState.Dead, rider.state);
		Assert.Equal(1, GameManager.instance.enemiesKilled);
		Run.Seconds(0.1f);
		// The coin label shows goonType * 2, so a rider of type 3 would leave "6".
		Assert.Equal((rider.goonType * 2).ToString(), Run.Label(Hud + "TopLeft/Panel/Coins")); // its dropped coins
		Run.Seconds(3);
		// This is compared with == rather than Assert.Null, so the check goes through Object's
		// equality, under which the destroyed rider reads as null.
		Assert.True(rider == null);
		Run.Start("Game", () => UnityEngine.Random.seed = 5); // the first rider carries a flamethrower
		Run.Seconds(6.1f);
		rider = Riders().Single();
		Beside(rider, 3, 1.6f);
		// Health goes 100 → 60 → 20, so each flame hit takes 40.
		Assert.Equal(60f, Player.life.health); // the flame lands as its held clip ends
		Beside(rider, 3, 3);
		Assert.Equal(20f, Player.life.health); // and again once its cooldown is over
	}

	[Fact]
	public void ObstaclesAndHazards() {
		Run.Start("Game", () => UnityEngine.Random.seed = 101); // a barrier arm comes after waypoint 2
		OpponentManager.instance.enabled = false; // no riders to fight on the way
		Run.Seconds(1);
		Assert.NotEmpty(Live<Obstacle>());
		// Every obstacle found must hang under a node whose name starts with NODE_OBSTACLE.
		Assert.All(Live<Obstacle>(), o => Assert.StartsWith("NODE_OBSTACLE", o.transform.parent.name));
		Assert.Empty(Live<Hazard>());
		Run.Seconds(50);
		Hazard arm = Live<Hazard>().Single();
		Assert.Equal(Hazard.HazardType.BarrierArm, arm.type);
		Collider passive = arm.transform.Find("COLLISION_PASSIVE").collider;
		bool wasOn = false, wasOff = false;
		// Sampling 100 frames must see the passive collider both on and off, so the arm cycles
		// within that span.
		for (int i = 0; i < 100; i++) { Run.Seconds(Run.Frame); wasOn |= passive.enabled; wasOff |= !passive.enabled; }
		Assert.True(wasOn && wasOff);
		while (!passive.enabled) Run.Seconds(Run.Frame); // the arm hurts in its active phase
		float health = Player.life.health;
		// The player is teleported onto the arm during its active phase, and 0.1 s later at least
		// 34 health must be gone.
		Player.transform.position = arm.transform.position;
		Run.Seconds(0.1f);
		Assert.True(Player.life.health <= health - 34f);
		Assert.NotEqual(Player.transform.Find("CameraNode").position, CameraManager.instance.transform.position); // shake
		Run.Seconds(3.5f); // the coins over the arm were taken
		Assert.Equal(1, AchievementsManager.instance.FindAchievement(AchievementsManager.AchievementType.Trap).currentValue);
	}

	[Fact]
	public void Coins() {
		// Seed 5 fixes the layout: 3 coins by 9 s and 8 by 17 s. The coins are added to the 100
		// already saved, giving 108.
		Run.Start("Game", () => { UnityEngine.Random.seed = 5; PlayerManager.PlayerMoney = 100; });
		Run.Seconds(9);
		Assert.Equal("3", Run.Label(Hud + "TopLeft/Panel/Coins")); // the column over a ramp
		Run.Seconds(8);
		Assert.Equal("8", Run.Label(Hud + "TopLeft/Panel/Coins")); // and a coin set
		Assert.Equal(108, PlayerManager.PlayerMoney);
	}

	/// <summary>Starts a run with Shield and Magnet unlocked and moves the player onto the pickup on the second piece.</summary>
	static void TakePickup(int seed) {
		Run.Start("Game", () => { UnityEngine.Random.seed = seed; PlayerPrefs.SetInt("Shield_Power", 1); PlayerPrefs.SetInt("Magnet_Power", 1); });
		Run.Seconds(0.1f);
		Transform pickup = Live<PowerupPickup>().Single().transform;
		// The pickup sits two levels under an object whose name starts with COINSET.
		Assert.StartsWith("COINSET", pickup.parent.parent.name);
		// A y of 0.05 places the player just above the pickup's x and z, and one frame passes
		// before the caller checks the result.
		Player.transform.position = new Vector3(pickup.position.x, 0.05f, pickup.position.z);
		Run.Seconds(Run.Frame);
	}

	[Fact]
	public void Powerups() {
		// Seed 174 makes the pickup a shield, and seed 35 below makes it a magnet.
		TakePickup(174);
		Assert.True(Player.pm.hasShield());
		Assert.NotNull(Player.transform.Find("model/bike/powerup_shield(Clone)"));
		Run.Seconds(6.2f);
		Beside(Riders().Single(), 3, 1);
		// The value is read by reflection from PowerupManager's non-public static Shield field.
		// Together with full health, it shows that the hit went to the shield.
		Assert.Equal(60f, ((BasePowerup)typeof(PowerupManager).GetField("Shield", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).stat1); // the rider's bat hit the shield
		Assert.Equal(100f, Player.life.health);
		Run.Seconds(2.5f);
		// About 9.7 s after the pickup (6.2 + 1 + 2.5) the shield is still shown, and half a
		// second later it is gone.
		Assert.NotNull(Player.transform.Find("model/bike/powerup_shield(Clone)"));
		Run.Seconds(0.5f);
		Assert.Null(Player.transform.Find("model/bike/powerup_shield(Clone)")); // 10 s at level 1
		TakePickup(35);
		Assert.True(Player.pm.hasMagnet());
		Player.transform.position += Player.transform.right * 9; // out of reach of the set's other coins
		Run.Seconds(0.5f);
		// All five coins must arrive within half a second of moving away from them.
		Assert.Equal("5", Run.Label(Hud + "TopLeft/Panel/Coins"));
	}

	[Fact]
	public void TokenPowerups() {
		Run.Start("Game", () => {
			PlayerManager.SetTokenAmount(Token.HeadStart, 1);
			PlayerManager.SetTokenAmount(Token.Bomb, 1);
			PlayerManager.SetTokenAmount(Token.Revive, 2);
		});
		Run.Seconds(1);
		Run.Press(KeyCode.R); // a revive while alive does nothing
		Assert.Equal(3.5f, Player.transform.position.x, 1);
		Assert.NotEmpty(Live<Obstacle>());
		// Clicking the powerup button uses the head-start token, which doubles timeScale and
		// clears every obstacle.
		Run.Click(Hud + "BottomLeft2/Panel/PowerupButton");
		Assert.Equal(2f, Time.timeScale);
		Run.Click(Pause);
		Run.Click(PausePanel + "ResumeButton");
		Assert.Equal(2f, Time.timeScale); // a pause keeps the head start's speed
		Assert.Empty(Live<Obstacle>());
		Assert.Equal(0, PlayerManager.GetTokenAmount(Token.HeadStart));
		Run.Seconds(4); // the head start's 1000 m
		Assert.True(GameManager.instance.distance >= 1000f);
		Assert.Equal(1f, Time.timeScale);
		Run.Seconds(6);
		GyroManager rider = Riders().Single();
		Beside(rider, 3, 0.1f);
		Assert.Equal("button_bomb", Sprite(Hud + "BottomLeft2/Panel/PowerupButton/Background"));
		// F fires the bomb token at the rider held beside the player. The second F finds no token
		// and leaves the count at 0.
		Run.Press(KeyCode.F);
		Assert.Equal(GyroManager.GyroState.Dead, rider.state);
		Run.Press(KeyCode.F); // none left
		Assert.Equal(0, PlayerManager.GetTokenAmount(Token.Bomb));
		Player.transform.position += Player.transform.right * 25;
		UntilDead();
		// Revives are counted before the press, so the assertion checks that exactly one token is
		// spent.
		int revives = PlayerManager.GetTokenAmount(Token.Revive);
		Run.Press(KeyCode.R);
		Run.Seconds(0.5f);
		Assert.Equal(GyroManager.GyroState.Riding, Player.state);
		Assert.Equal(0f, Player.transform.position.x, 0); // back on the piece's path
		Assert.Equal(revives - 1, PlayerManager.GetTokenAmount(Token.Revive));
	}

	[Fact]
	public void Waypoints() {
		Run.Start("Game");
		// At 19.5 s the popup is still transparent. By 20.5 s the first waypoint has shown and the
		// maximum speed has risen.
		Run.Seconds(19.5f);
		UISprite popup = GameObject.Find(Hud + "Top/Panel/WaypointPopup").GetComponent<UISprite>();
		Assert.Equal(0f, popup.color.a);
		float speed = Player.movement.MaxSpeed();
		Run.Seconds(1);
		Assert.Equal("icon_waypoint1", popup.spriteName);
		Assert.Equal(1f, popup.color.a);
		Assert.True(Player.movement.MaxSpeed() > speed);
		Run.Seconds(2);
		Assert.Equal(0f, popup.color.a); // faded out again
	}

	[Fact]
	public void PauseMenu() {
		Run.Start("Game");
		Run.Seconds(1);
		Engine.ApplicationPause(true); // under 50 m the game goes on
		Assert.Null(GameObject.Find(Hud + "Middle/PausePanel"));
		Run.Seconds(1);
		// The same pause event, after 2 s, now opens the panel.
		Engine.ApplicationPause(true);
		Assert.NotNull(GameObject.Find(Hud + "Middle/PausePanel"));
		string distance = Run.Label(Hud + "TopLeft/Panel/Distance");
		Run.Seconds(1);
		// The distance is frozen while paused.
		Assert.Equal(distance, Run.Label(Hud + "TopLeft/Panel/Distance"));
		Run.Click(PausePanel + "ResumeButton");
		Run.Seconds(1);
		Assert.Null(GameObject.Find(Hud + "Middle/PausePanel"));
		Assert.NotEqual(distance, Run.Label(Hud + "TopLeft/Panel/Distance"));
		Run.Click(Pause);
		Run.Click(PausePanel + "ReplayButton");
		Run.Seconds(1.5f);
		Assert.Equal("Game", Application.loadedLevelName);
		// A distance under 100 m, 1.5 s after the replay, shows that it was reset.
		Assert.True(GameManager.instance.distance < 100f);
		Assert.Equal(2, PlayerPrefs.GetInt("RunAttempts", 0)); // a new run
	}

	[Fact]
	public void Death() {
		Run.Start("Game", () => {
			PlayerManager.SetTokenAmount(Token.Revive, 1);
			PlayerPrefs.SetInt("RunAttempts", 3); // this is the fourth
			PlayerPrefs.SetFloat("TOP0", 90000);
			PlayerManager.PlayerMoney = 450;
		});
		Run.Seconds(3);
		Player.transform.position += Player.transform.right * 25;
		UntilDead();
		// The revive screen must appear between 2.9 and 3.1 s after death.
		Run.Seconds(2.9f);
		Assert.Null(Object.FindObjectOfType<ReviveUIManager>());
		Run.Seconds(0.2f);
		Assert.Equal("1", Run.Label("ReviveScreen(Clone)/Camera/Anchor/Panel/ReviveTokens"));
		Run.Click("ReviveScreen(Clone)/Camera/Anchor/Panel/ReviveNoButton");
		Run.Seconds(Run.Frame);
		string distance = string.Format("{0:#,###0} m", GameManager.instance.distance);
		Assert.Equal(distance, Run.Label(GameOver + "Distance"));
		Assert.Equal("0", Run.Label(GameOver + "MostKills"));
		// TOP0's 90000 is shown as the first record, "90,000 m", and this run is saved as TOP1.
		Assert.Equal("90,000 m", Run.Label(GameOver + "Achievements/Record1/Label"));
		Assert.Equal(distance, Run.Label(GameOver + "Achievements/Record2/Label"));
		Assert.Equal(GameManager.instance.distance, PlayerPrefs.GetFloat("TOP1", 0));
		Assert.Equal("7", Run.Label(GameOver + "UpgradeNumber/Number")); // the 400 rates and the 250 tokens
		Assert.Equal(new Vector3(Screen.width, Screen.height, 0), GameObject.Find(GameOver + "StoreAlert").GetComponent<BoxCollider>().size); // shown over the screen
		// The two links are checked through what the clicks print, captured by Printed.
		string opened = Printed(() => { Run.Click(GameOver + "TwitterButton"); Run.Click(GameOver + "WebpageButton"); Run.Seconds(0.3f); });
		Assert.Contains("OpenURL: https://twitter.com/intent/tweet?text=", opened);
		Assert.Contains("OpenURL: http://www.redirect.example/", opened);
		Run.Click(GameOver + "StoreButton");
		Run.Seconds(1.5f);
		Assert.Equal("Store", Application.loadedLevelName);
	}

	[Fact]
	public void CoinStore() {
		Run.Start("Game", () => PlayerManager.PlayerMoney = 100);
		Player.transform.position += Player.transform.right * 25;
		UntilDead();
		Run.Seconds(3.1f);
		Run.Click(GameOver + "MoreCoinsButton");
		Run.Seconds(0.3f);
		const string store = "CoinStore(Clone)/Camera/AnchorCenter/Panel/";
		Assert.Equal("100", Run.Label(store + "CurrentMoney"));
		Run.Click(store + "Coin1Button"); // billing answers unpaid
		Assert.Equal(100, PlayerManager.PlayerMoney);
		Run.Click(store + "LikeFBButton");
		// The like gives 250 coins (100 → 350) and removes its button.
		Assert.Equal("350", Run.Label(store + "CurrentMoney"));
		Assert.Null(GameObject.Find(store + "LikeFBButton"));
		Run.Click(store + "ExitButton");
		Run.Seconds(Run.Frame);
		Assert.Null(Object.FindObjectOfType<CoinStoreUIManager>());
		Assert.NotNull(GameObject.Find(GameOver + "MoreCoinsButton"));
		Run.Click(GameOver + "MoreCoinsButton");
		Run.Seconds(0.3f);
		Assert.Null(GameObject.Find(store + "LikeFBButton")); // already liked
		Assert.Equal(350, PlayerManager.PlayerMoney);
	}

	[Fact]
	public void Options() {
		Run.Start("Game");
		Run.Seconds(1);
		Run.Click(Pause);
		Run.Click(PausePanel + "OptionsButton");
		Run.Seconds(Run.Frame);
		Run.Click(Opts + "SoundButton");
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal(0, PlayerPrefs.GetInt("Sound", 1));
		Assert.Equal("button_inactive_off", Sprite(Opts + "SoundButton/Background"));
		// Dragging -0.6 along x takes the music from 1 to 0.4, which is saved as Music once the
		// options close.
		GameObject.Find(Opts + "VolumeControl").SendMessage("OnDrag", new Vector2(-0.6f, 0));
		Assert.Equal(0.4f, GlobalObject.instance.audio.volume, 3);
		Assert.Contains("OpenURL: http://www.support.example/", Printed(() => Run.Click(Opts + "SupportButton")));
		Run.Click(Opts + "QuitButton");
		Run.Seconds(Run.Frame);
		Assert.Null(Object.FindObjectOfType<OptionsUIManager>());
		Assert.Equal(0.4f, PlayerPrefs.GetFloat("Music", 1), 3);
		Run.Click(PausePanel + "ResumeButton");
		Assert.Equal(0f, AudioListener.volume); // still off
	}

	[Fact]
	public void SceneTransfer() {
		Run.Start("Game");
		Run.Seconds(2);
		AchievementsManager.instance.FindAchievement(AchievementsManager.AchievementType.Goons).currentValue = 3; // this run's kills
		AchievementsManager.instance.FindAchievement(AchievementsManager.AchievementType.Jump).currentValue = 3; // kept across runs
		Run.Click(Pause);
		Run.Click(PausePanel + "QuitButton");
		Run.Seconds(0.5f);
		// Half a second after quitting, the fade is between 0.3 and 0.7 and Game is still loaded.
		// The level has changed by 1.1 s.
		Assert.InRange(Loader.instance.loadPercent, 0.3f, 0.7f); // half faded out
		Assert.Equal("Game", Application.loadedLevelName);
		Run.Seconds(0.6f);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.NotNull(Object.FindObjectOfType<MainMenuChromMover>());
		// Goons starts again at 0 in the new scene, while Jump keeps its 3.
		Assert.Equal(0, AchievementsManager.instance.FindAchievement(AchievementsManager.AchievementType.Goons).currentValue);
		Assert.Equal(3, AchievementsManager.instance.FindAchievement(AchievementsManager.AchievementType.Jump).currentValue);
		Run.Seconds(1.1f);
		Assert.True(Loader.instance.loadPercent <= 0f);
		Assert.Null(GameObject.Find("Loader/Camera"));
	}

	[Fact]
	public void Achievements() {
		Run.Start("Game", () => UnityEngine.Random.seed = 21); // a hoop and a ramp on the first piece
		Achievement jump = AchievementsManager.instance.FindAchievement(AchievementsManager.AchievementType.Jump);
		Achievement tunnel = AchievementsManager.instance.FindAchievement(AchievementsManager.AchievementType.Tunnel);
		// 6/7 of 100 is about 85.7. One more jump completes level 1's seven, so currentLevel
		// becomes 1 and currentValue 7.
		jump.SetPreviousPlaythroughValues(0, 6 / 7f * 100); // 6 of the 7 jumps of level 1, as restored
		Run.Seconds(0.1f);
		Player.transform.position = Live<Obstacle>().First(o => o.obstacleType == Obstacle.ObstacleType.Tunnel).transform.position;
		Run.Seconds(0.1f);
		Assert.Equal(1, tunnel.currentValue);
		Player.transform.position = Live<Obstacle>().First(o => o.obstacleType == Obstacle.ObstacleType.Jump).transform.position;
		Run.Seconds(0.1f);
		Assert.Equal(1, jump.currentLevel);
		Assert.Equal(7, jump.currentValue);
	}

	[Fact]
	public void StoreScreen() {
		// The money goes 800 → 300 for the flail's power and 300 → 50 for the bomb token. That
		// leaves too little for the 400 rate, so Flail_Rate stays 0. The like then brings 250
		// back, giving 300.
		Run.Start("Store", () => { PlayerManager.PlayerMoney = 800; PlayerManager.SetTokenAmount(Token.Bomb, 2); });
		const string store = "Store/Camera/Anchor/Panel/";
		Assert.NotNull(GameObject.Find("BaseBallBat/ItemPower")); // unlocked from the start
		Assert.NotNull(GameObject.Find("Flail/AddImage"));
		Assert.Null(GameObject.Find("Flail/UpgradeRateButton"));
		Assert.NotNull(GameObject.Find("Boost/AddImage"));
		Assert.Equal("2", Run.Label("Bomb/TokenAmount"));
		Run.Click("Flail/UpgradePowerButton");
		Assert.Equal("300", Run.Label(store + "CurrentMoney"));
		Assert.Null(GameObject.Find("Flail/AddImage"));
		Assert.Equal("400", Run.Label("Flail/UpgradeRateButton/RatePrice"));
		Run.Click("Bomb/UpgradePowerButton");
		Assert.Equal(3, PlayerManager.GetTokenAmount(Token.Bomb));
		Run.Click("Flail/UpgradeRateButton"); // 400 with 50 left
		Assert.Equal(50, PlayerManager.PlayerMoney);
		Assert.Equal(0, PlayerPrefs.GetInt("Flail_Rate", 0));
		Run.Click(store + "MoreCoinsButton");
		Run.Seconds(Run.Frame);
		Run.Click("CoinStore(Clone)/Camera/AnchorCenter/Panel/LikeFBButton");
		Run.Click("CoinStore(Clone)/Camera/AnchorCenter/Panel/ExitButton");
		Run.Seconds(Run.Frame);
		Assert.Equal("300", Run.Label(store + "CurrentMoney"));
		Run.Seconds(1);
		Run.Click(store + "ExitButton");
		Run.Seconds(1.1f);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		// The next run is loaded directly, so the S press should reach the newly unlocked flail.
		Application.LoadLevel("Game"); // the next run
		Run.Seconds(1);
		Run.Press(KeyCode.S);
		Assert.Equal("button_switchweapon_flail", Sprite(Hud + "BottomLeft/Panel/WeaponButton/Icon"));
	}

	[Fact]
	public void LookAndFeel() {
		Run.Start("Game");
		Color fog = RenderSettings.fogColor;
		// By 17 s one flame hit has taken health to 60, the chrome texture is gyro_med, and the
		// fog colour has changed.
		Run.Seconds(17);
		Assert.Equal(60f, Player.life.health, 0); // a rider's flame hit
		Assert.Equal("gyro_med", Player.modelManager.chrome.mainTexture.name);
		Assert.NotEqual(fog, RenderSettings.fogColor);
		OpponentManager.instance.ClearAllOpponents(); // and no more riders
		OpponentManager.instance.enabled = false;
		Run.Seconds(9);
		Assert.Equal(60f, Player.life.health, 0); // no regeneration for ten seconds
		Run.Seconds(2);
		// By 28 s the chrome texture has moved up to gyro_hi.
		Assert.Equal("gyro_hi", Player.modelManager.chrome.mainTexture.name);
		Input.acceleration = new Vector3(0, 0.5f, 0); // a hard turn and back
		// The trail shows after a swing from +0.5 to -0.5 tilt and must be gone two frames after
		// the tilt is level.
		Run.Seconds(Run.Frame);
		Input.acceleration = new Vector3(0, -0.5f, 0);
		Run.Seconds(Run.Frame);
		Assert.True(Player.effects.gyroTrail.enabled);
		Input.acceleration = Vector3.zero;
		Run.Seconds(Run.Frame * 2);
		Assert.False(Player.effects.gyroTrail.enabled);
		Player.transform.position = new Vector3(14, Player.transform.position.y, Player.transform.position.z); // against the wall
		Run.Seconds(Run.Frame * 2);
		Assert.True(Player.effects.leftSpark.isPlaying);
	}
}
