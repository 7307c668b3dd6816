using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Places pooled coins on track pieces, over obstacles and where a fighter died, and counts the
/// coins picked up in this run.
/// </summary>
public class CoinManager : MonoBehaviour {
	public static CoinManager instance;
	public GameObject coinPrefab;
	public int coins;
	
	public delegate void AmountUpdateEvent();
	public event AmountUpdateEvent OnAmountUpdate;
	
	void Awake() {
		instance = this;
	}
	
	/// <summary>
	/// Counts a picked coin for the run and adds it to the saved money.
	/// </summary>
	public void AddCoin() {
		coins++;
		PlayerManager.PlayerMoney++;
		if (OnAmountUpdate != null) {
			OnAmountUpdate();
		}
	}
	
	/// <summary>
	/// One of the piece's three coin sets, picked at random, gets a coin on each of its nodes, and
	/// sometimes a powerup pickup on one of them.
	/// </summary>
	public void PopulateCoins(Transform chunk) {
		Transform coinSet = Tools.getBoneInTransform(chunk, "COINSET" + Random.Range(1, 4));
		List<Transform> nodes = new List<Transform>();
		foreach (Transform node in coinSet) {
			nodes.Add(node);
		}
		
		foreach (Transform node in nodes) {
			SpawnCoin(node.position, node.rotation, node);
		}
		
		string pickup = PowerupManager.GetPowerupToSpawn();
		if (pickup != null) {
			Transform node = nodes[Random.Range(0, nodes.Count)];
			GameObject powerup = (GameObject)Instantiate(Resources.Load("Powerups/" + pickup), node.position, node.rotation);
			powerup.transform.parent = node;
		}
	}
	
	/// <summary>
	/// A column of three coins above the obstacle. Coins over a hazard remember it for the trap
	/// achievement.
	/// </summary>
	public void PopulateObstacle(Transform obstacle) {
		Transform hazard = null;
		if (obstacle.GetComponent<Hazard>()) {
			hazard = obstacle;
		}
		
		for (int i = 0; i < 3; i++) {
			Coin coin = SpawnCoin(obstacle.position + Vector3.up * (3 + 2 * i), obstacle.rotation, obstacle);
			coin.hazard = hazard;
		}
	}
	
	/// <summary>
	/// Sends the piece's coins back to the pool and removes its powerup pickups.
	/// </summary>
	public void DePopulateCoinsAndPowerups(Transform chunk) {
		foreach (Coin coin in chunk.GetComponentsInChildren<Coin>()) {
			ObjectPoolManager.DestroyPooled(coin.gameObject);
		}
		foreach (PowerupPickup pickup in chunk.GetComponentsInChildren<PowerupPickup>()) {
			Destroy(pickup.gameObject);
		}
	}
	
	/// <summary>
	/// Two coins per goon type, in a ring of radius 2 around the spot.
	/// </summary>
	public void SpawnCoinsForGoonDeath(int goonType, Vector3 at) {
		int count = goonType * 2;
		for (int i = 0; i < count; i++) {
			float angle = i * 2f * Mathf.PI / count;
			Vector3 offset = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * 2f;
			SpawnCoin(at + offset, Quaternion.identity, null);
		}
	}
	
	Coin SpawnCoin(Vector3 position, Quaternion rotation, Transform parent) {
		GameObject coinObject = ObjectPoolManager.CreatePooled(coinPrefab, position, rotation);
		coinObject.transform.parent = parent;
		Coin coin = coinObject.GetComponent<Coin>();
		coin.hazard = null;
		return coin;
	}
}
