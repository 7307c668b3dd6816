/*
 * Grows an object uniformly and moves it down each frame, speeding up over time, then destroys it
 * once its scale passes 300.
 */
using UnityEngine;

public class SuperExplosion : MonoBehaviour {
	Transform trans;
	float scale;
	float scaleSpeed = 75;
	// Use this for initialization
	void Start () {
		trans = transform;
		scale = trans.localScale.x;
	}
	
	// Update is called once per frame
	void Update () {
		scale += Time.deltaTime * scaleSpeed;
		// Speed grows in proportion to itself, so the growth is close to exponential.
		scaleSpeed += Time.deltaTime * scaleSpeed;
		trans.localScale = new Vector3(scale, scale, scale);
		// Also sets local x and z to zero on every frame.
		trans.localPosition = new Vector3(0, trans.localPosition.y -(scaleSpeed * 0.5f * Time.deltaTime), 0);

		if(scale > 300)
			GameObject.Destroy(gameObject);
	}
}
