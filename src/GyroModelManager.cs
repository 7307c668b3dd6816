/*
 * Picks the gyro's body texture from its share of health and relays attack callbacks to the attack
 * controller. Start takes the materials from the child skinned mesh: the player has matte, chrome
 * and additive slots and keeps its chrome colors, other gyros have matte and additive. Each Update
 * reclassifies health against the HealthController reached through gyroManager, and the state
 * setter swaps the texture only when the band changes, on chrome for the player and on matte
 * otherwise.
 */
using UnityEngine;
using System.Collections;

public class GyroModelManager : BaseController {
	public SkinnedMeshRenderer mesh;
	public Material matte;
	public Material chrome;
	public Material effects_additive;
	private Color initialColor;
	private Color initialReflectColor;
	public Texture high, med, low;
	public enum GyroState {HighHP,MedHP,LowHP}
	
	private GyroState _currentGyroState;
	public GyroState currentGyroState {
		get{return _currentGyroState;}
		set {
			// Texture writes happen only on a band change, not every frame.
			if (value != _currentGyroState){
				_currentGyroState = value;
				 if (gyroManager.isPlayer) {
					switch (_currentGyroState){
					case GyroState.HighHP:
						chrome.mainTexture = high;
						break;
					case GyroState.MedHP:
						chrome.mainTexture = med;
						break;
					case GyroState.LowHP:
						chrome.mainTexture = low;
						break;
					}
				 }else {
					switch (_currentGyroState){
					case GyroState.HighHP:
						matte.mainTexture = high;
						break;
					case GyroState.MedHP:
						matte.mainTexture = med;
						break;
					case GyroState.LowHP:
						matte.mainTexture = low;
						break;
					}
				}
			}
		}
	}
	
	private void Start(){
		mesh = GetComponentInChildren<SkinnedMeshRenderer>();
		
		if (gyroManager.isPlayer) {
			// Slot order on the player mesh is matte, chrome, additive; the initial chrome colors
			// are kept for GoBlackTemporarily to restore.
			matte = mesh.materials[0];
			chrome = mesh.materials[1];
			effects_additive = mesh.materials[2];
			high = AssetManager.instance.gyroHi;
			med = AssetManager.instance.gyroMed;
			low = AssetManager.instance.gyroLow;
			initialColor = chrome.GetColor("_Color");
			initialReflectColor = chrome.GetColor("_ReflectColor");
		}else {
			matte = mesh.materials[0];
			effects_additive = mesh.materials[1];
		}
	}
	
	public override void Update(){
		base.Update();
		AttemptChangeState();
	}
	
	public void EnableGyro()
	{
		mesh.renderer.enabled = true;
	}
	
	public void DisableGyro()
	{
		mesh.renderer.enabled = false;
	}
	
	public IEnumerator GoBlackTemporarily(float time)
	{
		// Blackens the chrome for time seconds, then restores the colors saved in Start.
		chrome.SetColor("_Color",Color.black);
		chrome.SetColor("_ReflectColor",Color.black);
		yield return new WaitForSeconds(time);
		chrome.SetColor("_Color",initialColor);
		chrome.SetColor("_ReflectColor",initialReflectColor);
	}
	
	private void AttemptChangeState()
	{
		// Bands by share of totalHealth: under 33% is low, under 66% medium, otherwise high. With
		// totalHealth 100 and health 50, 50 is not under 33 but is under 66, so MedHP.
		if ( CheckUnder(gyroManager.life.health,gyroManager.life.totalHealth*0.33f)){
			currentGyroState = GyroState.LowHP;
		}
		else if (CheckUnder(gyroManager.life.health,gyroManager.life.totalHealth*0.66f)){
			currentGyroState = GyroState.MedHP;
		}
		else{
			currentGyroState = GyroState.HighHP;
		}
	}
	
	private bool CheckUnder(float testing, float testAgainst)
	{
		if (testing<testAgainst){return true;}
		return false;
	}
	
	/// <summary>
	/// Each relay forwards one attack phase to the attack controller with no checks of its own.
	/// </summary>
	private void RegisterLeftAttack(){
		gyroManager.attack.RegisterLeftAttack();
	}
	
	private void RegisterRightAttack(){
		gyroManager.attack.RegisterRightAttack();
	}
	
	private void EndLeftAttack(){
		gyroManager.attack.EndLeftAttack();
	}

	private void EndRightAttack(){
		gyroManager.attack.EndRightAttack();
	}
	
	private void StartLeftAttack(){
		gyroManager.attack.StartLeftRangedAttack();
	}
	
	private void StartRightAttack(){
		gyroManager.attack.StartRightRangedAttack();
	}
	
	private void EndLeftRangedAttack(){
		gyroManager.attack.EndLeftRangedAttack();
	}
	
	private void EndRightRangedAttack(){
		gyroManager.attack.EndRightRangedAttack();
	}
}
