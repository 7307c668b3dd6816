using UnityEngine;

/// <summary>
/// A pooled coin. It spins once the player comes near, flies to a player with the Magnet, and is
/// counted once when picked up.
/// </summary>
public class Coin : MonoBehaviour {
	/// <summary>
	/// The hazard this coin hangs over, or null.
	/// </summary>
	public Transform hazard;
	
	private bool pickedUp;
	private bool animating;
	private float spinSpeed = 5f;
	
	/// <summary>
	/// The pool sends Start again when a coin is reused, so it starts fresh.
	/// </summary>
	void Start() {
		pickedUp = false;
		animating = false;
	}
	
	public void StartAnimating() {
		animating = true;
	}
	
	void Update() {
		if (!animating) {
			return;
		}
		
		transform.RotateAroundLocal(transform.up, GameManager.GetDelta() * spinSpeed);
		
		if (GameManager.instance.player.pm.hasMagnet()) {
			transform.position = Vector3.Lerp(transform.position, GameManager.instance.player.transform.position, GameManager.GetDelta() * 10);
		}
	}
	
	public void GotPickedUp() {
		if (pickedUp) {
			return;
		}
		pickedUp = true;
		
		CoinManager.instance.AddCoin();
		Instantiate(Resources.Load("Sounds/Coin"), transform.position, Quaternion.identity);
		if (hazard != null) {
			AchievementsManager.instance.HazardCoinCollected(hazard);
		}
		ObjectPoolManager.DestroyPooled(gameObject);
	}
}
