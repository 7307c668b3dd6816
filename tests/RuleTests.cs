/*
 * Game rules are tested by starting the Game scene with Run.Start, sometimes after a setup step,
 * then calling managers and components directly and asserting what they report. RuleHelp is shared
 * by the test classes: it parses XML fixtures, finds the player, spawns a running opponent and
 * makes bare tagged colliders. Each test class covers one area: stat loading, achievements, the
 * game-over upgrade count, chunk nodes, obstacle placement, health, hazards, saved options, attack
 * cooldown and AI turn priority. Where components must run their frame callbacks first, tests
 * advance time with Run.Seconds, often by a single Run.Frame.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace RuleTests;

/// <summary>
/// Rules the jobs rest on, one class a part, each through the Game scene that play builds.
/// </summary>
static class RuleHelp
{
	/// <summary>
	/// LoadXml throws on malformed text, so a broken fixture fails the test during setup rather
	/// than inside the code under test.
	/// </summary>
	public static XmlDocument Xml(string text) {
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(text);
		return doc;
	}

	/// <summary>
	/// This is read from GameManager.instance on every access, so it always gives the player of the
	/// scene most recently started.
	/// </summary>
	public static GyroManager Player { get { return GameManager.instance.player; } }

	/// <summary>A computer rider on the road some way ahead of the player, started.</summary>
	public static GyroManager Opponent(float ahead) {
		// The rider is placed along the player's forward axis, so a negative distance puts it
		// behind the player, as NonWeaponKill does with -30.
		Transform p = Player.transform;
		GameObject o = (GameObject)Object.Instantiate(Resources.Load("Riders/Opponent"), p.position + p.forward * ahead, p.rotation);
		// One frame passes so the new rider's Start callbacks run before the caller reads its ai
		// or life.
		Run.Seconds(Run.Frame);
		return o.GetComponent<GyroManager>();
	}

	/// <summary>
	/// TurnPriorityRules tells walls from obstacles only by a collider's name and tag, so this
	/// object carries nothing else.
	/// </summary>
	public static Collider Thing(string name, string tag) {
		GameObject go = new GameObject(name, typeof(BoxCollider));
		go.tag = tag;
		go.transform.position = new Vector3(90000, 0, 0);
		return go.GetComponent<BoxCollider>();
	}
}

public class StatManagerRules
{
	[Fact]
	public void LoadStats_IsRangedOnlyForOne_AndNoEntryWithoutTheAttribute_LevelsIndexedFromZero() {
		Run.Start("Game");
		// Weapon A has isRanged of "1", B has "true" and C has no attribute. Only "1" reads as
		// ranged, and C gets no entry at all, so the lookup throws instead of returning false.
		StatManager.LoadStats(RuleHelp.Xml("<data><weapon name='A' spriteName='a' isRanged='1'><power><level price='5'/><level price='6'/></power></weapon>"
			+ "<weapon name='B' spriteName='b' isRanged='true'/><weapon name='C' spriteName='c'/></data>"), "weapon");
		Assert.True(StatManager.GetIsRangedForWeapon("A"));
		Assert.False(StatManager.GetIsRangedForWeapon("B"));
		Assert.Throws<KeyNotFoundException>(() => StatManager.GetIsRangedForWeapon("C"));
		// Levels are indexed from zero in document order: index 0 gives price 5 and index 1 gives
		// 6. An index past the end, or a name that was never loaded, gives null rather than an
		// exception.
		Assert.Equal("5", StatManager.GetStatsForLevel("A", StatManager.Type.Power, 0)["price"]);
		Assert.Equal("6", StatManager.GetStatsForLevel("A", StatManager.Type.Power, 1)["price"]);
		Assert.Null(StatManager.GetStatsForLevel("A", StatManager.Type.Power, 2));
		Assert.Null(StatManager.GetStatsForLevel("Jetpack", StatManager.Type.Power, 0));
	}

	[Fact]
	public void SpawnRates_ComeFromTheGameElement_TrapRateCutToWhole() {
		// The setup runs before the scene starts. Under this culture, a culture-sensitive parse
		// would read "2.5" as 25, so the expected values require culture-independent parsing.
		Run.Start("Game", () => CultureInfo.CurrentCulture = new CultureInfo("de-DE")); // a decimal comma
		StatManager.LoadGameplayStats(RuleHelp.Xml("<data><game spawnEnemyRate='2.5' spawnJumpRate='0.5' spawnTrapRate='3.7'/></data>"));
		Assert.Equal(2.5f, StatManager.spawnEnemyRate);
		Assert.Equal(0.5f, StatManager.spawnJumpRate);
		// A rate of 3.7 is expected to become 3, so the trap rate is truncated, not rounded.
		Assert.Equal(3, StatManager.spawnTrapRate);
	}
}

public class AchievementRules
{
	static Achievement Find(AchievementsManager.AchievementType type) { return AchievementsManager.instance.FindAchievement(type); }

	[Fact]
	public void CheckAchievement_GainsOneLevelACall_AndStopsWhenAllLevelsAreComplete() {
		Run.Start("Game");
		// A value of 100 passes all three thresholds, yet one call gains only level 1. The percent
		// is then measured against the next threshold, 30: 100 / 30 * 100, about 333. Each further
		// call gains one more level until level 3 is complete, after which calls change nothing.
		Achievement jump = Find(AchievementsManager.AchievementType.Jump);	// 7, 30, 90; value kept on level-up
		jump.currentValue = 100;
		jump.CheckAchievement();
		Assert.Equal(1, jump.currentLevel);
		Assert.Equal(100, jump.currentValue);
		Assert.Equal(100f / 30f * 100f, jump.percentComplete, 3);
		jump.CheckAchievement();
		jump.CheckAchievement();
		Assert.Equal(3, jump.currentLevel);
		Assert.True(jump.allLevelsComplete);
		jump.CheckAchievement();
		Assert.Equal(3, jump.currentLevel);
	}

	[Fact]
	public void CheckAchievement_StartsTheValueAgainOnLevelUpWhereResetEachLevel() {
		Run.Start("Game");
		// A value of 12 passes the first threshold of 10. Because this achievement resets each
		// level, both the value and the percent drop to 0 instead of carrying 12 forward.
		Achievement goons = Find(AchievementsManager.AchievementType.Goons);	// 10, 15, ...; reset each level
		goons.currentValue = 12;
		goons.CheckAchievement();
		Assert.Equal(1, goons.currentLevel);
		Assert.Equal(0, goons.currentValue);
		Assert.Equal(0f, goons.percentComplete);
	}

	/// <summary>
	/// SetPreviousPlaythroughValues(1, 50) restores level 1 and 50 percent. For cumulative Jump the
	/// value is rebuilt from the percent of the next threshold: 50% of 30 is 15. A later check then
	/// gives 15 / 30, which is 50% again. Trap keeps a value of 0, so its check drops the percent
	/// to 0. Neither value reaches level 2.
	/// </summary>
	[Theory]
	[InlineData(AchievementsManager.AchievementType.Jump, 15, 50f)]	// cumulative: 50% of 30
	[InlineData(AchievementsManager.AchievementType.Trap, 0, 0f)]	// not cumulative: value stays, percent recomputed
	public void SetPreviousPlaythroughValues_RestoresTheValueOnlyForCumulative(AchievementsManager.AchievementType type, int value, float percentAfterCheck) {
		Run.Start("Game");
		Achievement a = Find(type);
		a.SetPreviousPlaythroughValues(1, 50f);
		Assert.Equal(1, a.currentLevel);
		Assert.Equal(50f, a.percentComplete);
		Assert.Equal(value, a.currentValue);
		a.CheckAchievement();
		Assert.Equal(percentAfterCheck, a.percentComplete, 3);
		Assert.Equal(1, a.currentLevel);
	}

	[Fact]
	public void ResetNonCumulativeAchievements_ClearsOnlyTheValuesOfNonCumulative() {
		Run.Start("Game");
		Achievement trap = Find(AchievementsManager.AchievementType.Trap), jump = Find(AchievementsManager.AchievementType.Jump);
		trap.currentLevel = 2;
		trap.currentValue = 3;
		jump.currentValue = 5;
		// Only the non-cumulative Trap loses its value, and its level of 2 is kept. Jump's value
		// of 5 is untouched.
		AchievementsManager.instance.ResetNonCumulativeAchievements();
		Assert.Equal(0, trap.currentValue);
		Assert.Equal(2, trap.currentLevel);
		Assert.Equal(5, jump.currentValue);
	}

	[Fact]
	public void AddToAchievement_CountsOnlyForActiveAchievements() {
		Run.Start("Game");
		// Adding to an inactive achievement, or to a type no achievement has, must be a silent
		// no-op rather than an error.
		AchievementsManager.instance.AddToAchievement(AchievementsManager.AchievementType.Distance, 5000);	// inactive
		AchievementsManager.instance.AddToAchievement(AchievementsManager.AchievementType.Ride, 1600);
		AchievementsManager.instance.AddToAchievement(AchievementsManager.AchievementType.RunAttempts, 1);	// none of that type
		Assert.Equal(0, Find(AchievementsManager.AchievementType.Distance).currentValue);
		Assert.Equal(0, Find(AchievementsManager.AchievementType.Distance).currentLevel);
		// Ride reaches level 1 straight from AddToAchievement, so adding a value also runs the
		// level check.
		Assert.Equal(1600, Find(AchievementsManager.AchievementType.Ride).currentValue);
		Assert.Equal(1, Find(AchievementsManager.AchievementType.Ride).currentLevel);
	}

	[Fact]
	public void ProcessAchievements_CountsEachCoinCollectedHazardOnceForTrap_ThenClears() {
		Run.Start("Game");
		AchievementsManager am = AchievementsManager.instance;
		Transform gas = new GameObject("gas").transform, tesla = new GameObject("tesla").transform;
		// Gas is reported twice but counts once, because hazards are counted per transform. Gas
		// and tesla together give 2.
		am.HazardCoinCollected(gas);
		am.HazardCoinCollected(gas);
		am.HazardCoinCollected(tesla);
		am.ProcessAchievements();
		Assert.Equal(2, Find(AchievementsManager.AchievementType.Trap).currentValue);
		// The collected hazards are cleared after processing, so the second call adds nothing.
		Assert.Empty(am.hazardsCollected);
		am.ProcessAchievements();
		Assert.Equal(2, Find(AchievementsManager.AchievementType.Trap).currentValue);
	}
}

public class UpgradeCountRules
{
	/// <summary>
	/// This builds one fixture element with one level per price. For example, Item("weapon",
	/// "Flail", "power", 1001) gives &lt;weapon name='Flail'
	/// spriteName='s'&gt;&lt;power&gt;&lt;level price='1001'/&gt;&lt;/power&gt;&lt;/weapon&gt;.
	/// </summary>
	static string Item(string kind, string name, string list, params int[] prices) {
		return "<" + kind + " name='" + name + "' spriteName='s'><" + list + ">" + string.Concat(prices.Select(p => "<level price='" + p + "'/>")) + "</" + list + "></" + kind + ">";
	}

	/// <summary>
	/// With 1000 money, three upgrades are counted: the bat's level-1 price of 1000, Boost's
	/// level-0 rate and Bomb's power. With 0 money nothing is affordable, so the label reads "0"
	/// and the badge is hidden.
	/// </summary>
	[Theory]
	[InlineData(1000, "3", true)]
	[InlineData(0, "0", false)]
	public void GameOver_CountsAffordableUpgrades_AndHidesTheBadgeAtNone(int money, string shown, bool badge) {
		// Saved levels are stored under "name_Type" keys before the scene starts. Shrink Ray Gun
		// is therefore at power level 6, the last of its seven levels.
		Run.Start("Game", () => {
			PlayerManager.PlayerMoney = money;
			PlayerPrefs.SetInt("Shrink Ray Gun_Power", 6);
			PlayerPrefs.SetInt("Shrink Ray Gun_Rate", 5);
		});
		int[] sevenTens = { 10, 10, 10, 10, 10, 10, 10 };
		System.IO.File.WriteAllText(Application.persistentDataPath + "/GyroData.xml", "<data>"
			+ Item("weapon", "Baseball Bat", "power", 100, 1000)	// saved level 1: 1000, just affordable
			+ Item("weapon", "Flail", "power", 1001)	// too dear
			+ Item("weapon", "Shrink Ray Gun", "power", sevenTens)	// level 6: not counted
			+ Item("mod", "Boost", "rate", sevenTens)	// level 0 rate: counted
			+ Item("weapon", "Flamethrower", "power", 0)	// free: not counted
			+ Item("powerup", "Bomb", "power", 10)	// token: power counted
			+ Item("powerup", "Revive", "rate", 10)	// token: rate not counted
			+ "</data>");
		// The flag is set before LoadXML, because the test relies on LoadXML reading the file just
		// written to persistentDataPath.
		GlobalObject.instance.XMLdownloaded = true;
		StatManager.LoadXML();
		GameObject screen = (GameObject)Object.Instantiate(Resources.Load("Menus/GameOver"));
		Run.Seconds(Run.Frame);
		GameObject number = screen.GetComponent<GameOverUIManager>().UpgradeNumberObject;
		// Inactive children are included because at zero the badge object itself is deactivated.
		Assert.Equal(shown, number.GetComponentsInChildren<UILabel>(true)[0].text);
		Assert.Equal(badge, number.activeSelf);
	}
}

public class ChunkRules
{
	/// <summary>
	/// Items of A that are not in B come first, in A's order, then items of B that are not in A,
	/// each only once. MeshFilter is in both lists and drops out; the duplicate BoxCollider and
	/// MeshCollider appear once each.
	/// </summary>
	[Fact]
	public void Except_GivesTheSymmetricDifference_AFirstThenB_WithoutDuplicates() {
		Run.Start("Game");
		Chunk chunk = ChunkManager.instance.GetComponentInChildren<Chunk>();
		List<string> diff = chunk.Except(new List<string> { "Transform", "MeshFilter", "BoxCollider", "BoxCollider", "Light" },
			new List<string> { "MeshCollider", "MeshFilter", "MeshCollider", "OutOfBounds" });
		Assert.Equal(new[] { "Transform", "BoxCollider", "Light", "MeshCollider", "OutOfBounds" }, diff);
	}

	static Transform Child(Transform parent, string name) {
		Transform t = new GameObject(name).transform;
		t.parent = parent;
		return t;
	}

	[Fact]
	public void NodeNumbering_Runs001To009Then010On_AndStopsAtTheFirstGap() {
		Run.Start("Game");
		GameObject piece = new GameObject("piece");
		// The piece starts inactive so that the Chunk added below does not wake until all its
		// children exist. Activating the piece is what triggers the Chunk's start-up.
		piece.active = false;
		Transform start = Child(piece.transform, "CONNECTOR_START");
		Child(start, "piece");
		Child(start, "COLLISION_FLOOR").gameObject.AddComponent<MeshCollider>().sharedMesh = (Mesh)Resources.Load("Meshes/road_strip");
		Child(start, "COLLISION_WALLS").gameObject.AddComponent<MeshCollider>().sharedMesh = (Mesh)Resources.Load("Meshes/road_walls");
		// Node 12 is skipped. Numbers are formatted with "000", giving NODE001 up to NODE013.
		foreach (int n in new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 13 }) {
			Child(start, "NODE" + n.ToString("000"));
			Child(start, "NODE_OBSTACLE" + n.ToString("000"));
		}
		Chunk chunk = piece.AddComponent<Chunk>();
		piece.active = true;
		Run.Seconds(Run.Frame);

		// Collection stops at the gap, so only 001 to 011 are expected. NODE013 is left where it
		// was, still a child of CONNECTOR_START.
		string[] expected = Enumerable.Range(1, 11).Select(n => n.ToString("000")).ToArray();
		Assert.Equal(expected.Select(n => "NODE" + n), chunk.pathNodes.Cast<Transform>().Select(t => t.name));
		Assert.Equal("CONNECTOR_START", piece.transform.Find("CONNECTOR_START/NODE013").parent.name);
		Assert.Equal(expected.Select(n => "NODE_OBSTACLE" + n), chunk.obstaclesNodes.Select(t => t.name));
	}
}

public class ObstacleManagerRules
{
	[Theory]
	[InlineData("Obstacles/obstacle_gasleak", 4, 10)]
	[InlineData("Obstacles/obstacle_ramp", 1, 13)]
	public void PutRandomObstacle_UsesTheRigSlotsOfTheKind_AndKeepsSixSlotsApart(string prefab, int low, int high) {
		Run.Start("Game");
		ObstacleManager om = ObstacleManager.instance;
		// With a single prefab in the list, every placement uses that kind.
		om.obstacles = new List<GameObject> { (GameObject)Resources.Load(prefab) };
		StatManager.spawnJumpRate = 1000f;	// a rig on every other node
		Transform chunk = ChunkManager.instance.transform.Find(Scenes.trackPieces[1]);
		// The chunk is cleared first, so the counts come only from the five calls below.
		om.RemoveAllObstaclesOnChunk(chunk);
		for (int i = 0; i < 5; i++) om.PutRandomObstacle(chunk);

		Obstacle[] placed = chunk.GetComponentsInChildren<Obstacle>();
		Assert.True(placed.Length > 40);
		// The slot number is parsed from the parent's name after its prefix, so "NODE_OBSTACLE010"
		// gives 10.
		Func<Obstacle, int> slot = o => int.Parse(o.transform.parent.name.Substring("NODE_OBSTACLE".Length));
		int[] slots = placed.Select(slot).ToArray();
		Assert.Equal(low, slots.Min());
		Assert.Equal(high, slots.Max());
		int pairs = 0;
		// Obstacles are grouped by their rig, the parent of their node. In any rig holding two,
		// the first two slots must be at least six apart, and at least one such pair must occur.
		foreach (IGrouping<Transform, Obstacle> rig in placed.GroupBy(o => o.transform.parent.parent)) {
			int[] s = rig.Select(slot).ToArray();
			if (s.Length < 2) continue;
			pairs++;
			Assert.True(Math.Abs(s[0] - s[1]) >= 6, string.Join(",", s));
		}
		Assert.True(pairs > 0);
	}
}

public class HealthRules
{
	[Fact]
	public void Shield_BreaksWhenItsStrengthIsUsedUp() {
		Run.Start("Game");
		GyroManager player = RuleHelp.Player;
		player.pm.ActivatePowerup("Shield");	// level 0: strength 100
		player.life.TakeDamage(50f, PlayerManager.UnlockableType.BaseBallBat);
		player.life.TakeDamage(50f, PlayerManager.UnlockableType.BaseBallBat);
		// The two hits of 50 use up the shield's strength of 100 exactly. Health stays at 100 and
		// the shield breaks, with nothing carried over to health. The next hit of 30 reaches
		// health: 100 - 30 = 70.
		Assert.Equal(100f, player.life.health);
		Assert.False(player.pm.hasShield());
		player.life.TakeDamage(30f, PlayerManager.UnlockableType.BaseBallBat);
		Assert.Equal(70f, player.life.health);
	}

	/// <summary>
	/// This counts colliders within 3 units that lie on the layer in the mask 1 &lt;&lt; 15.
	/// </summary>
	static int CoinsAround(Vector3 at) { return Physics.OverlapSphere(at, 3f, 1 << 15).Length; }

	[Fact]
	public void NonWeaponKill_IsNeitherCountedNorPaid() {
		Run.Start("Game");
		GyroManager other = RuleHelp.Opponent(-30f);
		// A Bomb hit of 150 kills the opponent, yet the kill count, the Goons value and the coins
		// around the body all stay at zero.
		other.life.TakeDamage(150f, PlayerManager.UnlockableType.Bomb);
		Assert.Equal(GyroManager.GyroState.Dead, other.state);
		Assert.Equal(0, GameManager.instance.enemiesKilled);
		Assert.Equal(0, AchievementsManager.instance.FindAchievement(AchievementsManager.AchievementType.Goons).currentValue);
		Assert.Equal(0, CoinsAround(other.transform.position));
	}
}

public class HazardRules
{
	[Fact]
	public void Hazard_HurtsInItsActivePhase_NotInItsPassivePhase() {
		Run.Start("Game");
		StatManager.spawnEnemyRate = 1e6f;
		GameObject coil = (GameObject)Object.Instantiate(Resources.Load("Obstacles/obstacle_teslacoil"));
		// The enabled flag of this collider is what tells the test which phase the coil is in.
		Collider passive = coil.transform.Find("COLLISION_PASSIVE").collider;
		HealthController life = RuleHelp.Player.life;
		// The coil rides with the player in the phase sought and stays far off in the other.
		Func<bool, bool> hurtsWhile = (bool active) => {
			// This runs up to 100 frames and stops early once health falls below 100.
			for (int i = 0; i < 100 && life.health == 100f; i++) {
				coil.transform.position = passive.enabled == active ? RuleHelp.Player.transform.position : Vector3.up * 9000;
				Run.Seconds(Run.Frame);
			}
			return life.health < 100f;
		};
		Assert.False(hurtsWhile(false));
		Assert.True(hurtsWhile(true));
		// The active phase is expected to leave the player at 20 health.
		Assert.Equal(20f, life.health);
	}
}

public class OptionsRules
{
	[Fact]
	public void SavedOptions_ApplyAtTheStart() {
		// Both options are saved before the scene starts. Sound off is expected to set the
		// listener volume to 0, and the saved music level is expected to reach the global audio
		// source.
		Run.Start("Game", () => { Tools.SetBool("Sound", false); PlayerPrefs.SetFloat("Music", 0.4f); });
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal(0.4f, GlobalObject.instance.audio.volume, 3);
	}
}

public class CooldownRules
{
	[Fact]
	public void Attack_IsRefusedDuringItsCooldown_WhichTheAttackSlidersShow() {
		Run.Start("Game");
		AttackController attack = RuleHelp.Player.attack;	// bat, rate level 0: 1.5 s
		attack.AttackLeft();
		Run.Seconds(0.7f);	// swing over, hit registered at 0.3 s
		// After 0.7 s the swing is over. The second attack is refused because the cooldown is
		// still running.
		Assert.False(attack._isAttacking);
		attack.AttackLeft();
		Assert.False(attack._isAttacking);
		float percent = attack.coolDownPercent;
		Assert.InRange(percent, 0.6f, 0.8f);
		// Both the left and the right slider show the same value as the controller's cooldown
		// percent.
		Assert.Equal(percent, GameUIManager.instance._leftCooldown.sliderValue);
		Assert.Equal(percent, GameUIManager.instance._rightCooldown.sliderValue);
		// After 1.9 s in all, past the 1.5 s cooldown, the sliders read 0 and a new attack starts.
		Run.Seconds(1.2f);
		Assert.Equal(0f, GameUIManager.instance._leftCooldown.sliderValue);
		attack.AttackLeft();
		Assert.True(attack._isAttacking);
	}
}

public class TurnPriorityRules
{
	/// <summary>
	/// Wall contact sets the wall priority of the touching side, even on a stay and even over an
	/// obstacle priority, but an existing wall priority is kept. Ramps never change the priority. A
	/// rail entering either sensor sets that side's obstacle priority, while a rail stay does not
	/// replace an existing obstacle priority.
	/// </summary>
	[Theory]
	[InlineData(AI.TurnPriority.None, true, "Wall", true, AI.TurnPriority.LeftWall)]
	[InlineData(AI.TurnPriority.LeftObstacle, false, "Wall", false, AI.TurnPriority.RightWall)]
	[InlineData(AI.TurnPriority.LeftWall, false, "Wall", true, AI.TurnPriority.LeftWall)]
	[InlineData(AI.TurnPriority.None, true, "obstacle_ramp", true, AI.TurnPriority.None)]
	[InlineData(AI.TurnPriority.RightWall, true, "obstacle_ramp", true, AI.TurnPriority.RightWall)]
	[InlineData(AI.TurnPriority.None, false, "obstacle_ramp", false, AI.TurnPriority.None)]
	[InlineData(AI.TurnPriority.None, false, "obstacle_rail", false, AI.TurnPriority.RightObstacle)]
	[InlineData(AI.TurnPriority.RightObstacle, true, "obstacle_rail", false, AI.TurnPriority.RightObstacle)]
	[InlineData(AI.TurnPriority.None, true, "obstacle_rail", true, AI.TurnPriority.LeftObstacle)]
	public void SideSensors_SetTheTurnPriority(AI.TurnPriority before, bool left, string touched, bool enter, AI.TurnPriority after) {
		Run.Start("Game");
		AI ai = RuleHelp.Opponent(30f).ai;
		// An obstacle is recognised by its "(Clone)" name, the name Unity gives instantiated
		// copies, together with the Obstacle tag.
		Collider col = touched == "Wall" ? RuleHelp.Thing("wall", "Wall") : RuleHelp.Thing(touched + "(Clone)", "Obstacle");
		ai.priorityAction = before;
		(left ? ai.leftSensor : ai.rightSensor).SendMessage(enter ? "OnTriggerEnter" : "OnTriggerStay", col);
		Assert.Equal(after, ai.priorityAction);
	}
}
