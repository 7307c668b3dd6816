/*
 * Registers a builder for each of the three scene names. Each builder first makes the objects that
 * every scene holds, then instantiates prefabs from Resources and sets the fields their scripts
 * read. Spawn renames each instance, so it can be looked up by its plain name.
 */
using UnityEngine;

/// <summary>
/// The engine's part of loading a scene: builds the objects of each scene as the scene files would hold them,
/// with their Inspector references set, and registers the builders under the scene names.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// The first piece is the starting chunk, and each piece is spawned under its own name as a
	/// child of the ChunkManager.
	/// </summary>
	public static readonly string[] trackPieces = { "road_straight_01", "road_straight_02", "road_straight_ramp", "road_straight_nowalls_left" };

	public static void Register() {
		Engine.RegisterScene("Game", BuildGame);
		Engine.RegisterScene("MainMenu", BuildMainMenu);
		Engine.RegisterScene("Store", BuildStore);
	}

	static GameObject Spawn(string path, string name) {
		// Renaming drops the "(Clone)" suffix that Instantiate adds, so lookups by name and
		// GameObject.Find paths match.
		GameObject go = (GameObject)Object.Instantiate(Resources.Load(path));
		go.name = name;
		return go;
	}

	/// <summary>
	/// The objects every scene holds and the first one keeps; a later scene's copies destroy themselves.
	/// </summary>
	static void BuildKept() {
		Spawn("UI/Loader", "Loader");
		// The AudioSource must be on the same object, because GlobalObject's Awake sets the volume
		// of its audio component.
		new GameObject("GlobalObject", typeof(GlobalObject), typeof(AudioSource), typeof(StatManager), typeof(AchievementsManager));
	}

	static void BuildGame() {
		BuildKept();
		new GameObject("GameManager", typeof(GameManager));

		AssetManager assets = new GameObject("AssetManager").AddComponent<AssetManager>();
		// These 1×1 placeholder textures fill the three health band slots, named after the bands.
		assets.gyroHi = new Texture2D(1, 1) { name = "gyro_hi" };
		assets.gyroMed = new Texture2D(1, 1) { name = "gyro_med" };
		assets.gyroLow = new Texture2D(1, 1) { name = "gyro_low" };

		GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(CameraManager));
		new GameObject("CoinCollection").transform.parent = cam.transform;

		GameObject blur = new GameObject("BlurPlane", typeof(MeshRenderer), typeof(CameraBlur));
		blur.tag = "BlurController";
		CameraBlur cameraBlur = blur.GetComponent<CameraBlur>();
		cameraBlur.planeTrans = blur.transform;
		cameraBlur.blurPlaneMaterial = (Material)Resources.Load("Materials/blur");

		new GameObject("Skybox", typeof(SkyboxController));

		ChunkManager chunks = new GameObject("ChunkManager").AddComponent<ChunkManager>();
		chunks.startChunk = trackPieces[0];
		// Every track piece is spawned once, as a child of the ChunkManager.
		foreach (string piece in trackPieces) Spawn("Track/" + piece, piece).transform.parent = chunks.transform;

		new GameObject("ObstacleManager", typeof(ObstacleManager));
		new GameObject("CoinManager").AddComponent<CoinManager>().coinPrefab = (GameObject)Resources.Load("Objects/Coin");
		new GameObject("OpponentManager").AddComponent<OpponentManager>().opponentPrefab = (GameObject)Resources.Load("Riders/Opponent");

		GameObject player = Spawn("Riders/Player", "Player");
		// The player starts just above the road, turned 180 degrees about the vertical axis.
		player.transform.position = new Vector3(3.5f, 0.05f, -20);
		player.transform.eulerAngles = new Vector3(0, 180, 0);

		Spawn("UI/HUD", "HUD");
	}

	static void BuildMainMenu() {
		BuildKept();
		Spawn("MainMenu/Chrome", "Chrome");
	}

	static void BuildStore() {
		BuildKept();
		Spawn("Menus/Store", "Store");
		PlayerManager.UnlockableType[] weapons = { PlayerManager.UnlockableType.BaseBallBat, PlayerManager.UnlockableType.Flail, PlayerManager.UnlockableType.ShrinkRay, PlayerManager.UnlockableType.Flamethrower };
		PlayerManager.UnlockableType[] powerups = { PlayerManager.UnlockableType.Magnet, PlayerManager.UnlockableType.Shield, PlayerManager.UnlockableType.Boost };
		PlayerManager.UnlockableType[] tokens = { PlayerManager.UnlockableType.Bomb, PlayerManager.UnlockableType.HeadStart, PlayerManager.UnlockableType.Revive };
		// One store item is made per type, named after it. StoreUIManager links each item to a
		// button element by the type's offset from BaseBallBat.
		foreach (PlayerManager.UnlockableType t in weapons) Spawn("Store/WeaponItem", t.ToString()).GetComponent<StoreItem>().item = t;
		foreach (PlayerManager.UnlockableType t in powerups) Spawn("Store/PowerupItem", t.ToString()).GetComponent<StoreItem>().item = t;
		foreach (PlayerManager.UnlockableType t in tokens) Spawn("Store/TokenItem", t.ToString()).GetComponent<StoreItem>().item = t;
	}
}
