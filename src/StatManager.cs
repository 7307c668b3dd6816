/*
 * Loads the game data XML into static lookup tables when the component wakes. LoadXML reads the
 * downloaded copy from the persistent data path when GlobalObject reports one, and the bundled
 * resource otherwise. It then fills per-item sprite names, ranged flags and level lists for
 * powerup, mod and weapon elements, plus the global spawn rates. GetStatsForLevel and the getters
 * answer by item name, and the getters throw for an unknown name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Globalization;

public class StatManager : MonoBehaviour {
	
	static Hashtable PowerLevelDictionary;
	static Hashtable RateLevelDictionary;
	static Dictionary<string,string> SpriteNames;
	static Dictionary<string, bool> IsRangedWeaponBooleans;

	public static float spawnEnemyRate;
	public static float spawnJumpRate;
	public static int	spawnTrapRate;
	
	public enum Type {Power,Rate}
	
	void Awake() {
		LoadXML();
	}
	
	public static string GetSpriteNameForItem(string itemName) {
		return SpriteNames[itemName];
	}
	
	public static bool GetIsRangedForWeapon(string weaponName) {
		return IsRangedWeaponBooleans[weaponName];
	}
   
	public static void LoadXML() {
		
		// Fresh tables on every load, so reloading does not collide with earlier keys.
		PowerLevelDictionary = new Hashtable();
		RateLevelDictionary = new Hashtable();
		SpriteNames = new Dictionary<string, string>();
		IsRangedWeaponBooleans = new Dictionary<string, bool>();
		TextAsset textAsset;

        System.Xml.XmlDocument xmlDoc = new XmlDocument(); // xmlDoc is the new xml document.
        // With no resolver, DTDs and external entities referenced by the file are not fetched.
        xmlDoc.XmlResolver = null;
        if (GlobalObject.instance.XMLdownloaded)
        {
            xmlDoc.Load(new StringReader(File.ReadAllText(Application.persistentDataPath + "/GyroData.xml")));
        }
        else
        {
            textAsset = (TextAsset)Resources.Load("Data/GyroData");
            xmlDoc.Load(new StringReader(textAsset.text)); // load the file.
        }//else, we will default to the version saved within the game
		LoadStats(xmlDoc,"powerup");
		LoadStats(xmlDoc,"mod");
		LoadStats(xmlDoc,"weapon");
		LoadGameplayStats(xmlDoc);
	}
	
	public static void LoadStats(XmlDocument doc, string name) {
		XmlNodeList itemList = doc.GetElementsByTagName(name); // array of the level nodes.
		
		for (int i = 0;i < itemList.Count;i++) {
			XmlNode itemNode = itemList[i];
			string itemName = itemNode.Attributes["name"].Value;
			string spriteName = itemNode.Attributes["spriteName"].Value;
			// Add throws on a repeated name, even across the powerup, mod and weapon elements.
			SpriteNames.Add(itemName,spriteName);

			
			if (itemNode.Attributes["isRanged"] != null) {
				// Only the value 1 means ranged; any other value is false.
				bool isRanged = itemNode.Attributes["isRanged"].Value == "1" ? true : false;
				IsRangedWeaponBooleans.Add(itemName,isRanged);
			}
			
			// Each child is a power or rate list whose children are levels. A level's attributes
			// become a string-to-string table, and its position in the list is its level number,
			// starting at 0.
			for (int j = 0; j < itemNode.ChildNodes.Count; j++) {
				XmlNode levelsNode = itemNode.ChildNodes[j];
				ArrayList levelsArray = new ArrayList();
								
				for (int k = 0; k < levelsNode.ChildNodes.Count; k++) {
					XmlNode levelNode = levelsNode.ChildNodes[k];
					Hashtable levelHash = new Hashtable();
					
					for (int l = 0; l < levelNode.Attributes.Count; l++) {
						XmlAttribute levelAttribute = levelNode.Attributes[l];
						levelHash[levelAttribute.Name] = levelAttribute.Value;
					}
					
					levelsArray.Add(levelHash);
					
				}
				
				// Lists under any other child name are built and then dropped.
				if (levelsNode.Name == "power") {
					PowerLevelDictionary[itemName] = levelsArray;	
				}
				else if (levelsNode.Name == "rate") {
					RateLevelDictionary[itemName] = levelsArray;	
				}
				
			}
		}
	}
	
	
	public static Hashtable GetStatsForLevel(string itemName, Type statType, int level) {
		
		Hashtable dict;
		
		
		if (statType == Type.Power) {
			dict = PowerLevelDictionary;
		}
		else if (statType == Type.Rate) {
			dict = RateLevelDictionary;
		}
		else {
			return null;
		}
		
		ArrayList dictItem = (ArrayList)dict[itemName];
		
		if (dict[itemName] != null) {
			// An item with three level nodes answers levels 0 to 2; level 3 returns null, as does
			// an unknown item.
			if (dictItem.Count > level) {
				return (Hashtable)dictItem[level];
			}
		}
		else {
			Debug.Log("No Stats found for " + itemName);
		}
		
		return null;
	}
	
	public static void LoadGameplayStats(XmlDocument doc) {
		string tagName = "game";
		XmlNodeList gameStatsList = doc.GetElementsByTagName(tagName);
		
		for (int i = 0; i < gameStatsList.Count; i++) {
			XmlNode gameStatsNode = gameStatsList[i];
			
			// The data file's decimals are read the same in every culture; a missing attribute
			// throws; when there are several game nodes, the last one wins.
			spawnEnemyRate = float.Parse(gameStatsNode.Attributes["spawnEnemyRate"].Value, CultureInfo.InvariantCulture);
			spawnJumpRate = float.Parse(gameStatsNode.Attributes["spawnJumpRate"].Value, CultureInfo.InvariantCulture);
			// A fractional trap rate is truncated, so 2.9 becomes 2.
			spawnTrapRate = (int)(float.Parse(gameStatsNode.Attributes["spawnTrapRate"].Value, CultureInfo.InvariantCulture));
			
			Debug.Log("Gameplay Stats Loaded " + spawnEnemyRate + " " + spawnJumpRate + " " + spawnTrapRate);
		}
	}
}
