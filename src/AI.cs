/*
 * Drives a computer-controlled rider along pathfinding nodes supplied by ChunkManager. Each frame
 * it steers toward the current node and asks for the next one once it is close or has started
 * moving away from it. If no node can be found, it kills the rider. Two forward trigger boxes
 * built at start report walls and obstacles through RegisterTrigger events, and these set
 * priorityAction. Distance properties compare the rider with the player's root and front-lights
 * bone to tell whether it is ahead. trans is cached in Start, which Unity runs before the first
 * Update.
 */
using UnityEngine;

public class AI : InputController {
    /// <summary>
    /// Written by the sensor handlers below. Wall values overrule obstacle values, and obstacle
    /// values are only written while it is None.
    /// </summary>
    public TurnPriority priorityAction;

    Transform trans;

    /// <summary>
    /// Distance to the current node from the previous frame. 0 means nothing has been measured for
    /// this node yet.
    /// </summary>
    float distToTarget;
    public Transform target;

    [HideInInspector] public BoxCollider leftSensor;
    [HideInInspector] public BoxCollider rightSensor;
    public Vector3 directionTowardsTarget;
    public bool leftDetection, rightDetection, backwards;
    /// <summary>
    /// Distance from this rider to the player's root, or 0 when no player was found in Start.
    /// </summary>
    public float distanceDiff {
        get {
            if (mainPlayer) {
                return Mathf.Abs(Vector3.Distance(transform.position, mainPlayer.position));
            }
            return 0;
        }
    }
    float distanceDiffFront {
        get {
            if (mainPlayerFront) {
                return Mathf.Abs(Vector3.Distance(transform.position, mainPlayerFront.position));
            }
            return 0;
        }
    }
    /// <summary>
    /// True unless the player's front-lights bone is farther away than the player's root, so a
    /// rider in front of the player gets true. With no player both distances are 0 and the result
    /// is true.
    /// </summary>
    public bool isAhead {
        get {
            if (distanceDiffFront > distanceDiff) {
                return false;
            }
            return true;
        }
    }
    public Transform mainPlayer, mainPlayerFront;

    float destinationAngle;
    /// <summary>
    /// Within this distance the current node counts as reached and the next one is requested.
    /// </summary>
    float distToFindNewNodeAt = 20;

    public override void Start() {
        base.Start();

        trans = transform;

        // Location
        if (GameObject.FindGameObjectWithTag("Player") != null) {
            mainPlayer = GameManager.instance.player.transform;
            mainPlayerFront = Tools.getBoneInTransform(mainPlayer, "front_lights");
        } else {
            Debug.LogWarning("can't find player");
        }
        Setup();
    }

    void Setup() {
        // Left Sensor
        GameObject leftObj = new GameObject("leftSensor", typeof(BoxCollider), typeof(RegisterTrigger), typeof(MeshRenderer));
        // Right Sensor
        GameObject rightObj = new GameObject("rightSensor", typeof(BoxCollider), typeof(RegisterTrigger), typeof(MeshRenderer));

        leftObj.tag = rightObj.tag = "Sensor";

        leftSensor = leftObj.GetComponent<BoxCollider>();
        rightSensor = rightObj.GetComponent<BoxCollider>();

        leftObj.transform.parent = transform;
        rightObj.transform.parent = transform;

        // Each sensor sits 2 units to its side and 2.5 up, yawed 2.5 degrees outward. With center
        // z 20 and depth 40, each box covers from the sensor origin to 40 units ahead.
        leftObj.transform.localPosition = new Vector3(-2, 2.5f, 0);
        leftObj.transform.localEulerAngles = new Vector3(0, -2.5f, 0);
        rightObj.transform.localPosition = new Vector3(2, 2.5f, 0);
        rightObj.transform.localEulerAngles = new Vector3(0, 2.5f, 0);

        leftSensor.isTrigger = true;
        rightSensor.isTrigger = true;
        leftSensor.center = new Vector3(0, 0, 20);
        leftSensor.size = new Vector3(3, 3, 40);
        rightSensor.center = new Vector3(0, 0, 20);
        rightSensor.size = new Vector3(3, 3, 40);

        // RegisterTrigger on each child sensor forwards its trigger callbacks to the handlers in
        // this class, tagged with the sensor that fired.
        leftObj.GetComponent<RegisterTrigger>().controller = this;
        rightObj.GetComponent<RegisterTrigger>().controller = this;
        foreach (RegisterTrigger rt in new RegisterTrigger[] { leftObj.GetComponent<RegisterTrigger>(), rightObj.GetComponent<RegisterTrigger>() }) {
            rt.TriggerEnter += OnTriggerEnterFake;
            rt.TriggerStay += OnTriggerStayFake;
            rt.TriggerExit += OnTriggerExitFake;
        }
    }

    void Update() {
        // A dead rider neither steers nor searches for nodes.
        if (gyroManager.state == GyroManager.GyroState.Dead) {
            return;
        }
        if (target != null) {
            directionTowardsTarget = (target.position - trans.position).normalized;
            // Turn size grows with how far off-axis the node is: a cross-product y of 0.25 gives
            // 0.003, 0.5 gives 0.006, and the maximum 1 gives 0.012. The sign follows the side the
            // node is on.
            float angle = 0.003f;
            if (Vector3.Cross(trans.forward, directionTowardsTarget).y < 0) {
                angle *= -1;
            }
            angle *= Mathf.Abs(Vector3.Cross(trans.forward, directionTowardsTarget).y / 0.25f);
            // Eases toward the new angle: with a delta of 0.02, t is 0.4, so 40 percent of the gap
            // closes each frame. Lerp clamps t, so a delta of 0.05 or more jumps straight to the
            // target.
            destinationAngle = Mathf.Lerp(destinationAngle, angle, GameManager.GetDelta() * 20);
            // When the rider is upside down its local left and right swap, so the steer direction
            // is flipped for the turn, not in the smoothed angle.
            float steerAngle = destinationAngle;
            if (transform.up.y < 0) {
                steerAngle *= -1;
            }
            Turn(steerAngle);
            float lastDist = distToTarget;
            distToTarget = Vector3.Distance(trans.position, target.position);
            // With no earlier measurement, lastDist is faked as one unit farther so the
            // moving-away test below cannot fire on the first frame for a node.
            if (lastDist == 0) {
                lastDist = distToTarget + 1;
            }
            // Advances when the rider got farther from the node than last frame (it passed or
            // missed it) or came within 20 units of it.
            if (lastDist < distToTarget || distToTarget < distToFindNewNodeAt) {
                target = ChunkManager.instance.GetNextPathfindNode(trans, target);
                if (target) {
                    // Clears the stored distance so the next frame does not compare the new node
                    // with the old node's distance.
                    distToTarget = 0;
                }
            }
        } else {
            // With no current node, falls back to the nearest one. If none exists the rider cannot
            // continue and is killed.
            target = ChunkManager.instance.GetNearestPathfindNode(transform, target);
            if (!target) {
                gyroManager.Die();
            }
        }
    }

    void OnTriggerEnterFake(Object[] info) {
        // info[0] is the sensor transform that fired and info[1] is the collider it touched. Other
        // lengths are ignored. Objects whose names start with obstacle_ramp are not treated as
        // obstacles.
        if (info.Length == 2) {
            Collider col = (Collider) info[1];
            Transform sensor = (Transform) info[0];
            if (col.tag == "Wall") {
                // A wall seen by one side is not overwritten by the other side's wall, so the
                // first wall side to register keeps priority.
                if (sensor == leftSensor.transform && priorityAction != TurnPriority.RightWall) {
                    priorityAction = TurnPriority.LeftWall;
                } else if (sensor == rightSensor.transform && priorityAction != TurnPriority.LeftWall) {
                    priorityAction = TurnPriority.RightWall;
                }
            } else if (col.tag == "Obstacle" && !col.name.StartsWith("obstacle_ramp") && priorityAction == TurnPriority.None) {
                // Handling obstacles
                if (sensor == leftSensor.transform) {
                    priorityAction = TurnPriority.LeftObstacle;
                } else if (sensor == rightSensor.transform) {
                    priorityAction = TurnPriority.RightObstacle;
                }
            }
        }
    }
    /// <summary>
    /// Repeats the enter logic each physics step. An obstacle-based priority is therefore raised to
    /// a wall priority while a wall stays inside a sensor.
    /// </summary>
    void OnTriggerStayFake(Object[] info) {
        if (info.Length == 2) {
            Collider col = (Collider) info[1];
            Transform sensor = (Transform) info[0];
            if (col.tag == "Wall") {
                if (sensor == leftSensor.transform && priorityAction != TurnPriority.RightWall) {
                    priorityAction = TurnPriority.LeftWall;
                } else if (sensor == rightSensor.transform && priorityAction != TurnPriority.LeftWall) {
                    priorityAction = TurnPriority.RightWall;
                }
            } else if (col.tag == "Obstacle" && !col.name.StartsWith("obstacle_ramp") && priorityAction == TurnPriority.None) {
                // Handling obstacles
                if (sensor == leftSensor.transform) {
                    priorityAction = TurnPriority.LeftObstacle;
                } else if (sensor == rightSensor.transform) {
                    priorityAction = TurnPriority.RightObstacle;
                }
            }
        }
    }
    /// <summary>
    /// Exit events are received but change nothing.
    /// </summary>
    void OnTriggerExitFake(Object[] info) {

    }

    /// <summary>
    /// Which side triggered a sensor and whether it was a wall or an obstacle.
    /// </summary>
    public enum TurnPriority {
        None, LeftWall, RightWall, LeftObstacle, RightObstacle
    }
}
