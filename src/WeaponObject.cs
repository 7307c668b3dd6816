/// <summary>
/// One weapon a fighter carries; the cooldown and animation speed are filled from the stat data.
/// </summary>
public class WeaponObject {
	public string weaponName;
	public PlayerManager.UnlockableType weaponType;
	public float coolDownValue;
	public float animationSpeedModifier;
}
