/*
 * Sets up and drives the legacy Animation component of a rider, either player or enemy. Start
 * limits each clip to parts of the rig through mixing transforms and chooses player or enemy clip
 * names. It also assigns layers and wrap modes so that attacks, boosts and shudders blend over the
 * idle pose. Update keeps the wheel clip running at a rate tied to the rider's current speed. The
 * public methods start shudder, boost and attack clips, each guarded so a clip that is already
 * playing is not restarted. Ranged attacks expect start, held and end calls in that order for a
 * side.
 */
using UnityEngine;

public class AnimationController : BaseController {
    public Transform wheel;
    public Animation anim;
    /// <summary>
    /// For enemies, Start sets this to "idle" and boostAnimation to the wheel turn clip, so later
    /// calls that use these fields play those clips instead.
    /// </summary>
    string shudderAnimation = "shudder1";
    string idleAnimation = "idle";
    string boostAnimation = "boosting";
    string wheelTurnAnimation = "wheel_turn";
    /// <summary>
    /// These names are public but hidden in the inspector. The layer and wrap setup in Start and
    /// the attack methods below index clips by them, so they must match clip names in the Animation
    /// component.
    /// </summary>
    [HideInInspector]
    public string
        attackIdleRight = "idle_facingright",
        attackIdleLeft = "idle_facingleft",
        attackMeleeRight = "attack_melee_right",
        attackMeleeLeft = "attack_melee_left",
        attackRangedLeftStart = "attack_ranged_left_start",
        attackRangedLeftHeld = "attack_ranged_left_held",
        attackRangedLeftEnd = "attack_ranged_left_end",
        attackRangedRightStart = "attack_ranged_right_start",
        attackRangedRightHeld = "attack_ranged_right_held",
        attackRangedRightEnd = "attack_ranged_right_end";

    void Start() {
        // Get references
        wheel = Tools.getBoneInTransform(transform, "wheel");
        // Taken from a child object. The methods after Start all check anim before use, but Start
        // itself indexes it directly.
        anim = GetComponentInChildren<Animation>();

        // Idle
        anim[idleAnimation].AddMixingTransform(Tools.getBoneInTransform(transform, "bike"));
        // AddMixingTransform limits a clip to the given bone and, by default, its children. For
        // the player, idle drives only the bike, the rider and the flame bones listed here.
        if (gyroManager.isPlayer) {
            anim[idleAnimation].AddMixingTransform(Tools.getBoneInTransform(transform, "gyroboy 1"));
            anim[idleAnimation].AddMixingTransform(Tools.getBoneInTransform(transform, "bone_flame_l_01"));
            anim[idleAnimation].AddMixingTransform(Tools.getBoneInTransform(transform, "bone_flame_l_002"));
            anim[idleAnimation].AddMixingTransform(Tools.getBoneInTransform(transform, "bone_flame_l_003"));
            anim[idleAnimation].AddMixingTransform(Tools.getBoneInTransform(transform, "bone_flame_l_004"));
            anim[idleAnimation].AddMixingTransform(Tools.getBoneInTransform(transform, "bone_flame_r02"));
            anim[idleAnimation].AddMixingTransform(Tools.getBoneInTransform(transform, "bone_flame_r03"));
            anim[idleAnimation].AddMixingTransform(Tools.getBoneInTransform(transform, "bone_flame_r_01"));
            anim[idleAnimation].AddMixingTransform(Tools.getBoneInTransform(transform, "bone_flame_r_04"));
            anim[idleAnimation].AddMixingTransform(Tools.getBoneInTransform(transform, "gyroboy"));
        } else {//Enemy "if"
            anim[idleAnimation].AddMixingTransform(Tools.getBoneInTransform(transform, "baddie"));
            // From here on, enemy shudders replay idle and enemy boosts replay the wheel turn
            // clip.
            shudderAnimation = "idle";
            boostAnimation = wheelTurnAnimation;
            anim[attackIdleLeft].AddMixingTransform(Tools.getBoneInTransform(transform, "baddie"));
            anim[attackIdleRight].AddMixingTransform(Tools.getBoneInTransform(transform, "baddie"));
        }
        anim[idleAnimation].AddMixingTransform(wheel);
        anim[idleAnimation].RemoveMixingTransform(wheel);

        // Shudder
        anim[shudderAnimation].AddMixingTransform(Tools.getBoneInTransform(transform, "bike"));
        anim[shudderAnimation].AddMixingTransform(wheel);
        anim[shudderAnimation].RemoveMixingTransform(wheel);
        if (gyroManager.isPlayer) {
            anim[shudderAnimation].AddMixingTransform(Tools.getBoneInTransform(transform, "gyroboy 1"));
        } else {
            // For enemies shudderAnimation is "idle", so this adds the baddie bone to the idle
            // clip a second time.
            anim[idleAnimation].AddMixingTransform(Tools.getBoneInTransform(transform, "baddie"));
        }

        // Boost
        anim[wheelTurnAnimation].AddMixingTransform(wheel);

        // Attacks
        if (gyroManager.isPlayer) {
            // Attack clips move only the rider's bone tree, gyroboy for the player and baddie for
            // enemies, so the bike keeps following its own clips during an attack.
            anim[attackMeleeLeft].AddMixingTransform(Tools.getBoneInTransform(transform, "gyroboy"));
            anim[attackMeleeRight].AddMixingTransform(Tools.getBoneInTransform(transform, "gyroboy"));
            anim[attackRangedLeftStart].AddMixingTransform(Tools.getBoneInTransform(transform, "gyroboy"));
            anim[attackRangedLeftHeld].AddMixingTransform(Tools.getBoneInTransform(transform, "gyroboy"));
            anim[attackRangedLeftEnd].AddMixingTransform(Tools.getBoneInTransform(transform, "gyroboy"));
            anim[attackRangedRightStart].AddMixingTransform(Tools.getBoneInTransform(transform, "gyroboy"));
            anim[attackRangedRightHeld].AddMixingTransform(Tools.getBoneInTransform(transform, "gyroboy"));
            anim[attackRangedRightEnd].AddMixingTransform(Tools.getBoneInTransform(transform, "gyroboy"));
        } else {
            anim[attackMeleeLeft].AddMixingTransform(Tools.getBoneInTransform(transform, "baddie"));
            anim[attackMeleeRight].AddMixingTransform(Tools.getBoneInTransform(transform, "baddie"));
            anim[attackRangedLeftStart].AddMixingTransform(Tools.getBoneInTransform(transform, "baddie"));
            anim[attackRangedLeftHeld].AddMixingTransform(Tools.getBoneInTransform(transform, "baddie"));
            anim[attackRangedLeftEnd].AddMixingTransform(Tools.getBoneInTransform(transform, "baddie"));
            anim[attackRangedRightStart].AddMixingTransform(Tools.getBoneInTransform(transform, "baddie"));
            anim[attackRangedRightHeld].AddMixingTransform(Tools.getBoneInTransform(transform, "baddie"));
            anim[attackRangedRightEnd].AddMixingTransform(Tools.getBoneInTransform(transform, "baddie"));
        }

        // Higher layers win over lower ones on the bones they share: idle 0, shudder 2, boost 3,
        // attack alerts 5, attacks 7, wheel 8. For enemies the boost clip is the wheel turn clip,
        // which keeps its wheel layer and wrap.
        anim[idleAnimation].layer = 0;
        anim[wheelTurnAnimation].layer = 8;
        // For enemies shudderAnimation is "idle", so this moves the idle clip from layer 0 to
        // layer 2.
        anim[shudderAnimation].layer = 2;
        if (gyroManager.isPlayer) {
            anim[boostAnimation].layer = 3;
            anim[boostAnimation].wrapMode = WrapMode.ClampForever;
        }
        // The indexer returns null for a clip that does not exist, so these layer assignments are
        // skipped on rigs without attack alert clips.
        if (anim[attackIdleLeft])
            anim[attackIdleLeft].layer = 5;
        if (anim[attackIdleRight])
            anim[attackIdleRight].layer = 5;
        anim[attackMeleeLeft].layer = 7;
        anim[attackMeleeRight].layer = 7;
        anim[attackRangedLeftStart].layer = 7;
        anim[attackRangedLeftHeld].layer = 7;
        anim[attackRangedLeftEnd].layer = 7;
        anim[attackRangedRightStart].layer = 7;
        anim[attackRangedRightHeld].layer = 7;
        anim[attackRangedRightEnd].layer = 7;
        // Held clips stop on their last frame and stay there until an end clip or Stop replaces
        // them.
        anim[attackRangedLeftHeld].wrapMode = WrapMode.ClampForever;
        anim[attackRangedRightHeld].wrapMode = WrapMode.ClampForever;
        // One-shot clips play through once and then stop, which lets the IsPlaying guards in the
        // attack methods allow a new attack afterward.
        anim[attackMeleeLeft].wrapMode = WrapMode.Once;
        anim[attackMeleeRight].wrapMode = WrapMode.Once;
        anim[attackRangedLeftStart].wrapMode = WrapMode.Once;
        anim[attackRangedLeftEnd].wrapMode = WrapMode.Once;
        anim[attackRangedRightStart].wrapMode = WrapMode.Once;
        anim[attackRangedRightEnd].wrapMode = WrapMode.Once;

        // Start idle
        anim.Play(idleAnimation);
    }

    void Update() {
        if (anim) {
            // The wheel clip is restarted whenever anything has stopped it.
            if (!anim.IsPlaying(wheelTurnAnimation)) {
                anim.Play(wheelTurnAnimation);
            }
            // The rate scales linearly with speed: a curSpeed of 170 gives 5x, 85 gives 2.5x, and
            // 0 freezes the wheel.
            anim[wheelTurnAnimation].speed = 5 * (gyroManager.movement.curSpeed / 170);
        }
    }

    public void Shudder() {
        if (anim) {
            // PlayQueued with its default mode waits for the other playing clips to finish before
            // the shudder starts.
            anim.PlayQueued(shudderAnimation);
        }
    }

    public void Boost() {
        if (anim) {
            anim.PlayQueued(boostAnimation);
        }
    }
    public void BoostOff() {
        if (anim) {
            // Rewinds and stops the boost clip. For the player this releases the ClampForever hold
            // set in Start.
            anim[boostAnimation].time = 0;
            anim.Stop(boostAnimation);
        }
    }

    #region Attack
    public void AttackLeft() {
        if (anim) {
            // Melee swings restart only after the previous swing has finished, and their playback
            // rate comes from the current weapon.
            if (!gyroManager.attack.isRanged && !anim.IsPlaying(attackMeleeLeft)) {
                anim[attackMeleeLeft].speed = gyroManager.attack.currentWeapon.animationSpeedModifier;
                anim.Play(attackMeleeLeft);
            } else if (gyroManager.attack.isRanged && !anim.IsPlaying(attackRangedLeftStart) && !anim.IsPlaying(attackRangedLeftHeld) && !anim.IsPlaying(attackRangedLeftEnd)) {
                // A ranged attack on this side starts only when none of its start, held or end
                // clips are playing, so only one ranged cycle runs per side.
                anim[attackRangedLeftStart].speed = gyroManager.attack.currentWeapon.animationSpeedModifier;
                anim.Play(attackRangedLeftStart);
            }
        }
    }
    /// <summary>
    /// Mirror of AttackLeft for the right-side clips.
    /// </summary>
    public void AttackRight() {
        if (anim) {
            if (!gyroManager.attack.isRanged && !anim.IsPlaying(attackMeleeRight)) {
                anim[attackMeleeRight].speed = gyroManager.attack.currentWeapon.animationSpeedModifier;
                anim.Play(attackMeleeRight);
            } else if (gyroManager.attack.isRanged && !anim.IsPlaying(attackRangedRightStart) && !anim.IsPlaying(attackRangedRightHeld) && !anim.IsPlaying(attackRangedRightEnd)) {
                anim[attackRangedRightStart].speed = gyroManager.attack.currentWeapon.animationSpeedModifier;
                anim.Play(attackRangedRightStart);
            }
        }
    }
    /// <summary>
    /// Switches to the looping held pose. It has no effect for melee weapons or while the held clip
    /// is already playing.
    /// </summary>
    public void StartLeftRangedAttack() {
        if (anim && gyroManager.attack.isRanged && !anim.IsPlaying(attackRangedLeftHeld)) {
            anim.Play(attackRangedLeftHeld);
        }
    }
    public void StartRightRangedAttack() {
        if (anim && gyroManager.attack.isRanged && !anim.IsPlaying(attackRangedRightHeld)) {
            anim.Play(attackRangedRightHeld);
        }
    }
    /// <summary>
    /// Plays the closing ranged clip, which ends the held pose started above.
    /// </summary>
    public void EndLeftRangedAttack() {
        if (anim && gyroManager.attack.isRanged && !anim.IsPlaying(attackRangedLeftEnd)) {
            anim.Play(attackRangedLeftEnd);
        }
    }
    public void EndRightRangedAttack() {
        if (anim && gyroManager.attack.isRanged && !anim.IsPlaying(attackRangedRightEnd)) {
            anim.Play(attackRangedRightEnd);
        }
    }
    public void AttackAlertLeft() {
        // Attack alerts are enemy-only. Player calls return at once.
        if (gyroManager.isPlayer) {
            return;
        }
        if (anim && !anim.IsPlaying(attackIdleLeft)) {
            anim.Play(attackIdleLeft);
        }
    }
    public void AttackAlertRight() {
        if (gyroManager.isPlayer) {
            return;
        }
        if (anim && !anim.IsPlaying(attackIdleRight)) {
            anim.Play(attackIdleRight);
        }
    }
    public void StopAttackAlert() {
        if (gyroManager.isPlayer) {
            return;
        }
        if (anim) {
            // Stops both sides together, since only one check is needed to know that an alert is
            // showing.
            if (anim.IsPlaying(attackIdleRight) || anim.IsPlaying(attackIdleLeft)) {
                anim.Stop(attackIdleLeft);
                anim.Stop(attackIdleRight);
            }
        }
    }
    #endregion
}
