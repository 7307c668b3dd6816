/*
 * Drives the main camera by copying the registered target's position each LateUpdate and easing
 * toward its rotation, adding random jitter while a shake decays. Update separately eases the
 * field of view toward a boost or normal value. OnDeath stops both updates and stashes the target,
 * and ResetCamera restores it. Awake publishes a static instance so other code can call Shake,
 * BoostEffect and TogglePause.
 */
using UnityEngine;
using System;
using System.Timers;

public class CameraManager : MonoBehaviour {
    public static CameraManager instance;
    public Transform cameraTransform;
    private bool _stopCamera = false;
    private Camera cam;

    public CameraBlur blurCam;
    public Transform coinCollector;
    
    public Transform targetTransform;
    public Transform savedTargetTransform;
    public Vector3 targetPosition;
    public Quaternion targetRotation;

    public float followSpeed = 1.0f;
    public float turnSpeed = 1.0f;

    private float shakeIntensity = 0.0f;
    private float shakeDecay = 0.0f;
    private float nonBoostFOV = 70;
    private float boostFOV = 120;
    private bool _boostEffect = false;

    void Awake( ) {
        instance = this;
        cameraTransform = this.transform;
        cam = this.camera;
        GameObject blurCameraObj = GameObject.FindGameObjectWithTag( "BlurController" );
        if( blurCameraObj ) {
            blurCam = blurCameraObj.GetComponent<CameraBlur>();
        }
    }

    void Start( ) { 
        coinCollector = Tools.getBoneInTransform(transform, "CoinCollection");
    }

    void LateUpdate( ) {
        // While stopped, the coin marker pinning at the end of this method is skipped too.
        if( _stopCamera ) {
            return;
        }
        if(targetTransform != null) {
            targetPosition = targetTransform.position;
            targetRotation = targetTransform.rotation;
            // Shake sets 0.4 with a decay of 0.02 per call, so jitter lasts about 20 LateUpdate
            // calls whatever the frame time.
            if (shakeIntensity > 0) {
                // Position is not smoothed, so the offset of up to shakeIntensity units lands
                // directly on the camera.
                targetPosition = targetPosition + UnityEngine.Random.insideUnitSphere * shakeIntensity;
                targetRotation = new Quaternion(
                    targetRotation.x + UnityEngine.Random.Range(-shakeIntensity, shakeIntensity) * .3f,
                    targetRotation.y + UnityEngine.Random.Range(-shakeIntensity, shakeIntensity) * .3f,
                    targetRotation.z + UnityEngine.Random.Range(-shakeIntensity, shakeIntensity) * .3f,
                    targetRotation.w + UnityEngine.Random.Range(-shakeIntensity, shakeIntensity) * .3f);
                shakeIntensity -= shakeDecay;
            }
            cameraTransform.position = targetPosition;
            // Each frame rotation moves the fraction GameManager.GetDelta() * turnSpeed of the way
            // toward the target.
            cameraTransform.rotation = Quaternion.Lerp(cameraTransform.rotation, targetRotation, GameManager.GetDelta() * turnSpeed);
        }
        // Viewport x 0.025 is near the left edge and y 0.9 is 90% up, at 20 units in front of the
        // camera; this runs even with no target and needs coinCollector found in Start.
        coinCollector.position = cam.ViewportToWorldPoint(new Vector3(0.025f, 0.9f, 20));
    }

    public void Shake( ) {
        shakeIntensity = 0.4f;
        shakeDecay = 0.02f;
    }

    /// <summary>
    /// Snapping skips the eased sweep from the old rotation, and a null target leaves the camera
    /// where it is.
    /// </summary>
    public void RegisterTarget( Transform target, bool snapToTarget ) {
        this.targetTransform = target;
        if( targetTransform != null && snapToTarget ) {
            cameraTransform.position = targetTransform.position;
            cameraTransform.rotation = targetTransform.rotation;
        }
    }

    private void Update() {
        if( _stopCamera ) {
            return;
        }
        // The view widens quickly (rate 5, toward 120) and narrows slowly (rate 0.5, back to 70).
        if (_boostEffect) {
            this.camera.fieldOfView = Mathf.Lerp(this.camera.fieldOfView, boostFOV, GameManager.GetDelta() * 5);
        } else {
            this.camera.fieldOfView = Mathf.Lerp(this.camera.fieldOfView, nonBoostFOV, GameManager.GetDelta() * .5f);
        }
    }

    public void BoostEffect() {
        _boostEffect = true;
    }

    public void BoostEffectOff() {
        _boostEffect = false;
    }

    public void OnDeath() {
        // Calling OnDeath twice would save the already cleared null, so ResetCamera would then
        // follow nothing.
        savedTargetTransform = targetTransform;
        targetTransform = null;
        _stopCamera = true;
    }

    public void ResetCamera() {
        targetTransform = savedTargetTransform;
        _stopCamera = false;
    }

    /// <summary>
    /// A true onoff deactivates the blur object and false reactivates it; without a
    /// BlurController-tagged object found in Awake nothing happens.
    /// </summary>
    public void TogglePause(bool onoff) {
        if( blurCam ) {
            if( onoff ) {
                blurCam.gameObject.active = false;
            } else {
                blurCam.gameObject.active = true;
            }
        }
    }
}
