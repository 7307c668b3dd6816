/*
 * Prepares one track piece and keeps it either placed in the run or parked far away. Awake repairs
 * the child hierarchy and components, and must run before Start, whose Setup caches the end
 * connector, road collider, path nodes, obstacle nodes and per-triangle road normals. A spawner
 * calls ConnectToChunk to snap the piece onto the previous piece's end connector and activate it.
 * PlayerRegisteringContact and Update then share a countdown that parks the piece again after the
 * player has stopped touching it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Chunk : MonoBehaviour {
	
	public bool showDebug;
	/// <summary>
	/// Direct children of PATH_NODES in sibling order, stored as Transforms.
	/// </summary>
	public ArrayList pathNodes;
	public Transform endConnectionNode;
	public Transform roadCollision;
	public List<Transform> obstaclesNodes;
	public bool isActive;
	public bool hasPlayerRegistered;
	private PhysicMaterial pMaterial;
	public bool isOkForHeadStart;
	/// <summary>
	/// Seconds left before Update parks the piece. It only counts down once hasPlayerRegistered is
	/// set, and each contact resets it to 5.
	/// </summary>
	public float lastPlayerContactCounter;
	/// <summary>
	/// Indexed by triangle index and kept in roadCollision's local space. cachedPos holds the
	/// matching triangle centres.
	/// </summary>
	public Vector3[] cachedNormals;
	public Vector3[] cachedPos;

	private void Awake() {
		CheckSetup();
	}

	private void Start() {
		Setup();
		Deactivate();
	}

	public void Setup() {
		endConnectionNode = Tools.getBoneInTransform(transform, "CONNECTOR_END");
		roadCollision = Tools.getBoneInTransform(transform, "COLLISION_FLOOR");
		LoadPathNodes();
		RegisterObstacleNodes();
		CalculateNormalsForRoad();
		isActive = false;
	}

	/// <summary>
	/// During a head start only pieces flagged isOkForHeadStart qualify. With no manager, no player
	/// or no head start, every piece qualifies.
	/// </summary>
	public bool isValidForSituation() {
		if (GameManager.instance != null && GameManager.instance.player != null && GameManager.instance.player.headStartOccuring) {
			return isOkForHeadStart;
		}

		return true;
	}

	/// <summary>
	/// Names are three-digit, zero-padded and start at 001, and scanning stops at the first gap.
	/// With 001 to 012 present, the first loop adds 001 to 009 and ends with nodeNumber at 10. The
	/// second loop adds 010 to 012 and stops at 13, so the third loop is skipped.
	/// </summary>
	private void RegisterObstacleNodes() {
		obstaclesNodes = new List<Transform>();
		int nodeNumber = 1;
		while (nodeNumber < 10 && transform.Find("CONNECTOR_START/NODE_OBSTACLE00" + nodeNumber) != null) {
			obstaclesNodes.Add(transform.Find("CONNECTOR_START/NODE_OBSTACLE00" + nodeNumber));
			nodeNumber++;
		}

		if (nodeNumber == 10) {
			while (nodeNumber < 100 && transform.Find("CONNECTOR_START/NODE_OBSTACLE0" + nodeNumber) != null) {
				obstaclesNodes.Add(transform.Find("CONNECTOR_START/NODE_OBSTACLE0" + nodeNumber));
				nodeNumber++;
			}
		}

		if (nodeNumber == 100) {
			while (nodeNumber < 1000 && transform.Find("CONNECTOR_START/NODE_OBSTACLE" + nodeNumber) != null) {
				obstaclesNodes.Add(transform.Find("CONNECTOR_START/NODE_OBSTACLE" + nodeNumber));
				nodeNumber++;
			}
		}
	}

	/// <summary>
	/// Starts the piece parked at x = -5000 with a 180° yaw, then forces the expected parent and
	/// exact component set onto each named child. Setup runs later and depends on these names.
	/// </summary>
	private void CheckSetup() {
		transform.localPosition = new Vector3(-5000f, 0f, 0f);
		transform.localEulerAngles = new Vector3(0f, 180f, 0f);
		// Assigned to every MeshCollider under the piece at the end of this method.
		pMaterial = (PhysicMaterial)Resources.Load("Physics/Track");
		transform.tag = "Chunk";
		CheckErrorInChunk("CONNECTOR_START", string.Empty);
		CheckErrorInChunk("COINSET1", "CONNECTOR_START");
		CheckErrorInChunk("COINSET2", "CONNECTOR_START");
		CheckErrorInChunk("COINSET3", "CONNECTOR_START");
		CheckErrorInChunk("COLLISION_FLOOR", "CONNECTOR_START", "MeshFilter", "MeshRenderer", "MeshCollider");
		Tools.getBoneInTransform(transform, "COLLISION_FLOOR").tag = "Road";
		CheckErrorInChunk("COLLISION_WALLS", "CONNECTOR_START", "MeshFilter", "MeshRenderer", "MeshCollider");
		Tools.getBoneInTransform(transform, "COLLISION_WALLS").tag = "Wall";
		CheckErrorInChunk("CONNECTOR_END", "CONNECTOR_START");
		CheckErrorInChunk("COLLISION_OUTOFBOUNDS", "CONNECTOR_START", "MeshFilter", "MeshCollider", "OutOfBounds");
		Transform additiveObjects = Tools.getBoneInTransform(transform, "additive_objects");
		if (additiveObjects != null) {
			additiveObjects.GetComponent<MeshRenderer>().material.shader = Shader.Find("Custom/CustomAdditive");
		}

		// PATH_NODES is created empty when absent, so the check below and LoadPathNodes always
		// find it if CONNECTOR_START exists.
		if (transform.Find("CONNECTOR_START/PATH_NODES") == null) {
			GameObject pathNodesObject = new GameObject();
			pathNodesObject.name = "PATH_NODES";
			pathNodesObject.transform.parent = transform.Find("CONNECTOR_START");
			pathNodesObject.transform.localPosition = Vector3.zero;
			pathNodesObject.transform.localEulerAngles = Vector3.zero;
			pathNodesObject.transform.localScale = Vector3.one;
		}

		CheckErrorInChunk("PATH_NODES", "CONNECTOR_START");
		// Uses the same 001–999 gap-terminated numbering as RegisterObstacleNodes.
		// CheckCorkScrewRightPathNodes is only reached for 010 and above, so nodes 001 to 009 are
		// never repositioned.
		int nodeNumber = 1;
		while (nodeNumber < 10 && Tools.getBoneInTransform(transform, "NODE00" + nodeNumber) != null) {
			CheckErrorInChunk("NODE00" + nodeNumber, "PATH_NODES");
			nodeNumber++;
		}

		if (nodeNumber == 10) {
			while (nodeNumber < 100 && Tools.getBoneInTransform(transform, "NODE0" + nodeNumber) != null) {
				CheckErrorInChunk("NODE0" + nodeNumber, "PATH_NODES");
				CheckCorkScrewRightPathNodes("NODE0" + nodeNumber);
				nodeNumber++;
			}
		}

		if (nodeNumber == 100) {
			while (nodeNumber < 1000 && Tools.getBoneInTransform(transform, "NODE" + nodeNumber) != null) {
				CheckErrorInChunk("NODE" + nodeNumber, "PATH_NODES");
				CheckCorkScrewRightPathNodes("NODE" + nodeNumber);
				nodeNumber++;
			}
		}

		CheckErrorInChunk(transform.name, "CONNECTOR_START", "MeshFilter", "MeshRenderer");
		// Collision meshes keep the track physics material but are drawn only when the collider
		// sits on the object named like the piece itself.
		foreach (MeshCollider meshCollider in GetComponentsInChildren<MeshCollider>()) {
			meshCollider.material = pMaterial;
			if (meshCollider.name != transform.name && meshCollider.GetComponent<MeshRenderer>() != null) {
				meshCollider.GetComponent<MeshRenderer>().enabled = false;
			}
		}
	}

	/// <summary>
	/// Only affects a piece named road_corkscrew_right. It overwrites the local positions of path
	/// nodes NODE010 to NODE029 with fixed values, and any other name falls through the switch
	/// unchanged.
	/// </summary>
	private void CheckCorkScrewRightPathNodes(string nameNode) {
		if (transform.name != "road_corkscrew_right") {
			return;
		}

		Transform node;
		switch (nameNode) {
			case "NODE010":
				node = Tools.getBoneInTransform(transform, nameNode);
				node.localPosition = new Vector3(0.862f, 307.652f, -0.012f);
				break;
			case "NODE011":
				node = Tools.getBoneInTransform(transform, nameNode);
				node.localPosition = new Vector3(2.16f, 341.836f, -0.0135f);
				break;
			case "NODE012":
				node = Tools.getBoneInTransform(transform, nameNode);
				node.localPosition = new Vector3(3.182f, 376.02f, -0.015f);
				break;
			case "NODE013":
				node = Tools.getBoneInTransform(transform, nameNode);
				node.localPosition = new Vector3(5.289f, 410.2039f, 0.429f);
				break;
			case "NODE014":
				node = Tools.getBoneInTransform(transform, nameNode);
				node.localPosition = new Vector3(7.268f, 444.388f, 1.249f);
				break;
			case "NODE015":
				node = Tools.getBoneInTransform(transform, nameNode);
				node.localPosition = new Vector3(8.714f, 478.087f, 3.117f);
				break;
			case "NODE016":
				node = Tools.getBoneInTransform(transform, nameNode);
				node.localPosition = new Vector3(11.661f, 511.514f, 6.193f);
				break;
			case "NODE017":
				node = Tools.getBoneInTransform(transform, nameNode);
				node.localPosition = new Vector3(15.157f, 544.881f, 10.438f);
				break;
			case "NODE018":
				node = Tools.getBoneInTransform(transform, nameNode);
				node.localPosition = new Vector3(20.177f, 577.933f, 16.637f);
				break;
			case "NODE019":
				node = Tools.getBoneInTransform(transform, nameNode);
				node.localPosition = new Vector3(24.078f, 611.111f, 23.557f);
				break;
			case "NODE020":
				node = Tools.getBoneInTransform(transform, nameNode);
				node.localPosition = new Vector3(26.257f, 644.831f, 28.665f);
				break;
			case "NODE021":
				node = Tools.getBoneInTransform(transform, nameNode);
				node.localPosition = new Vector3(27.649f, 678.21f, 36.445f);
				break;
			case "NODE022":
				node = Tools.getBoneInTransform(transform, nameNode);
				node.localPosition = new Vector3(27.45f, 712.073f, 41.216f);
				break;
			case "NODE023":
				node = Tools.getBoneInTransform(transform, nameNode);
				node.localPosition = new Vector3(25.641f, 746.073f, 44.484f);
				break;
			case "NODE024":
				node = Tools.getBoneInTransform(transform, nameNode);
				node.localPosition = new Vector3(22.969f, 779.922f, 48.205f);
				break;
			case "NODE025":
				node = Tools.getBoneInTransform(transform, nameNode);
				node.localPosition = new Vector3(19.214f, 813.679f, 52.008f);
				break;
			case "NODE026":
				node = Tools.getBoneInTransform(transform, nameNode);
				node.localPosition = new Vector3(15.283f, 847.482f, 55.458f);
				break;
			case "NODE027":
				node = Tools.getBoneInTransform(transform, nameNode);
				node.localPosition = new Vector3(10.744f, 881.276f, 58.531f);
				break;
			case "NODE028":
				node = Tools.getBoneInTransform(transform, nameNode);
				node.localPosition = new Vector3(8.36f, 915.517f, 60.264f);
				break;
			case "NODE029":
				node = Tools.getBoneInTransform(transform, nameNode);
				node.localPosition = new Vector3(5.51f, 949.632f, 62.004f);
				break;
		}
	}

	/// <summary>
	/// Returns early when the named object is missing. An empty parent means the object must sit
	/// directly under the root. Otherwise it is moved under the named parent when its current
	/// parent has another name and that parent can be found. Logging and pausing happen only with
	/// showDebug.
	/// </summary>
	private void CheckErrorInChunk(string name, string parent, params string[] components) {
		Transform bone = Tools.getBoneInTransform(transform, name);
		if (bone == null) {
			if (showDebug) {
				Debug.LogError(transform.name + ": Cannot find bone: " + name);
			}

			if (showDebug) {
				Debug.Break();
			}

			return;
		} else if (parent == string.Empty) {
			if (bone.parent != transform) {
				if (showDebug) {
					Debug.LogWarning(transform.name + ": Changing the parent of " + name + " to the root transform.");
				}

				bone.parent = transform;
			}
		} else if (bone.parent == null || bone.parent.name != parent) {
			Transform parentBone = Tools.getBoneInTransform(transform, parent);
			if (parentBone == null) {
				if (showDebug) {
					Debug.LogError(transform.name + ": Cannot find parent for " + name + " named: " + parent);
				}

				if (showDebug) {
					Debug.Break();
				}
			} else {
				if (showDebug) {
					Debug.LogWarning(transform.name + ": Changing the parent of " + name + " to " + parent + ".");
				}

				bone.parent = parentBone;
			}
		}

		// Leaves the object with exactly the listed component types plus Transform, with types
		// matched by their short type name.
		Component[] existingComponents = bone.GetComponents<Component>();
		List<string> presentTypes = new List<string>();
		List<string> listedTypes = new List<string>();
		if (components.Length != existingComponents.Length && showDebug) {
			Debug.LogWarning(transform.name + ": " + name + " does not have the right amount of components.  Readjusting...");
		}

		foreach (Component component in existingComponents) {
			presentTypes.Add(component.GetType().Name);
		}

		foreach (string typeName in components) {
			listedTypes.Add(typeName);
		}

		// Types present but not listed, together with types listed but absent. Example: present
		// {Transform, MeshFilter, BoxCollider} and listed {MeshFilter, MeshCollider} give
		// {Transform, BoxCollider, MeshCollider}. Transform is dropped, BoxCollider is destroyed
		// below, and MeshCollider is skipped because GetComponent finds none.
		List<string> mismatchedTypes = Except(presentTypes, listedTypes);
		if (mismatchedTypes.Contains("Transform")) {
			mismatchedTypes.Remove("Transform");
		}

		foreach (string typeName in mismatchedTypes) {
			if (bone.GetComponent(typeName) != null) {
				if (showDebug) {
					Debug.LogWarning(transform.name + ": Removing the " + typeName + " component from " + name + " because it is unused.");
				}

				UnityEngine.Object.Destroy(bone.GetComponent(typeName));
			}
		}

		// Adding iterates the listed types rather than the difference, so anything listed but
		// absent is added by name.
		foreach (string typeName in listedTypes) {
			if (bone.GetComponent(typeName) == null) {
				if (showDebug) {
					Debug.LogWarning(transform.name + ": Adding the " + typeName + " component to " + name + " because it is missing.");
				}

				bone.gameObject.AddComponent(typeName);
			}
		}
	}

	/// <summary>
	/// Symmetric difference without duplicates: items of A not in B come first, followed by items
	/// of B not in A, each kept in first-seen order.
	/// </summary>
	public List<string> Except(List<string> A, List<string> B) {
		List<string> result = new List<string>();
		foreach (string item in A) {
			if (!B.Contains(item) && !result.Contains(item)) {
				result.Add(item);
			}
		}

		foreach (string item in B) {
			if (!A.Contains(item) && !result.Contains(item)) {
				result.Add(item);
			}
		}

		return result;
	}

	public void LoadPathNodes() {
		Transform pathNodesParent = Tools.getBoneInTransform(transform, "PATH_NODES");
		pathNodes = new ArrayList();
		// Iterating a Transform visits only its direct children, in hierarchy order, not name
		// order.
		foreach (Transform node in pathNodesParent) {
			pathNodes.Add(node);
		}
	}

	/// <summary>
	/// Places this piece at the previous piece's end connector. Its yaw is the previous piece's
	/// world Euler angles with the connector's local z rotation added to y. Example: previous yaw
	/// 90° and connector z 30° give yaw 120°. A null argument places the piece at the world origin.
	/// </summary>
	public void ConnectToChunk(Transform chunkToConnectTo) {
		if (chunkToConnectTo != null) {
			Transform connector = chunkToConnectTo.GetComponent<Chunk>().endConnectionNode;
			transform.position = connector.position;
			Vector3 eulerAngles = chunkToConnectTo.eulerAngles;
			eulerAngles.y += connector.localEulerAngles.z;
			transform.eulerAngles = eulerAngles;
		} else {
			transform.position = Vector3.zero;
		}

		Activate();
	}

	/// <summary>
	/// Reads the connector's grandparent name. Only road_right_down gets a z of -0.9, and every
	/// other piece returns zero except y, which carries the connector's local z angle.
	/// </summary>
	private Vector3 ModByChunk(Transform connectionNode) {
		string pieceName = connectionNode.parent.parent.name;
		Vector3 mod = Vector3.zero;
		if (pieceName == "road_right_down") {
			mod.Set(0f, connectionNode.localRotation.eulerAngles.z, -0.9f);
			return mod;
		}

		mod.Set(0f, connectionNode.localRotation.eulerAngles.z, 0f);
		return mod;
	}

	public void Activate() {
		isActive = true;
		hasPlayerRegistered = false;
		// Update only counts down after hasPlayerRegistered is set, so this value is replaced by 5
		// on the first contact before it is ever decremented.
		lastPlayerContactCounter = 2f;
	}

	public void Deactivate() {
		isActive = false;
		// Parked far from the play area rather than disabled, so it keeps running Update.
		transform.position = new Vector3(-1000000f, -1000000f, -1000000f);
	}

	public void Update() {
		// While the player is dead no countdown runs, so the pieces around the player stay in
		// place.
		if (GameManager.instance.player.state == GyroManager.GyroState.Dead) {
			return;
		}

		// A piece the player never touches is never parked by this check. Time comes from
		// GameManager.GetDelta, not directly from Unity's frame time.
		if (isActive && hasPlayerRegistered) {
			lastPlayerContactCounter -= GameManager.GetDelta();
			if (lastPlayerContactCounter < 0f) {
				Deactivate();
			}
		}
	}

	public void PlayerRegisteringContact(GameObject PlayerGyro) {
		lastPlayerContactCounter = 5f;
		hasPlayerRegistered = true;
	}

	/// <summary>
	/// White rays are 5 units long and start from each cached triangle centre along its normal,
	/// converted to world space. Red spheres mark the path nodes.
	/// </summary>
	public void OnDrawGizmos() {
		Gizmos.color = Color.white;
		for (int i = 0; i < cachedNormals.Length; i++) {
			Gizmos.DrawRay(roadCollision.TransformPoint(cachedPos[i]), roadCollision.TransformDirection(cachedNormals[i] * 5f));
		}

		Gizmos.color = Color.red;
		if (pathNodes != null) {
			for (int j = 0; j < pathNodes.Count; j++) {
				Transform node = (Transform)pathNodes[j];
				Gizmos.DrawSphere(node.position, 1f);
			}
		}
	}

	/// <summary>
	/// Entry i holds the averaged vertex normal and the centroid of triangle i, one entry for each
	/// whole triangle. Example: 4 shared vertices and 2 triangles (6 indices) fill entries 0 and 1.
	/// </summary>
	public void CalculateNormalsForRoad() {
		MeshCollider meshCollider = (MeshCollider)roadCollision.collider;
		roadCollision.tag = "Road";
		Mesh sharedMesh = meshCollider.sharedMesh;
		Vector3[] normals = sharedMesh.normals;
		int[] triangles = sharedMesh.triangles;
		Vector3[] vertices = sharedMesh.vertices;
		cachedNormals = new Vector3[triangles.Length / 3];
		cachedPos = new Vector3[triangles.Length / 3];
		for (int i = 0; i < cachedNormals.Length; i++) {
			Vector3 normalA = normals[triangles[i * 3]];
			Vector3 normalB = normals[triangles[i * 3 + 1]];
			Vector3 normalC = normals[triangles[i * 3 + 2]];
			Vector3 averageNormal = (normalA + normalB + normalC) / 3f;
			Vector3 vertexA = vertices[triangles[i * 3]];
			Vector3 vertexB = vertices[triangles[i * 3 + 1]];
			Vector3 vertexC = vertices[triangles[i * 3 + 2]];
			Vector3 center = (vertexA + vertexB + vertexC) / 3f;
			cachedNormals[i] = averageNormal;
			cachedPos[i] = center;
		}
	}

	/// <summary>
	/// The index is a triangle index. Any index at or beyond the cache length yields world up.
	/// </summary>
	public Vector3 GetNormalFromTriangleIndex(int index) {
		if (index >= cachedNormals.Length) {
			return Vector3.up;
		}

		return roadCollision.TransformDirection(cachedNormals[index]);
	}
}
