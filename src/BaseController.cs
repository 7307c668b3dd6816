/*
 * Base for the gyro's controllers: Awake finds the GyroManager under the same root, and Update
 * copies its state every frame.
 */
using UnityEngine;

public class BaseController : MonoBehaviour {

    [HideInInspector]
    public GyroManager gyroManager;

    [HideInInspector]
    public GyroManager.GyroState state;

    public virtual void Awake() {
        gyroManager = transform.root.GetComponentInChildren<GyroManager>();
    }

    public virtual void Update() {
        state = gyroManager.state;

        if(state == GyroManager.GyroState.Dead) return;

    }
}
