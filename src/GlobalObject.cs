using UnityEngine;

/// <summary>
/// Kept across scene loads as a single instance. Its AudioSource plays the music, and it adds the
/// attack events to the riders' animation clips.
/// </summary>
public class GlobalObject : MonoBehaviour {
	public static GlobalObject instance;
	
	/// <summary>
	/// True when a newer GyroData.xml was downloaded to persistent data; nothing downloads one, so
	/// the data in Resources is used.
	/// </summary>
	public bool XMLdownloaded;
	
	private bool playerEventsSet;
	private bool computerEventsSet;
	
	void Awake() {
		// A copy arriving with a newly loaded scene destroys itself, as the Loader does.
		if (instance != null && instance.gameObject != this.gameObject) {
			DestroyImmediate(this.gameObject);
			return;
		}
		
		instance = this;
		DontDestroyOnLoad(this.gameObject);
		
		// The saved options apply from the start, as the options menu applies them.
		AudioListener.volume = Tools.GetBool("Sound", true) ? 1f : 0f;
		audio.volume = PlayerPrefs.GetFloat("Music", 1f);
	}
	
	/// <summary>
	/// Clips are shared by every rider of one kind, so their events are added once per kind: the
	/// player's clips, or the clips of the computer rider prefab. The events reach the
	/// GyroModelManager handlers on the animated object.
	/// </summary>
	public void SetupAnimationEvents(bool isPlayer) {
		Animation anim;
		AnimationController controller;
		
		if (isPlayer) {
			if (playerEventsSet) {
				return;
			}
			playerEventsSet = true;
			anim = GameManager.instance.player.GetComponentInChildren<Animation>();
			controller = GameManager.instance.player.animationController;
		} else {
			if (computerEventsSet) {
				return;
			}
			computerEventsSet = true;
			anim = OpponentManager.instance.opponentPrefab.GetComponentInChildren<Animation>();
			controller = OpponentManager.instance.opponentPrefab.GetComponent<AnimationController>();
			// No release ends a computer rider's ranged attack, so its held clips end it.
			AddEvent(anim[controller.attackRangedLeftHeld].clip, "EndLeftRangedAttack", anim[controller.attackRangedLeftHeld].length);
			AddEvent(anim[controller.attackRangedRightHeld].clip, "EndRightRangedAttack", anim[controller.attackRangedRightHeld].length);
		}
		
		AddAttackEvents(anim, "Left", controller.attackMeleeLeft, controller.attackRangedLeftStart, controller.attackRangedLeftEnd);
		AddAttackEvents(anim, "Right", controller.attackMeleeRight, controller.attackRangedRightStart, controller.attackRangedRightEnd);
	}
	
	/// <summary>
	/// Melee: the hit lands halfway through the swing and the attack ends with the clip. Ranged:
	/// the held phase starts when the start clip ends; the end clip lands the hit halfway, then
	/// ends the attack.
	/// </summary>
	void AddAttackEvents(Animation anim, string side, string meleeClip, string rangedStartClip, string rangedEndClip) {
		AnimationClip melee = anim[meleeClip].clip;
		AddEvent(melee, "Register" + side + "Attack", melee.length * 0.5f);
		AddEvent(melee, "End" + side + "Attack", melee.length);
		
		AnimationClip rangedStart = anim[rangedStartClip].clip;
		AddEvent(rangedStart, "Start" + side + "Attack", rangedStart.length);
		
		AnimationClip rangedEnd = anim[rangedEndClip].clip;
		AddEvent(rangedEnd, "Register" + side + "Attack", rangedEnd.length * 0.5f);
		AddEvent(rangedEnd, "End" + side + "Attack", rangedEnd.length);
	}
	
	void AddEvent(AnimationClip clip, string functionName, float time) {
		AnimationEvent animationEvent = new AnimationEvent();
		animationEvent.functionName = functionName;
		animationEvent.time = time;
		clip.AddEvent(animationEvent);
	}
}
