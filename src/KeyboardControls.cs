/*
 * Reads the keyboard each frame: arrows turn, A and D attack left and right and flag a held ranged
 * attack, S presses the weapon button, F, E and R spend bomb, head-start and revive tokens, and
 * Space boosts.
 */
using UnityEngine;

public class KeyboardControls : InputController {
	private float turnSpeed = 0.04f;
	private void Update(){
		// Each held arrow turns by 0.04, twice GyroManager's maxTurn, so a skid shows while the
		// key is down.
		if (Input.GetKey (KeyCode.LeftArrow)) {
			Turn(-turnSpeed);
		}

		if (Input.GetKey (KeyCode.RightArrow)) {
			Turn(turnSpeed);
		}

		if (Input.GetKeyDown (KeyCode.A)) {
			GameManager.instance.player.attack.AttackLeft();
			if (GameManager.instance.player.attack.isRanged){
				GameManager.instance.player.attack.attackHeld = true;
			}
		}
		if (Input.GetKeyDown (KeyCode.D)) {
			gyroManager.attack.AttackRight();
			if (GameManager.instance.player.attack.isRanged){
				GameManager.instance.player.attack.attackHeld = true;
			}
		}
		if (Input.GetKeyUp (KeyCode.A)) {
			// Releasing A or D ends a ranged attack; melee attacks need no release.
			if (GameManager.instance.player.attack.isRanged){
				GameManager.instance.player.attack.attackHeld = false;
				GameManager.instance.player.attack.EndLeftRangedAttack();
			}
		}
		if (Input.GetKeyUp (KeyCode.D)) {
			if (GameManager.instance.player.attack.isRanged){
				GameManager.instance.player.attack.attackHeld = false;
				GameManager.instance.player.attack.EndRightRangedAttack();
			}
		}
			
		if (Input.GetKeyDown (KeyCode.S)) {
			GameUIManager.instance.OnClick(GameUIManager.UIElement.WeaponButton, null);
		}

		//keyboard powerup shortcuts
		if(Input.GetKeyDown(KeyCode.F) && gyroManager.pm) gyroManager.pm.ActivateTokenBasedPowerup(PlayerManager.UnlockableType.Bomb);
		if(Input.GetKeyDown(KeyCode.E) && gyroManager.pm) gyroManager.pm.ActivateTokenBasedPowerup(PlayerManager.UnlockableType.HeadStart);
		if(Input.GetKeyDown(KeyCode.R) && gyroManager.pm) gyroManager.pm.ActivateTokenBasedPowerup(PlayerManager.UnlockableType.Revive);

		
		//space to boost
		if (Input.GetKeyDown(KeyCode.Space)){
			Boost();
		}
	}
}
