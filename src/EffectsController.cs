/*
 * Manages a gyro's visual and sound effects. Setup spawns spark emitters on both sides and a skid
 * trail, adds light trails to model nodes, and switches all of them off. Public TurnOn and TurnOff
 * methods then toggle them. Most TurnOn methods do nothing once the state copied by
 * BaseController.Update is Dead, while the TurnOff methods always run. One-shot effects such as
 * explosion, smoke and hit flashes are instantiated, parented and mostly destroyed after a set
 * delay.
 */
using UnityEngine;
using System.Collections;

public class EffectsController : BaseController {

    public GameObject sparks;
    public GameObject trail;
    public GameObject explosion;
    public GameObject smokeEffect;
    
    public GameObject onHit;

    /// <summary>
    /// Assigned by Setup from the spawned spark objects, replacing any value set in the inspector.
    /// </summary>
    public ParticleSystem leftSpark;
    public ParticleSystem rightSpark;
    /// <summary>
    /// Also assigned by Setup: the skid trail from its prefab, and the light trails as new
    /// components.
    /// </summary>
    public TrailRenderer gyroTrail;
    public TrailRenderer leftLight;
    public TrailRenderer rightLight;

    Transform shadow;

    CameraBlur blurController;

    /// <summary>
    /// Hit effect currently alive on each side. HurtLeft and HurtRight spawn no new one until it is
    /// destroyed, 3 seconds after spawning.
    /// </summary>
    GameObject onHitEffectLeft;
    GameObject onHitEffectRight;

	void Start () {
        Setup();
	}

    // Use this for initialization
    public void Setup () {
        // Blur is looked up only for the player. If no object carries the BlurController tag,
        // blurController stays null and Boost and BoostOff skip the blur.
        if(gyroManager.isPlayer) {
            GameObject blurMachine = GameObject.FindGameObjectWithTag("BlurController");
            if(blurMachine) blurController = blurMachine.GetComponent<CameraBlur>();
        }

        //Left
        GameObject sparkleLeft = (GameObject)Instantiate(sparks, transform.position, Quaternion.identity);
        sparkleLeft.transform.parent = transform;
        // Sparks sit half a unit to each side and 2.5 up, the same height AttackController uses
        // for its hit spheres.
        sparkleLeft.transform.localPosition = new Vector3(-0.5f, 2.5f, 0);
        leftSpark = sparkleLeft.GetComponent<ParticleSystem>();

        //Right
        GameObject sparkleRight = (GameObject)Instantiate(sparks, transform.position, Quaternion.identity);
        sparkleRight.transform.parent = transform;
        sparkleRight.transform.localPosition = new Vector3(0.5f, 2.5f, 0);
        rightSpark = sparkleRight.GetComponent<ParticleSystem>();
        
        //Skid Trail
        GameObject skidTrail = (GameObject)Instantiate(trail, transform.position, Quaternion.identity);
        skidTrail.transform.parent = transform;
        skidTrail.transform.localPosition = new Vector3(0, 0, 4);
        gyroTrail = skidTrail.GetComponent<TrailRenderer>();

        //Light Trails
        leftLight = Tools.getBoneInTransform(gyroManager.modelManager.transform, "NODE_TRAIL_LEFT").gameObject.AddComponent<TrailRenderer>();
        rightLight = Tools.getBoneInTransform(gyroManager.modelManager.transform, "NODE_TRAIL_RIGHT").gameObject.AddComponent<TrailRenderer>();
        
        leftLight.time = 0.05f;
        leftLight.startWidth = 0.5f;
        leftLight.endWidth = 0.25f;
        leftLight.material = (Material)Resources.Load("Materials/Fire Smoke");

        rightLight.time = 0.05f;
        rightLight.startWidth = 0.5f;
        rightLight.endWidth = 0.25f;
        rightLight.material = (Material)Resources.Load("Materials/Fire Smoke");

        //Shadow
        shadow = transform.Find("shadow");
        
        //Turn everything off by default
        TurnOffSparks();
        // Everything starts off. The TurnOff methods ignore the Dead state, so this works in any
        // state.
        TurnOffSkid();
        TurnOffLightTrail();
	}

    /// <summary>
    /// The explosion effect lives 3 seconds and is parented to the gyro. All continuous effects and
    /// the shadow are switched off at the same time.
    /// </summary>
    public void Explode() {
        GameObject explode = (GameObject)Instantiate(explosion, transform.position, Quaternion.identity);
        explode.transform.parent = transform;
        explode.transform.localPosition = Vector3.zero;
        Destroy(explode, 3);

        TurnOffSparks();
        TurnOffSkid();
        TurnOffLightTrail();
        TurnOffShadow();
        ExplodeSoundEffect();

        if (!gyroManager.isPlayer) {
            AudioSource sound = ((GameObject)Instantiate(Resources.Load("Sounds/EnemyDeath"), transform.position, Quaternion.identity)).audio;
            // Enemy death sound pitch drops with goonType: goonType 2 gives 0.5, goonType 4 gives
            // 0.25.
            sound.pitch = 1 / (float)gyroManager.goonType;
        }
    }

    public void BombExplosion () {
        CameraManager.instance.Shake();
        GameObject effect = (GameObject)Instantiate(Resources.Load("Effects/SuperExplosion"));
        effect.transform.parent = transform;
        effect.transform.localPosition = Vector3.zero;
        effect.transform.localRotation = Quaternion.identity;
    }

    public void SmokeEffect () {
        GameObject smoke = (GameObject)Instantiate(smokeEffect, transform.position, Quaternion.identity);
        smoke.transform.parent = transform;
        smoke.transform.localPosition = new Vector3(0, 1, 0);
        // The smoke is removed after 0.9 seconds.
        Destroy(smoke, 0.9f);
    }

    public void Boost () {
        CameraManager.instance.BoostEffect();
        TurnOnLightTrail();
        gyroManager.animationController.Boost();

        if (blurController) {
            blurController.SetCameraBlur(0.75f);
        }
    }

    public void BoostOff () {
        CameraManager.instance.BoostEffectOff();
        TurnOffLightTrail();
        gyroManager.animationController.BoostOff();

        if(blurController) {
            blurController.SetCameraBlur(0);
        }
    }

    public void TurnOnLightTrail () {
        // Turning on is refused once the gyro is Dead. The state is the copy made by the last
        // BaseController.Update.
        if(state == GyroManager.GyroState.Dead) return;
        
        if(leftLight && !leftLight.enabled) {
            leftLight.enabled = true;
        }

        if(rightLight && !rightLight.enabled) {
            rightLight.enabled = true;
        }
    }

    public void TurnOffLightTrail() {
        if (leftLight && leftLight.enabled) {
            leftLight.enabled = false;
        }

        if (rightLight && rightLight.enabled) {
            rightLight.enabled = false;
        }
    }

    public void TurnOnShadow () {
        if (state == GyroManager.GyroState.Dead) return;

        if(shadow && !shadow.gameObject.active) {
            shadow.gameObject.active = true;
        }
    }

    public void TurnOffShadow () {
        if (shadow && shadow.gameObject.active) {
            shadow.gameObject.active = false;
        }
    }

    public void TurnOffSparks() {
        TurnOffRight();
        TurnOffLeft();
    }

    public void TurnOffRight() {
        // Stops the particles and the AudioSource on the same object together, which requires the
        // spark prefab to carry an AudioSource.
        if (rightSpark.isPlaying) {
            rightSpark.Stop();
            rightSpark.audio.Stop();
        }
    }

    public void TurnOffLeft() {
        if (leftSpark.isPlaying) {
            leftSpark.Stop();
            leftSpark.audio.Stop();
        }
    }

    public void TurnOnSparks() {
        if (state == GyroManager.GyroState.Dead) return;

        TurnOnRight();
        TurnOnLeft();
    }


    public void TurnOnRight() {
        if (state == GyroManager.GyroState.Dead) return;

        if (!rightSpark.isPlaying) {
            // Shudder plays only when the sparks switch from stopped to playing, not on repeated
            // calls.
            gyroManager.animationController.Shudder();
            rightSpark.Play();
            rightSpark.audio.Play();
        }
    }

    public void TurnOnLeft() {
        if (state == GyroManager.GyroState.Dead) return;
        if (!leftSpark.isPlaying) {
            gyroManager.animationController.Shudder();
            leftSpark.Play();
            leftSpark.audio.Play();
        }
    }

    public void TurnOnSkid() {
        if (state == GyroManager.GyroState.Dead) return;

        if (!gyroTrail.enabled) {
            gyroTrail.enabled = true;
        }
    }

    public void TurnOffSkid() {
        if (gyroTrail.enabled) {
            gyroTrail.enabled = false;
        }
    }

    public void BlinkDamage() {
    }

    public void HurtLeft () {
        // The hit flash is snapped to the spark object so it appears on that side, one at a time
        // per side.
        if (!onHitEffectLeft && leftSpark) {
            onHitEffectLeft = (GameObject)Instantiate(onHit, transform.position, Quaternion.identity);
            Tools.SnapToParent(onHitEffectLeft.transform, leftSpark.transform);
            Destroy(onHitEffectLeft, 3f);
        }
    }

    public void HurtRight () {
        if (!onHitEffectRight && rightSpark) {
            onHitEffectRight = (GameObject)Instantiate(onHit, transform.position, Quaternion.identity);
            Tools.SnapToParent(onHitEffectRight.transform, rightSpark.transform);
            Destroy(onHitEffectRight, 3f);
        }
    }

    /// <summary>
    /// For one second it toggles mesh visibility each time Time.time passes the next 0.1 s mark,
    /// giving up to about ten toggles. A Dead state stops all coroutines, and the mesh is forced
    /// visible at the end.
    /// </summary>
    IEnumerator BlinkMe() {
        //One second of blink
        float nextToggleTime = Time.time;
        float endTime = nextToggleTime + 1;

        //Blink for a second
        while(Time.time < endTime) {

            if(state == GyroManager.GyroState.Dead) {
                StopAllCoroutines();
                break;
            }

            if(Time.time > nextToggleTime) {
                gyroManager.modelManager.mesh.enabled = !gyroManager.modelManager.mesh.enabled;

                //become visible / invisible every 0.1 seconds
                nextToggleTime += 0.1f;
            }
            yield return null;
        }

        //make it permanently show during the next frame, no matter the state.
        gyroManager.modelManager.mesh.enabled = true;
    }

    void ExplodeSoundEffect() {
        // For the player the sound object is snapped to the camera. An enemy's keeps the prefab's
        // own position.
        GameObject sound = Instantiate(Resources.Load("Sounds/Explode")) as GameObject;

        //Don't listen to explosions
        if (gyroManager.isPlayer)
        {
            Tools.SnapToParent(sound.transform, CameraManager.instance.transform);
        }
    }
}
