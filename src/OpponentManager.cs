using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Spawns computer riders beyond the fog while the player rides, one every spawnEnemyRate seconds.
/// </summary>
public class OpponentManager : MonoBehaviour {
	public static OpponentManager instance;
	public GameObject opponentPrefab;
	
	private List<GameObject> opponents = new List<GameObject>();
	private float spawnTimer;
	
	void Awake() {
		instance = this;
	}
	
	void Update() {
		GyroManager player = GameManager.instance.player;
		if (player.state != GyroManager.GyroState.Riding || player.headStartOccuring) {
			return;
		}
		
		spawnTimer += GameManager.GetDelta();
		if (spawnTimer >= StatManager.spawnEnemyRate) {
			spawnTimer = 0f;
			SpawnOpponent(player);
		}
	}
	
	/// <summary>
	/// Nothing spawns when no path node lies beyond the fog yet.
	/// </summary>
	void SpawnOpponent(GyroManager player) {
		Transform node = ChunkManager.instance.GetNextPathfindNodeInFog(player.transform, null);
		if (node == null) {
			return;
		}
		
		GameObject opponent = (GameObject)Instantiate(opponentPrefab, node.position, node.rotation);
		// Set before the rider's Start, which picks its weapon by goon type.
		opponent.GetComponent<GyroManager>().goonType = Random.Range(1, 5);
		opponents.Add(opponent);
	}
	
	public void ClearAllOpponents() {
		foreach (GameObject opponent in opponents) {
			if (opponent) {
				Destroy(opponent);
			}
		}
		opponents.Clear();
	}
}
