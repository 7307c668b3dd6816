/*
 * Spawns obstacles onto track chunks through the object pool. Start loads the obstacle prefabs and
 * subscribes to waypoint hits. Each waypoint that is hit adds copies of one trap prefab, which
 * weights later random picks toward traps. PutRandomObstacle walks a chunk's path nodes and rolls
 * against a chance that grows on each miss. On a success it places a rig on the node and puts one
 * or two obstacles on rig slots that are kept apart. RemoveAllObstaclesOnChunk returns the
 * obstacles, and the coins under them, to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstacleManager : MonoBehaviour {

	public static ObstacleManager instance;
	public List<GameObject> obstacles;
	public GameObject obstacleRig;
	/// <summary>
	/// Shared across chunks and reset to zero on each spawn, so the spawn chance keeps building
	/// over nodes from one chunk to the next.
	/// </summary>
	private float chanceMultiplier = 0f;
	/// <summary>
	/// Number of obstacle slots on the rig, numbered from 1.
	/// </summary>
	private int _numRigLocs = 13;
	
	void Awake(){
		instance = this;
	}
	void Start () {
		obstacles.Add((GameObject) Resources.Load("Obstacles/obstacle_ramp"));
		obstacles.Add((GameObject) Resources.Load("Obstacles/obstacle_ramp2"));
		obstacles.Add((GameObject) Resources.Load("Obstacles/obstacle_ramp3"));
		obstacles.Add((GameObject) Resources.Load("Obstacles/obstacle_ramp4"));
		obstacles.Add((GameObject) Resources.Load("Obstacles/obstacle_ramp5"));
		obstacles.Add((GameObject) Resources.Load("Obstacles/obstacle_rail"));
		obstacles.Add((GameObject) Resources.Load("Obstacles/obstacle_hoop"));//tunnel
		obstacleRig = (GameObject) Resources.Load("Obstacles/obstacle_rig");
		
		// Trap prefabs are added only through this handler.
		Singleton<WaypointManager>.Instance.OnWaypointHit += new WaypointManager.WaypointEvent(HandleWaypointHit);
	}

	/// <summary>
	/// The roll is uniform in [0, 1/spawnJumpRate], and it succeeds below 0.1 times the multiplier.
	/// After a spawn the multiplier is 0, so the next node cannot spawn; after that it goes 0.1,
	/// 0.15, 0.225 and so on. With spawnJumpRate 1, that gives odds of about 1 percent, then 1.5
	/// percent.
	/// </summary>
	public void PutRandomObstacle(Transform chunk){
		if(GameManager.instance.player.headStartOccuring || obstacles.Count <= 0)
			return;
		
		Chunk chunkRef = chunk.GetComponent<Chunk>();
		for(int i = 0; i < chunkRef.pathNodes.Count; i++)
		{	
			//Spawn rig gameobject parented on the node, with the position being the node transforms position
			//The rig gameobject has child transforms to tell where to spawn the obstacle
			float offsetChance = Random.Range(0f, 1f / StatManager.spawnJumpRate);
			if (offsetChance < 0.1f * chanceMultiplier)
			{
				Transform nodeTransform = (Transform)chunkRef.pathNodes[i];
				chanceMultiplier = 0f;
				GameObject currentRig = ObjectPoolManager.CreatePooled(obstacleRig, nodeTransform.position, Quaternion.identity);
				currentRig.transform.parent = nodeTransform;
				currentRig.transform.localEulerAngles = new Vector3(90, 0, 0);
				currentRig.transform.localPosition = Vector3.zero;
				
				// The integer overload excludes the maximum, so the count is 1 or 2.
				int count = Random.Range(1, 3);
				List<int> rigLocations = new List<int>();
				for(int j = 0; j < count; j++){
					GameObject currentObstacle = obstacles[Random.Range(0, obstacles.Count)];
					int randomNode = PickRandomNodeForObstacle(currentObstacle, j);
					
					//node can't be too close to another node
					bool nodeOccupied = false;
					foreach(int n in rigLocations)
					{
						// For example, slots 3 and 8 differ by 5, so the second obstacle is
						// skipped rather than moved.
						if (Mathf.Abs(n - randomNode) < 6)
						{
							nodeOccupied = true;
							break;
						}
					}
					if (nodeOccupied) continue;
		
					SpawnObstacleOnRig(currentObstacle, currentRig, randomNode);
					rigLocations.Add(randomNode);
				}
			}
			else if (chanceMultiplier == 0)
			{
				chanceMultiplier += 0.1f;
			}
			else
			{
				chanceMultiplier *= 1.5f;
			}
		}
	}

	/// <summary>
	/// Hazards may use slots 4 to 10 and other obstacles slots 1 to 13. The index is the loop
	/// counter, 0 or 1, so it always falls inside the shuffled list.
	/// </summary>
	int PickRandomNodeForObstacle(GameObject obstacle, int index){
		List<int> validNodes = new List<int>();
		if(obstacle.GetComponent<Hazard>()){
			for(int i = 4; i <= (_numRigLocs - 3); i++){
				validNodes.Add(i);
			}
		}else{
			for(int i = 1; i <= _numRigLocs; i++){
				validNodes.Add(i);
			}
		}
		ShuffleList(validNodes);
		return validNodes[index];
	}

	/// <summary>
	/// Swaps each position with a random one at or after it. Random.Range on integers excludes
	/// list.Count, so every index drawn is valid.
	/// </summary>
	public void ShuffleList(List<int> list)
	{
		//shuffle node list so that random obstacles are places around the track
		for (var i = 0; i < list.Count; i++) {
			var tmp = list[i];
			var r = Random.Range(i, list.Count);
			list[i] = list[r];
			list[r] = tmp;
		}
	}
	

	/// <summary>
	/// Pads the slot number to three digits, for example 7 gives "NODE_OBSTACLE007" and 12 gives
	/// "NODE_OBSTACLE012".
	/// </summary>
	void SpawnObstacleOnRig(GameObject obstacle, GameObject rig, int node){
		Transform rigNode;
		if(node < 10)
			rigNode = rig.transform.Find("NODE_TRACKCENTER/NODE_OBSTACLE00"+node);
		else
			rigNode = rig.transform.Find("NODE_TRACKCENTER/NODE_OBSTACLE0"+node);
		GameObject spawnedObstacle = ObjectPoolManager.CreatePooled(obstacle, rigNode.position, rigNode.rotation);
		spawnedObstacle.transform.parent = rigNode;

		spawnedObstacle.transform.localEulerAngles = Vector3.zero;
		spawnedObstacle.transform.localPosition = Vector3.zero;
		
		// Coins are added under each spawned obstacle, and RemoveAllObstaclesOnChunk returns them
		// to the pool.
		CoinManager.instance.PopulateObstacle(spawnedObstacle.transform);
	}

	/// <summary>
	/// Each hit on waypoint 2, 3 or 4 adds spawnTrapRate more copies, so repeated hits keep raising
	/// that trap's share of the uniform pick.
	/// </summary>
	void HandleWaypointHit (int currentWaypoint)
	{
		if(currentWaypoint == 2){
			for(int i = 0; i < StatManager.spawnTrapRate; i++){
				obstacles.Add((GameObject) Resources.Load("Obstacles/obstacle_barrierarm"));
			}
		}else if(currentWaypoint == 3){
			for(int i = 0; i < StatManager.spawnTrapRate; i++){
				obstacles.Add((GameObject) Resources.Load("Obstacles/obstacle_gasleak"));
			}
		}else if(currentWaypoint == 4){
			for(int i = 0; i < StatManager.spawnTrapRate; i++){
				obstacles.Add((GameObject) Resources.Load("Obstacles/obstacle_teslacoil"));
			}
		}
	}
	
	public void RemoveAllObstaclesOnChunk(Transform chunk){
		Obstacle[] chunkObstacles = chunk.GetComponentsInChildren<Obstacle>();
		foreach(Obstacle o in chunkObstacles){
			Coin[] coins = o.GetComponentsInChildren<Coin>();
			foreach(Coin c in coins){
				ObjectPoolManager.DestroyPooled(c.gameObject);
			}
			ObjectPoolManager.DestroyPooled(o.gameObject);
		}
	}
}
