/*
 * Tracks progress toward levelled achievements. Each Achievement holds an ascending threshold
 * array, a running value and a zero-based level index, and CheckAchievement moves to the next
 * level when the value reaches the current threshold. AchievementsManager owns the list, which
 * Awake builds, and exposes itself through the static instance. Gameplay code reports progress
 * through AddToAchievement, or through HazardCoinCollected, which queues hazards that Update later
 * counts in one batch. Loaded achievement records restore saved levels first, then loaded metadata
 * picks each mission phrase from the restored level and fires OnAchievementsLoaded, so that order
 * matters.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class Achievement 
{
	public string name;
	public AchievementsManager.AchievementType type;
	
	public bool cumulativeAcrossPlaythroughs;
	/// <summary>
	/// One threshold per level, indexed by currentLevel; the array length is the number of levels.
	/// </summary>
	public int[] levelUpThresholds;
	/// <summary>
	/// Once set, CheckAchievement returns at once, so further progress is ignored.
	/// </summary>
	public bool allLevelsComplete = false;
	public bool shouldResetValueEachLevel;
	/// <summary>
	/// AddToAchievement ignores achievements where this is false.
	/// </summary>
	public bool isActiveAchievement = true;
	public int currentLevel = 0;
	public int currentValue = 0;
	public float percentComplete = 0;
	public string missionPhrase;
	private string missionPhrasePart1;
	private string missionPhrasePart2;
	
	public Achievement(AchievementsManager.AchievementType achievementType, string achievementName, int[] levelUpArray, bool cumulative, bool shouldResetEachLevel, bool isAnActiveAchievement){
		isActiveAchievement = isAnActiveAchievement;
		shouldResetValueEachLevel = shouldResetEachLevel;
		type = achievementType;
		name = achievementName;
		levelUpThresholds = levelUpArray;
		cumulativeAcrossPlaythroughs = cumulative;
	}
	
	/// <summary>
	/// Rebuilds the running value from a saved percentage, but only for cumulative achievements.
	/// For example, with thresholds {3, 5, 7}, level 2 and 40 percent, the value is RoundToInt(0.4
	/// * 7) = 3. previousCurrentLevel must index levelUpThresholds.
	/// </summary>
	public void SetPreviousPlaythroughValues(int previousCurrentLevel, float previousPercentComplete){
		if(cumulativeAcrossPlaythroughs)
			currentValue = Mathf.RoundToInt(previousPercentComplete/100 * levelUpThresholds[previousCurrentLevel]);
		currentLevel = previousCurrentLevel;
		percentComplete = previousPercentComplete;
	}
	
	/// <summary>
	/// Recomputes the percentage against the current level's threshold and advances at most one
	/// level per call. For example, with thresholds {3, 5, 7}, level 0 and value 3, the percentage
	/// is 100, so the level becomes 1. Without a reset the percentage becomes 3/5 = 60.
	/// </summary>
	public void CheckAchievement(){
		if(allLevelsComplete){
			return;
		}
		percentComplete = ((float)currentValue / levelUpThresholds[currentLevel])*100;
		
		if(percentComplete >= 100.0f){
			Debug.LogWarning("Achievement completed: " +name+". Old level = "+currentLevel+". New level = "+(currentLevel+1));
			currentLevel++;
			if(shouldResetValueEachLevel)
				currentValue = 0;
			// Stops here before indexing past the last threshold. In this case percentComplete
			// keeps the value that reached 100.
			if(currentLevel >= levelUpThresholds.Length){
				Debug.LogWarning("All "+name+ " levels completed");
				allLevelsComplete = true;
				return;
			}
			percentComplete = ((float) currentValue / levelUpThresholds[currentLevel]) *100;
		}
	}
	/// <summary>
	/// Builds record identifiers, for example "Jump" with level 2 gives "Jump2".
	/// </summary>
	public string GetNameWithLevel(int level){
		return (name + level);
	}
}

public class AchievementsManager : MonoBehaviour {
	
	public static AchievementsManager instance;
	public List<Achievement> Achievements = new List<Achievement>();
	public delegate void AchievementsLoadedEvent();
	public event AchievementsLoadedEvent OnAchievementsLoaded;
	private float processAchievementInterval;


	
	/// <summary>
	/// Not read or written by the code here.
	/// </summary>
	public ArrayList AchievementsToProcess = new ArrayList();
	public ArrayList hazardsCollected = new ArrayList();
	private float processAchievementIntervalMax = 3f;
	
	public enum AchievementType
	{
		Distance,
		Score,
		EnemiesKilled,
		RunAttempts,
		UpgradesPurchased,
		Ride,
		Jump,
		Tunnel,
		Trap,
		Coins,
		Goons
	}
	
	void Awake(){
		instance = this;
		SetAchievements();
	}
	void OnPlayerAuthenticated(){
	}
	
	public void SetUpAchievements()
	{
	}

	/// <summary>
	/// Rebuilds the list from scratch. The constructor arguments are, in order: type, name,
	/// thresholds, cumulative, reset each level and active.
	/// </summary>
	public void SetAchievements(){
		Achievements.Clear();
		Achievements.Add(new Achievement(AchievementType.Distance, "Distance", new int[]{1500, 2500, 3000, 3500, 5000, 7500, 10000}, false, false, false));
		Achievements.Add(new Achievement(AchievementType.Score, "Coin", new int[]{25, 70, 125, 170, 200, 225, 270}, false, false, false));
		Achievements.Add(new Achievement(AchievementType.EnemiesKilled, "ChasersTrashed", new int[]{3, 5, 7, 10, 15, 25, 45}, true, false, false));
		Achievements.Add(new Achievement(AchievementType.Ride, "DistanceLevel", new int[]{1500, 2500, 3000, 3500, 5000, 7500, 10000}, false, false, true));
		Achievements.Add(new Achievement(AchievementType.Jump, "Jump", new int[]{7, 30, 90}, true, false, true));
		Achievements.Add(new Achievement(AchievementType.Tunnel, "Tunnel", new int[]{7, 30, 90}, true, false, true));
		Achievements.Add(new Achievement(AchievementType.Trap, "Trap", new int[]{5, 10, 20, 25, 35, 60, 90}, false, false, true));
		Achievements.Add(new Achievement(AchievementType.Coins, "CoinLevel", new int[]{1500, 3000, 5000, 7000, 9000, 15000, 25000}, true, false, true));
		Achievements.Add(new Achievement(AchievementType.Goons, "Goons", new int[]{10, 15, 20, 25, 30, 35, 40}, false, true, true));
	}

	/// <summary>
	/// For each achievement, scans the loaded records whose identifier is its name followed by a
	/// digit. The first incomplete match restores that level, and the scan stops there. The
	/// achievement is marked fully complete only when matches exist and none of them is incomplete.
	/// </summary>
	void GotAchievementsFromGC(List<GameCenterAchievement> loadedAchievements){
		Debug.Log(loadedAchievements.Count + " Achievements!");
		bool achievementCompleted;
		foreach(Achievement a in Achievements)
		{
			achievementCompleted = false;
			foreach(GameCenterAchievement r in loadedAchievements)
			{
				// An identifier is the name followed by the level digits, so "Distance" does not
				// match "DistanceLevel" entries.
				if(r.identifier.StartsWith(a.name) && char.IsDigit(r.identifier, a.name.Length))
				{
					if(!r.completed){
						Debug.Log("Incomplete achievement found: "+r.identifier);
						achievementCompleted = false;
						// The level is parsed after the name and reduced by one to a zero-based
						// index.
						string levelDigits = r.identifier.Substring(a.name.Length);
						// For example, identifier "Tunnel3" gives digits "3" and index 2.
						int prevLevel = System.Convert.ToInt32(levelDigits) - 1;

						a.SetPreviousPlaythroughValues(prevLevel, r.percentComplete);
						break;
					}
					achievementCompleted = true;
				}
			}
			if(achievementCompleted)
			{	
				Debug.Log("Completed achievement found: "+a.name);
				a.allLevelsComplete = true;
			}
		}
	}
	/// <summary>
	/// Looks for the metadata of the next level, one-based, so level index 0 matches "Jump1", and
	/// copies its unachieved text as the mission phrase.
	/// </summary>
	void GotMetaDataFromGC(List<GameCenterAchievementMetadata> loadedMetaData){
		Debug.Log(loadedMetaData.Count + " Achievements meta data!");
		//loops through metadata and our current achievements list to find the mission phrase for the next level
		foreach(Achievement a in Achievements)
		{
			foreach(GameCenterAchievementMetadata m in loadedMetaData)
			{
				if(m.identifier == a.GetNameWithLevel(a.currentLevel+1)){
					a.missionPhrase = m.unachievedDescription;
					break;
				}
			}
		}
		
		// Fired through the static instance, so handlers must subscribe on that object.
		if(instance.OnAchievementsLoaded != null){
			instance.OnAchievementsLoaded();
		}
	}

	/// <summary>
	/// Only the first achievement of the given type is updated.
	/// </summary>
	public void AddToAchievement(AchievementType type, int amountToAdd){
		Achievement a = FindAchievement(type);
		if(a != null && a.isActiveAchievement){
			a.currentValue += amountToAdd;
			a.CheckAchievement();
		}
	}

	/// <summary>
	/// The weapon type is not used; each call adds one.
	/// </summary>
	public void AddToWeaponAchievement(AchievementType type, PlayerManager.UnlockableType unlockableWeaponType){
		AddToAchievement(type, 1);
	}
	
	/// <summary>
	/// The list compares by reference, so a hazard already in it is counted once per batch. Each
	/// new hazard resets the countdown to its full three seconds, so processing waits until three
	/// seconds pass with no new hazard.
	/// </summary>
	public void HazardCoinCollected(Transform hazardTransform){
		//is this hazard already "coin collected"?
		//add it if not
		if(!hazardsCollected.Contains(hazardTransform))
		{
			hazardsCollected.Add(hazardTransform);
			processAchievementInterval = processAchievementIntervalMax;
		}
	}
	
	/// <summary>
	/// Adds the whole batch in one call, so the level can advance at most once per batch.
	/// </summary>
	public void ProcessAchievements(){
		// Each hazard coin-collected since the last run counts once for Trap.
		if(hazardsCollected.Count > 0){
			AddToAchievement(AchievementType.Trap, hazardsCollected.Count);
			hazardsCollected.Clear();
		}
	}
	
	public void Update(){
		processAchievementInterval -= Time.deltaTime;
		//need this to make onGUI still function when game is paused because the data handling below is done in Update
		if(Time.deltaTime == 0.0f)
			processAchievementInterval -= 0.033f;
		
		// After firing, the countdown restarts, so processing also runs every three seconds when
		// nothing is queued.
		if(processAchievementInterval < 0f){
			processAchievementInterval = processAchievementIntervalMax;
			ProcessAchievements();
		}
		
	}
	
	public void SetAchievementToAmount(AchievementType type, int amount){
	}
	
	/// <summary>
	/// Returns the first match in list order, or null if no achievement has that type.
	/// </summary>
	public Achievement FindAchievement(AchievementType type){
		foreach(Achievement a in Achievements)
		{
			if(a.type == type)
				return a;
		}
		return null;
	}
	
	public void ReportLeaderboards(){
	}
	
	/// <summary>
	/// Only the running value is cleared. Level and percentage stay as they were until the next
	/// CheckAchievement.
	/// </summary>
	public void ResetNonCumulativeAchievements(){ 
		foreach(Achievement a in Achievements)
		{
			if(!a.cumulativeAcrossPlaythroughs)
				a.currentValue = 0;
		}
	}
}
