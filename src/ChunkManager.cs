/*
 * Keeps a chain of road chunks ahead of the player, drawn from a pool of this object's child
 * transforms, and keeps an ordered list of their path nodes for pathfinding queries. Each frame,
 * unless the player is dead, chunks whose Chunk script reports inactive are torn down and parked
 * far away, and a new one is spawned when one or none remain active. A spawned chunk is connected
 * to the last active chunk, gets either coins or an obstacle, and has its path nodes appended to
 * nodesInOrder. Nodes leave that list when passed or when their chunk is torn down.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class ChunkManager : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake so other scripts can reach this manager from their own Start or Update.
    /// </summary>
    public static ChunkManager instance;

    /// <summary>
    /// The pool of every direct child transform, reshuffled before each spawn.
    /// </summary>
    public ArrayList chunks;
    /// <summary>
    /// Holds chunks in spawn order; the last entry is the one the next spawned chunk connects to.
    /// </summary>
    public ArrayList activeChunks;
    /// <summary>
    /// Holds the path nodes of spawned chunks, grouped by chunk in spawn order, so index order
    /// follows the road.
    /// </summary>
    public ArrayList nodesInOrder;

    public int currentNodeIndex;
    public Transform[] nodesInInspector;

    /// <summary>
    /// Chunks are only removed from activeChunks after its loop ends, because changing an ArrayList
    /// while a foreach walks it throws InvalidOperationException.
    /// </summary>
    ArrayList chunksToRemove = new ArrayList();

    public bool hasLoadedStarter;
    /// <summary>
    /// When not empty, this must be the name of a child in the pool, and that child is tried first
    /// on the first spawn.
    /// </summary>
    public string startChunk;

	void Awake () {
        instance = this;
	}
	
	void Start () {
        chunks = new ArrayList();
        // Iterating a Transform yields only its direct children.
        foreach (Transform chunk in transform)
        {
            chunks.Add(chunk);
        }

        activeChunks = new ArrayList();
        nodesInOrder = new ArrayList();
	}
	
	void Update () {
	    // While the player is dead, nothing is torn down or spawned, and the inspector copy is not
	    // refreshed.
	    if(GameManager.instance.player.state == GyroManager.GyroState.Dead){
            return;
        }
	    UpdateLists();
        SpawnNewChunkIfNeeded();

        // ToArray with a type returns an Array, which is then cast to Transform[].
        nodesInInspector = (Transform[])nodesInOrder.ToArray(typeof(Transform));
	}

    public void UpdateLists()
    {
        foreach (Transform chunk in activeChunks)
        {
            Chunk chunkScript = chunk.GetComponent<Chunk>();

            if (!chunkScript.isActive)
            {
                chunksToRemove.Add(chunk);
                DeactivateChunk(chunkScript);
            }
        }

        foreach (Transform chunk in chunksToRemove)
        {
            activeChunks.Remove(chunk);
        }

        chunksToRemove.Clear();
    }

    public void ClearAllChunks()
    {
        // Tears down chunks whose flag is still set, but leaves their entries in activeChunks and
        // their isActive flags as they are.
        foreach (Transform chunk in activeChunks)
        {
            Chunk chunkScript = chunk.GetComponent<Chunk>();
            if (chunkScript.isActive)
            {
                DeactivateChunk(chunkScript);
            }
        }
    }

    public void DeactivateChunk(Chunk chunk)
    {
        CoinManager.instance.DePopulateCoinsAndPowerups(chunk.transform);
        ObstacleManager.instance.RemoveAllObstaclesOnChunk(chunk.transform);
        RemoveNodesFromChunk(chunk);
        // The chunk is moved out of view rather than destroyed, so it stays in the pool for reuse.
        chunk.gameObject.transform.position = new Vector3(-1000000, -1000000, -1000000);
    }

    public void SpawnNewChunkIfNeeded()
    {
        // At most one chunk is spawned per frame, so the chain grows back by one each frame.
        if (activeChunks.Count <= 1)
        {
            SpawnNewChunk();
        }
    }

    public void SpawnNewChunk()
    {
        Tools.RandomizeArray(chunks);

        if (!hasLoadedStarter && startChunk != string.Empty) {
            hasLoadedStarter = true;
            // If no child has that name, IndexOf gives -1 and the swap below fails.
            int index = chunks.IndexOf(Tools.getBoneInTransform(transform, startChunk));
            Transform temp = (Transform)chunks [0];
            chunks[0] = chunks[index];
            chunks[index] = temp;
            Debug.Log("Loading Starter");
        }

        // Takes the first shuffled chunk that is inactive and valid. If none qualifies, nothing
        // spawns and the next frame tries again.
        foreach(Transform chunk in chunks){
            Chunk chunkScript = chunk.GetComponent<Chunk>();
            if(!chunkScript.isActive && chunkScript.isValidForSituation())
            {
                Transform prev = null;
                // The first chunk of a run connects to null.
                if(activeChunks.Count > 0){
                    prev = (Transform)activeChunks[(activeChunks.Count - 1)];
                }
                chunkScript.ConnectToChunk(prev);

                activeChunks.Add(chunk);
                
                if(CheckObstacleChunk(chunk) == false){
                    CoinManager.instance.PopulateCoins(chunk);
                } else {
                    ObstacleManager.instance.PutRandomObstacle(chunk);
                }
                
                AddNodesFromChunk(chunkScript);
                
                break;
            }
        }
    }
    /// <summary>
    /// Returns false for the eleven listed names, and true for any other name.
    /// </summary>
    public bool CheckObstacleChunk(Transform chunk)
    {
        switch (chunk.name)
        {
            case "road_loop_right":
                return false;
            case "road_loop_left":
                return false;
            case "road_right_down":
                return false;
            case "road_left_down":
                return false;

            case "road_corkscrew_left":
                return false;
            case "road_corkscrew_right":
                return false;
            case "road_straight_ramp":
                return false;

            case "road_straight_nowalls_left":
                return false;
            case "road_straight_nowalls_right":
                return false;
            case "road_right_sharp":
                return false;
            case "road_left_sharp":
                return false;
        }

        return true;
    }

    public void AddNodesFromChunk(Chunk chunkScript)
    {
        nodesInOrder.AddRange(chunkScript.pathNodes);
    }

    public void RemoveNodesFromChunk(Chunk chunkScript)
    {
        foreach(Transform node in chunkScript.pathNodes)
        {
            if(nodesInOrder.Contains(node))
            {
                nodesInOrder.Remove(node);
            }
        }
    }

    /// <summary>
    /// Returns the node it was given, whether or not it was in the list.
    /// </summary>
    public Transform PassedNode(Transform node)
    {
        if (nodesInOrder.Contains(node))
        {
            nodesInOrder.Remove(node);
        }
        else
        {
            Debug.LogError("This passed node does not exist.");
        }

        return node;
    }

    /// <summary>
    /// Returns the live list rather than a copy, so callers see later spawns and removals.
    /// </summary>
    public ArrayList GetAllPathfindingNodes()
    {
        return nodesInOrder;
    }

    /// <summary>
    /// For a known node, scans forward from it, including itself, and returns the first node
    /// farther than the fog end from the camera, or null. Otherwise it scans backward from the end.
    /// With distances 10, 200, 300 and a fog end of 150, indices 2 and 1 become candidates, index 0
    /// stops the scan, and index 1 is returned.
    /// </summary>
    public Transform GetNextPathfindNodeInFog(Transform pathFindingTransform, Transform currentPathNode) 
    {
        int nodeIndex = 0;
        if(currentPathNode != null && nodesInOrder.Contains(currentPathNode))
        {
            nodeIndex = nodesInOrder.IndexOf(currentPathNode);
            float fogDist = RenderSettings.fogEndDistance;
            for( ; nodeIndex < nodesInOrder.Count; nodeIndex++) {
                if(Vector3.Distance(CameraManager.instance.transform.position, ((Transform)nodesInOrder[nodeIndex]).position) > fogDist) {
                    return (Transform)nodesInOrder[nodeIndex];
                }
            }
            return null;
        } else 
        {
            nodeIndex = nodesInOrder.Count - 1;
            float fogDist = RenderSettings.fogEndDistance;
            Transform candidate = null;
            for(; nodeIndex >= 0; nodeIndex--)
            {
                if(Vector3.Distance(CameraManager.instance.transform.position, ((Transform)nodesInOrder[nodeIndex]).position) > fogDist) {
                    candidate = (Transform)nodesInOrder[nodeIndex];
                } else {
                    break;
                }
            }
            return candidate;
        }
    }

    public Transform GetNextPathfindNode(Transform pathFindingTransform, Transform currentPathNode) 
    {
        int nodeIndex = 0;
        if (GameManager.instance.player.state == GyroManager.GyroState.Dead)
        {

            return null;
        }
        if (nodesInOrder.Contains(currentPathNode))
        {
            nodeIndex = nodesInOrder.IndexOf(currentPathNode);
            // Returns null at the end of the list, which means the next chunk has not spawned yet.
            if((nodeIndex + 1) < nodesInOrder.Count && nodesInOrder[nodeIndex + 1] != null)
                return (Transform)nodesInOrder [nodeIndex + 1];
            else {
                return null;
            }

        }

        return GetNearestPathfindNode(pathFindingTransform, currentPathNode);
    }

    public Transform GetNearestPathfindNode(Transform pathFindingTransform, Transform currentPathNode)
    {
        if (GameManager.instance.player.state == GyroManager.GyroState.Dead)
        {
            return null;
        }

        Transform nextPath = null;

        // Only nodes closer than 150 units can be chosen.
        float distance, shortestDistance = 150;
        Vector3 dirToNode;
        
        foreach (Transform node in nodesInOrder){        
            if(node == currentPathNode) { continue; }
            
            distance = Vector3.Distance(node.position, pathFindingTransform.position);
            
            dirToNode = node.position - pathFindingTransform.position;
            dirToNode = dirToNode.normalized;
            
            float angle = Vector3.Angle(pathFindingTransform.forward, dirToNode);

            // Keeps the nearest node within 50 degrees of the transform's forward direction.
            if(angle < 50 && distance < shortestDistance) {
                shortestDistance = distance;
                nextPath = node;
            }
        }
        // Unity objects test false when null. With no match, the current node comes back, which
        // may itself be null.
        if (nextPath)
        {
            return nextPath;
        }
        else
        {
            return currentPathNode;
        }
    }
}
