/*
 * Drives a gyro's melee and ranged attacks. Setup builds the weapon list (the player's unlocked
 * weapons, or one weapon picked by goonType for an enemy), per-weapon cooldown lists in the same
 * order, and a prefab per weapon name; LoadWeapon then reads the stats and spawns the model in
 * both hands. Each Update scans for enemy-tagged colliders to raise or clear the alert state, lets
 * enemies swing on their own at targets near either side, and ticks every cooldown down. An attack
 * starts in AttackLeft or AttackRight, deals damage in RegisterLeftAttack or RegisterRightAttack,
 * and ends in the End methods, which clear _isAttacking; melee weapons start their cooldown at the
 * hit, ranged ones when firing ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System;

public class AttackController : BaseController {

    public WeaponObject currentWeapon;
    public bool isRanged;
    public bool attackHeld;


    private float _coolDownPercent;
    /// <summary>
    /// Fraction of the current weapon's cooldown still left, recomputed every Update. The setter
    /// raises updateCooldown before storing, and only when the value changes. Example: 1.5 s left
    /// of a 3 s cooldown gives 0.5.
    /// </summary>
    public float coolDownPercent {
        get {
            return _coolDownPercent;
        } set {
            if (updateCooldown != null && _coolDownPercent != value) updateCooldown(value);
            _coolDownPercent = value;
        }
    }

    public delegate void CooldownEvent(float percent);
    public event CooldownEvent updateCooldown;

    /// <summary>
    /// Weapons this gyro can use. weaponID indexes this list, and onCooldown and cooldownTimes hold
    /// one entry per weapon in the same order.
    /// </summary>
    List<WeaponObject> weapons = new List<WeaponObject>();
    /// <summary>
    /// Index of currentWeapon in weapons; it also picks the cooldown entries read by CooldownReady,
    /// InitiateCooldown and Update.
    /// </summary>
    public int weaponID;

    private bool _attackHeld;

    /// <summary>
    /// Local-space centres of the left and right hit spheres, rebuilt by LoadWeapon from
    /// distanceAttack.
    /// </summary>
    [HideInInspector]
    public Vector3 leftAttackOffset;
    [HideInInspector]
    public Vector3 rightAttackOffset;
    /// <summary>
    /// Stats of the loaded weapon at its Power level. They are set only when StatManager returns
    /// data; otherwise the previous weapon's values stay.
    /// </summary>
    [HideInInspector]
    public float distanceAttack;
    [HideInInspector]
    public float radiusAttack;
    [HideInInspector]
    public float damageAttack;

    /// <summary>
    /// Radius of the detection sphere in AttackHandler, and also the reach of
    /// DamageEnemiesInRadius.
    /// </summary>
    [HideInInspector]
    public float attackAlertRadius = 50;
    
    public GameObject weaponLeft;
    public GameObject weaponRight;

    Transform _leftHand;
    Transform _rightHand;

    /// <summary>
    /// Set on an enemy's first InDanger call and never cleared here, so the spawn sound plays once
    /// per controller.
    /// </summary>
    private bool _playedAlertSound;

    //cooldowns dictate whether it can attack
    private List<bool> onCooldown = new List<bool>();
    private List<float> cooldownTimes = new List<float>();

    /// <summary>
    /// Prefab per weapon name, loaded once in Setup and instantiated twice, once per hand, by every
    /// LoadWeapon.
    /// </summary>
    Hashtable weaponModels = new Hashtable();

    public delegate void ShowAttackEvent(bool ready);
    public event ShowAttackEvent onReadyAttack;

    private bool _readyToAttack;
    /// <summary>
    /// True while an enemy is inside attackAlertRadius. onReadyAttack is raised only for the
    /// player, on every set, even when the value is unchanged. Setting it false while attackHeld
    /// releases both attack buttons in the UI and hides both weapon models.
    /// </summary>
    public bool readyToAttack {
        get {
            return _readyToAttack;
        } set {
            _readyToAttack = value;
            if (gyroManager.isPlayer && onReadyAttack != null) onReadyAttack(_readyToAttack);

            //Hide all attacks on readyToAttack false
            if (!_readyToAttack && attackHeld) {
                GameUIManager.instance.OnPress(false, GameUIManager.UIElement.AttackLeft);
                GameUIManager.instance.OnPress(false, GameUIManager.UIElement.AttackRight);
                if (weaponLeft) weaponLeft.SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
                if (weaponRight) weaponRight.SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Results of the latest overlap tests. Both hit registration and the enemy auto-attack scan
    /// overwrite them.
    /// </summary>
    Collider[] leftAttackArea;
    Collider[] rightAttackArea;
    Collider[] enemyDetection;
    /// <summary>
    /// Tag of a valid target: Opponent for the player, Player for enemies.
    /// </summary>
    private string enemyTag;

    /// <summary>
    /// Set when an attack starts and cleared only by EndLeftAttack or EndRightAttack. While it is
    /// set, new attacks and weapon swaps are refused.
    /// </summary>
    public bool _isAttacking;

    void Start () {
        Setup();    
    }

    void Setup() {
        //get the hands so we can attach weapons to them later
        _leftHand = Tools.getBoneInTransform(transform, "NODE_WEAPON_LEFTHAND");
        _rightHand = Tools.getBoneInTransform(transform, "NODE_WEAPON_RIGHTHAND");

        //Construct the weapons list
        if (gyroManager.isPlayer) {
            //Add the weapons
            currentWeapon = new WeaponObject();
            // currentWeapon serves as a scratch object here. Each candidate is built, then added
            // with its model only if PlayerManager reports it unlocked, so the list keeps this
            // fixed order minus the locked items.
            currentWeapon.weaponName = "Baseball Bat";
            currentWeapon.weaponType = PlayerManager.GetUnlockableTypeFromName(currentWeapon.weaponName);
            if (PlayerManager.ItemIsUnlocked(currentWeapon.weaponName)) {
                weapons.Add(currentWeapon);
                weaponModels.Add(currentWeapon.weaponName, Resources.Load("Weapons/weapon_bat"));
            }

            currentWeapon = new WeaponObject();
            currentWeapon.weaponName = "Flail";
            currentWeapon.weaponType = PlayerManager.GetUnlockableTypeFromName(currentWeapon.weaponName);
            if (PlayerManager.ItemIsUnlocked(currentWeapon.weaponName)) {
                weapons.Add(currentWeapon);
                weaponModels.Add(currentWeapon.weaponName, Resources.Load("Weapons/weapon_flail"));
            }

            currentWeapon = new WeaponObject();
            currentWeapon.weaponName = "Shrink Ray Gun";
            currentWeapon.weaponType = PlayerManager.GetUnlockableTypeFromName(currentWeapon.weaponName);
            if (PlayerManager.ItemIsUnlocked(currentWeapon.weaponName)) {
                weapons.Add(currentWeapon);
                weaponModels.Add(currentWeapon.weaponName, Resources.Load("Weapons/weapon_shrinkray"));
            }

            currentWeapon = new WeaponObject();
            currentWeapon.weaponName = "Flamethrower";
            currentWeapon.weaponType = PlayerManager.GetUnlockableTypeFromName(currentWeapon.weaponName);
            if (PlayerManager.ItemIsUnlocked(currentWeapon.weaponName)) {
                weapons.Add(currentWeapon);
                weaponModels.Add(currentWeapon.weaponName, Resources.Load("Weapons/weapon_flamethrower"));
            }

            enemyTag = "Opponent";
        } else {
            // An enemy carries exactly one weapon, chosen by goonType. Stat lookups by name then
            // use these Computer names rather than the player's.
            currentWeapon = new WeaponObject();
            string modelPath = string.Empty;
            if(gyroManager.goonType == 1) {
                currentWeapon.weaponName = "Computer Baseball Bat";
                modelPath = "Weapons/weapon_bat";
            } else if(gyroManager.goonType == 2) {
                currentWeapon.weaponName = "Computer Flail";
                modelPath = "Weapons/weapon_flail";
            } else if(gyroManager.goonType == 3) {
                currentWeapon.weaponName = "Computer Shrink Ray Gun";
                modelPath = "Weapons/weapon_shrinkray";
            } else if(gyroManager.goonType == 4) {
                currentWeapon.weaponName = "Computer Flamethrower";
                modelPath = "Weapons/weapon_flamethrower";
            }

            currentWeapon.weaponType = PlayerManager.GetUnlockableTypeFromName(currentWeapon.weaponName);
            weapons.Add(currentWeapon);
            weaponModels.Add(currentWeapon.weaponName, Resources.Load(modelPath));

            enemyTag = "Player";
        }

        //Initialize the cooldown factors
        foreach(WeaponObject wo in weapons) {
            // One flag and one timer per weapon, both starting ready, so their indexes line up
            // with weapons.
            onCooldown.Add(false);
            cooldownTimes.Add(0f);
        }

        //Tell the animation events who is attacking
        GlobalObject.instance.SetupAnimationEvents(gyroManager.isPlayer);

        //Load in the first weapon, not necessary for player but play it safe anyway
        LoadWeapon(weapons[0]);
        if (!gyroManager.isPlayer) GameUIManager.instance.UpdateWeaponIcon();

        attackHeld = false;
        _isAttacking = false;

        // The backing field also starts at 0, so this assignment raises no updateCooldown event.
        coolDownPercent = 0;
    }

    /// <summary>
    /// EndLeftAttack and EndRightAttack run first and clear _isAttacking. The ranged End calls that
    /// follow therefore only stop particles and never start a cooldown or a ranged end animation.
    /// Models are destroyed only for enemies; the player's are only hidden.
    /// </summary>
    public void HideAllWeapons() {
        EndLeftAttack();
        EndLeftRangedAttack();
        EndRightAttack();
        EndRightRangedAttack();
        StopWeaponSounds();

        if (!gyroManager.isPlayer) {
            Destroy(weaponLeft);
            Destroy(weaponRight);
        }
    }

    /// <summary>
    /// Both models must exist, since the messages go out without a null check. DontRequireReceiver
    /// lets models without Hide or StopParticles handlers ignore them.
    /// </summary>
    public void StopWeaponSounds() {
        weaponLeft.SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
        weaponRight.SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
        weaponLeft.SendMessage("StopParticles", SendMessageOptions.DontRequireReceiver);
        weaponRight.SendMessage("StopParticles", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Only starts the swing: the animation plays and the left model is shown, while damage comes
    /// later from RegisterLeftAttack. The swing is refused while another attack runs, while the
    /// attack is held, or while the current weapon cools down.
    /// </summary>
    public void AttackLeft () {
        //if already attacking or attack button held, return.
        if (_isAttacking || attackHeld || !CooldownReady()) return;

        _isAttacking = true;

        //Animations.
        gyroManager.animationController.AttackLeft();

        //if Weapon active, turn it on
        if (weaponLeft != null) weaponLeft.SendMessage("Show", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Mirror of AttackLeft for the right hand. Both sides share the single _isAttacking flag, so
    /// only one side swings at a time.
    /// </summary>
    public void AttackRight () {
        //if already attacking or attack button held, return.
        if (_isAttacking || attackHeld || !CooldownReady()) return;

        _isAttacking = true;

        //Animations.
        gyroManager.animationController.AttackRight();

        //if Weapon active, turn it on
        if(weaponRight != null) weaponRight.SendMessage("Show", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Damages every enemy-tagged collider inside a sphere of radiusAttack centred at
    /// leftAttackOffset, turned into world space. Each target needs HealthController and
    /// EffectsController. Example: distanceAttack 3 and radiusAttack 1 put the centre 3 units to
    /// the gyro's left and 2.5 up, and anything within 1 unit of it is hit. A left hit plays the
    /// target's HurtRight effect.
    /// </summary>
    public void RegisterLeftAttack() {
        //Sphere cast North, East, South, West, and identify stuff in that direction.
        leftAttackArea = Physics.OverlapSphere(transform.position + transform.TransformDirection(leftAttackOffset), radiusAttack);

        //Check all enemies and see if they have been hit
        for (int i = 0; i < leftAttackArea.Length; i++)
        {
            if (leftAttackArea[i].tag == enemyTag)
            {
                leftAttackArea[i].GetComponent<HealthController>().TakeDamage(damageAttack, currentWeapon);
                leftAttackArea[i].GetComponent<EffectsController>().HurtRight();
            }
        }
        // Melee weapons start their cooldown at the hit. Ranged weapons start it in
        // EndLeftRangedAttack or EndRightRangedAttack instead.
        if (!isRanged) InitiateCooldown();
    }

    /// <summary>
    /// Same as RegisterLeftAttack, using the right offset; a right hit plays the target's HurtLeft
    /// effect.
    /// </summary>
    public void RegisterRightAttack() {
        //Sphere cast North, East, South, West, and identify stuff in that direction.
        rightAttackArea = Physics.OverlapSphere(transform.position + transform.TransformDirection(rightAttackOffset), radiusAttack);

        //Check all enemies and see if they have been hit
        for (int i = 0; i < rightAttackArea.Length; i++)
        {
            if (rightAttackArea[i].tag == enemyTag)
            {
                rightAttackArea[i].GetComponent<HealthController>().TakeDamage(damageAttack, currentWeapon);
                rightAttackArea[i].GetComponent<EffectsController>().HurtLeft();
            }
        }
        if (!isRanged) InitiateCooldown();
    }

    /// <summary>
    /// Clearing the shared flag reopens AttackLeft, AttackRight and SwapWeapon, and stops the
    /// ranged End methods from starting a cooldown. No cooldown starts here.
    /// </summary>
    public void EndLeftAttack() {
        _isAttacking = false;
        //if Weapon active, turn it off
        weaponLeft.SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
    }

    public void EndRightAttack () {
        _isAttacking = false;
        //if Weapon active, turn it off
        weaponRight.SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
	}

    //Normally, you must call left and right together. RangedAttack only requires one of the methods to be called.
	public void StartLeftRangedAttack () {
        //if Weapon active, turn it on
        weaponLeft.SendMessage("StartParticles", SendMessageOptions.DontRequireReceiver);
        // Starting particles does not set _isAttacking. The ranged End methods start a cooldown
        // only if a swing from AttackLeft or AttackRight is still marked as running.
        gyroManager.animationController.StartLeftRangedAttack();
	}

    /// <summary>
    /// Mirror of the left ranged start: right-hand particles and the right ranged animation.
    /// </summary>
    public void StartRightRangedAttack() {
        //if Weapon active, turn it on
        weaponRight.SendMessage("StartParticles", SendMessageOptions.DontRequireReceiver);
        gyroManager.animationController.StartRightRangedAttack();
    }

    /// <summary>
    /// Particles always stop. The cooldown and the ranged end animation also need an attack still
    /// marked running and a ranged weapon loaded, so a call after EndLeftAttack only stops
    /// particles.
    /// </summary>
    public void EndLeftRangedAttack() {
        if (weaponLeft != null) weaponLeft.SendMessage("StopParticles", SendMessageOptions.DontRequireReceiver);
        if (_isAttacking && isRanged) {
            InitiateCooldown();
            gyroManager.animationController.EndLeftRangedAttack();
        }
    }

    /// <summary>
    /// Right-hand mirror of EndLeftRangedAttack, with the same conditions.
    /// </summary>
    public void EndRightRangedAttack() {
        if (weaponRight != null) weaponRight.SendMessage("StopParticles", SendMessageOptions.DontRequireReceiver);
        if (_isAttacking && isRanged) {
            InitiateCooldown();
            gyroManager.animationController.EndRightRangedAttack();
        }
    }

    /// <summary>
    /// Applies the given damage to every enemy-tagged collider within attackAlertRadius of the
    /// gyro's centre, not within the weapon's hit sphere. It plays no hit effect and starts no
    /// cooldown.
    /// </summary>
    public void DamageEnemiesInRadius (float damage, PlayerManager.UnlockableType weapon) {
        //Sphere cast North, East, South, West, and identify stuff in that direction.
        Collider[] allColliders = Physics.OverlapSphere(transform.position, attackAlertRadius);

        //Check all enemies and see if they have been hit
        foreach (Collider c in allColliders)
        {
            if (c.tag == enemyTag)
            {
                c.GetComponent<HealthController>().TakeDamage(damage, weapon);
            }
        }
    }

    /// <summary>
    /// Cycles to the next weapon and wraps to the first. Example: with three weapons and weaponID
    /// 2, 2 + 1 &gt;= 3, so weaponID becomes 0; with one weapon it stays 0 and the same weapon
    /// reloads.
    /// </summary>
    public void SwapWeapon() {
        if (_isAttacking) return;

        //if the number of weapons not exceed sum, then add 1, otherwise, 0.
        if (weaponID + 1 >= weapons.Count) {
            weaponID = 0;
        } else {
            weaponID += 1;
        }

        LoadWeapon(weapons[weaponID]);
    }

    #region Weapons

    void LoadWeapon(WeaponObject weapon) {
        
        // Only listed weapons are accepted, because weaponID and the cooldown lists are indexed by
        // list position.
        if(!weapons.Contains(weapon)) return;

        // Reloading is refused only while a swing runs outside the alert state. During Setup both
        // flags are still false, so the first load passes and weaponID becomes 0.
        if (!readyToAttack && _isAttacking) return;

        //Check if ranged
        isRanged = StatManager.GetIsRangedForWeapon(weapon.weaponName);

        //Get stats from data
        int damageLevel = PlayerManager.GetLevelForItem(weapon.weaponName, StatManager.Type.Power);
        // The player's Power and Rate levels come from PlayerManager. Enemies are pinned to Power
        // level 1 but still read their Rate level.
        int rateLevel = PlayerManager.GetLevelForItem(weapon.weaponName, StatManager.Type.Rate);

        if (!gyroManager.isPlayer) damageLevel = 1;

        // Power stats set reach, hit radius and damage on this controller. Rate stats are written
        // onto the WeaponObject itself, so coolDownValue travels with the weapon into
        // InitiateCooldown and the Update percentage. InvariantCulture makes any string values
        // parse the same on every device locale.
        Hashtable powerHash = StatManager.GetStatsForLevel(weapon.weaponName, StatManager.Type.Power, damageLevel);
        if (powerHash != null) {
            distanceAttack = Convert.ToSingle(powerHash["distanceAttack"], CultureInfo.InvariantCulture);
            radiusAttack = Convert.ToSingle(powerHash["radiusAttack"], CultureInfo.InvariantCulture);
            damageAttack = Convert.ToSingle(powerHash["damageAttack"], CultureInfo.InvariantCulture);
        } else {
            Debug.Log("No Data for" + weapon.weaponName);
        }

        Hashtable rateHash = StatManager.GetStatsForLevel(weapon.weaponName, StatManager.Type.Rate, rateLevel);
        if (rateHash != null) {
            weapon.coolDownValue = Convert.ToSingle(rateHash["coolDownValue"], CultureInfo.InvariantCulture);
            weapon.animationSpeedModifier = Convert.ToSingle(rateHash["animationSpeedModifier"], CultureInfo.InvariantCulture);
        } else {
            Debug.Log("No Data for" + weapon.weaponName);
        }

        // The old models of both hands are removed before new ones spawn from the same prefab.
        Destroy(weaponLeft);
        Destroy(weaponRight);

        //Attach weaps
        weaponLeft = (GameObject)Instantiate((GameObject)weaponModels[weapon.weaponName]);
        weaponRight = (GameObject)Instantiate((GameObject)weaponModels[weapon.weaponName]);
        Tools.SnapToParent(weaponLeft.transform, _leftHand);
        Tools.SnapToParent(weaponRight.transform, _rightHand);

        //Set Fields
        leftAttackOffset = new Vector3(-distanceAttack, 2.5f, 0);
        // The hit spheres sit distanceAttack to each side and 2.5 up in local space. Example:
        // distanceAttack 3 gives (-3, 2.5, 0) on the left and (3, 2.5, 0) on the right.
        rightAttackOffset = new Vector3(distanceAttack, 2.5f, 0);

        currentWeapon = weapon;
        // weaponID is realigned to the loaded weapon, which keeps cooldown lookups on the right
        // entry.
        weaponID = weapons.IndexOf(currentWeapon);
    }

    #endregion Weapons

    #region Ready To Attack

    /// <summary>
    /// AttackHandler calls this once per nearby enemy every frame, so readyToAttack and the alert
    /// animation are set again for as long as an enemy stays near. isOnLeft chooses the alert side.
    /// </summary>
    public void InDanger(bool isOnLeft) {
        readyToAttack = true;
        
        if(isOnLeft) {
            gyroManager.animationController.AttackAlertLeft();
        } else {
            gyroManager.animationController.AttackAlertRight();
        }

        if (!gyroManager.isPlayer && !_playedAlertSound) {
            _playedAlertSound = true;
            AudioSource sound = ((GameObject)Instantiate(Resources.Load("Sounds/EnemySpawn"), transform.position, Quaternion.identity)).audio;
            // Pitch falls as goonType rises: goonType 1 gives about 0.99 and goonType 4 about
            // 0.25. For goonType 0 the divisor is 0.01, giving a pitch of 100.
            sound.pitch = 1 / (gyroManager.goonType + 0.01f);
        }

    }
    /// <summary>
    /// Called each frame no enemy is within attackAlertRadius. Clearing readyToAttack also releases
    /// held attack buttons and hides the weapons when attackHeld is set.
    /// </summary>
    public void Safe() {
        readyToAttack = false;

        gyroManager.animationController.StopAttackAlert();
    }

    //Editor Visualization
    void OnDrawGizmos() {
        // Yellow shows the detection radius, cyan the 1.5x spheres that trigger enemy
        // auto-attacks, and blue the actual hit spheres.
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, attackAlertRadius);

        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position + transform.TransformDirection(leftAttackOffset), radiusAttack * 1.5f);
        Gizmos.DrawWireSphere(transform.position + transform.TransformDirection(rightAttackOffset), radiusAttack * 1.5f);

        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position + transform.TransformDirection(leftAttackOffset), radiusAttack);
        Gizmos.DrawWireSphere(transform.position + transform.TransformDirection(rightAttackOffset), radiusAttack);
    }

    #endregion Ready To Attack

    #region Game Loop

    /// <summary>
    /// Runs every Update in two stages. Detection sets or clears the alert state; then, for enemies
    /// only, a swing is aimed at whichever side has a target.
    /// </summary>
    void AttackHandler () {
        #region Detection
        //Detect if near deadly enemies
        enemyDetection = Physics.OverlapSphere(transform.position, attackAlertRadius);
        //default the state
        bool noEnemyNear = true;

        // Every matching collider calls InDanger, so with several enemies near, the last one
        // checked decides the alert side.
        foreach (Collider c in enemyDetection) {
            if (c.tag == enemyTag) {

                // The side test compares the target's distance from the gyro's centre with its
                // distance from a point one unit to the right. The target counts as right when its
                // offset along transform.right exceeds 0.5. Example: 2 units right measures 2
                // against 1, so right; 0.3 units right measures 0.3 against 0.7, so left.
                noEnemyNear = false;

                //Dangerous because Left and Right have equal distance
                //The enemy is on the right if this is true, and vice versa.
                if (Vector3.Distance(transform.position, c.transform.position) > Vector3.Distance(transform.position + transform.right, c.transform.position)) {
                    InDanger(false);
                } else {
                    InDanger(true);
                }
            }
        }

        //If nothing around, change to false.
        if (noEnemyNear) {
            Safe();
        }
        #endregion Detection

        #region Watch For Enemies In Attack Area, Then Attack Automatically

        // Enemies only. A new swing needs no running attack and the alert state set; AttackLeft
        // and AttackRight then also check attackHeld and the cooldown.
        if(!gyroManager.isPlayer && !_isAttacking && readyToAttack) {
            
            bool leftHit = false;
            float leftDist = 0;

            bool rightHit = false;
            float rightDist = 0;

            //For enemy gyroManager. Attack when it comes near.
            leftAttackArea = Physics.OverlapSphere(transform.position + transform.TransformDirection(leftAttackOffset), radiusAttack * 1.5f);
            // The trigger spheres are 1.5 times the hit radius: with radiusAttack 2, a target
            // within 3 units of a side's centre starts a swing. Each side keeps the distance of
            // its last matching collider.
            foreach (Collider c in leftAttackArea) {
                if (c.tag == enemyTag) {
                    leftHit = true;
                    leftDist = Vector3.Distance(transform.position, c.transform.position);
                }
            }

            rightAttackArea = Physics.OverlapSphere(transform.position + transform.TransformDirection(rightAttackOffset), radiusAttack * 1.5f);
            foreach (Collider c in rightAttackArea) {
                if (c.tag == enemyTag) {
                    rightHit = true;
                    rightDist = Vector3.Distance(transform.position, c.transform.position);
                }
            }

            // With targets on both sides the nearer one wins. Equal distances go left, because
            // Mathf.Min then equals leftDist.
            if (leftHit && rightHit) {
                if (Mathf.Min(leftDist, rightDist) == leftDist) {
                    AttackLeft();
                } else {
                    AttackRight();
                }
            } else if (leftHit) {
                AttackLeft();
            } else if (rightHit) {
                AttackRight();
            }            
        }
        #endregion Watch For Enemies In Attack Area, Then Attack Automatically
    }

    //Initiates Cooldowns and Updates The Info
    void InitiateCooldown() {
        // Restarts the timer from the weapon's coolDownValue, as loaded from its Rate stats.
        cooldownTimes[weaponID] = weapons[weaponID].coolDownValue;
        onCooldown[weaponID] = true;
    }

    bool CooldownReady() {
        // Checks only the current weapon. A weapon swapped in right after an attack can therefore
        // swing while the previous one still cools.
        return !onCooldown[weaponID];
    }

    new void Update() {
        // base.Update copies the gyro state first. Its return on Dead ends only the base method,
        // so detection and cooldowns below still run.
        base.Update();
        AttackHandler();

        // Every weapon's timer ticks, including weapons not equipped, by GameManager's delta.
        for (int i = 0; i < cooldownTimes.Count; i++) {
            if (!onCooldown[i]) continue;

            cooldownTimes[i] -= GameManager.GetDelta();

            //Reset if the time has ended
            if (cooldownTimes[i] < 0) {
                // Once below zero, the timer is clamped to 0 and the weapon becomes ready.
                // Example: 0.05 left with a 0.1 delta gives -0.05, which resets to 0.
                cooldownTimes[i] = 0f;
                onCooldown[i] = false;
            }
        }

        // Runs from near 1 just after a cooldown starts down to 0 when the weapon is ready.
        coolDownPercent = cooldownTimes[weaponID] / currentWeapon.coolDownValue;
    }
    #endregion
}
