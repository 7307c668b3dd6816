/*
 * Renders targetCamera into a screen-sized render texture shown on a plane, and fades the plane
 * through the alpha of the material's tint color. SetCameraBlur(0) detaches the camera and hides
 * the plane. A nonzero amount reattaches the camera and sets alpha to 1 - amount. PauseBlur hides
 * the plane but keeps the stored amount, so ResumeBlur can bring it back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraBlur : MonoBehaviour {
	public static CameraBlur Instance;
	public RenderTexture renderTexture;
	public Material blurPlaneMaterial;
	public Camera targetCamera;
	public Transform planeTrans;
	public Vector3 oriScale;
	private float ScreenHeight = 768;
  private float ScreenWidth = 1024;
	private Vector3 MatrixScale;
	private Vector3 MatrixTranslation;

	public string colorName = "_TintColor";
	public float planeAlpha = 0.8f;
	public int renderTargetDepth = 32;
	private float currentBlur;

	void Awake(){
		Instance = this;
	}

  /// <summary>
  /// Height stays 768 and width follows the aspect ratio: a 1920x1080 screen gives 768 * 1.777 ≈
  /// 1365.3 for this object's scale.
  /// </summary>
  void CalcMatrix() {
      Vector2 viewPortSize = new Vector2(Screen.width, Screen.height);
      float r = (viewPortSize.x / viewPortSize.y);
      ScreenWidth = ScreenHeight * r;
      transform.localScale = new Vector3(ScreenWidth, ScreenHeight, 1);
  }

	void Start () {
		oriScale = planeTrans.localScale;
	  CalcMatrix();
		// The texture is never null, so the coroutine finishes inside StartCoroutine, and
		// SetCameraBlur(0) then clears its camera assignment so the overlay starts hidden.
		StartCoroutine("StartRoutine");
		SetCameraBlur( 0 );
	}

	IEnumerator StartRoutine () {
		renderTexture =  new RenderTexture(Screen.width, Screen.height, renderTargetDepth);
		while(renderTexture == null){
			yield return new WaitForFixedUpdate();
		}

		RenderTexture.active = renderTexture;
		if(blurPlaneMaterial) {
			blurPlaneMaterial.mainTexture = renderTexture;
		}

		if(targetCamera){
			targetCamera.targetTexture = renderTexture;
		}
	}

	public void SetCameraBlur( float amount ){
		currentBlur = amount;
		if( amount == 0 ) {
			if(targetCamera){
				targetCamera.targetTexture = null;
			}
			if(blurPlaneMaterial != null) {
				Color currentColor = blurPlaneMaterial.GetColor(colorName);
				currentColor.a = 0f;
				blurPlaneMaterial.SetColor(colorName, currentColor);
			}

		} else {
			if(targetCamera){
				RenderTexture.active = renderTexture;
				targetCamera.targetTexture = renderTexture;
			}

			if(blurPlaneMaterial != null) {
				Color currentColor = blurPlaneMaterial.GetColor(colorName);
				// An amount of 0.3 gives alpha 0.7, and 1 gives a fully transparent plane while
				// the camera still renders to the texture.
				currentColor.a = 1-amount;
				blurPlaneMaterial.SetColor(colorName, currentColor);

			}
		}
	}

	public void PauseBlur() {
		// SetCameraBlur(0) overwrites currentBlur, so it is saved and written back for ResumeBlur.
		float blurPos = currentBlur;
		SetCameraBlur(0);
		currentBlur = blurPos;
	}

	public void ResumeBlur() {
		SetCameraBlur(currentBlur);
	}

	void OnDestroy() {
		renderTexture.Release();
	}
}
