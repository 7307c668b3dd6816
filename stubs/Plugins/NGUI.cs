// Stand-in for the NGUI widget library: labels, sprites, sliders and image buttons as plain data on the
// stand-in engine. The host plays NGUI's input part by sending OnPress, OnClick and OnDrag to a widget's object.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName = "";
	public void MakePixelPerfect() { }
}

public class UISlicedSprite : UISprite { }

public class UIImageButton : MonoBehaviour
{
	public string normalSprite, hoverSprite, pressedSprite;
}

public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	float value = 1f;

	/// <summary>Kept within 0..1, as NGUI's slider does.</summary>
	public float sliderValue {
		get { return value; }
		set { this.value = Mathf.Clamp01(value); }
	}

	/// <summary>A drag by the user moves the value by the drag's x (in slider widths) and tells the receiver.</summary>
	void OnDrag(Vector2 delta) {
		sliderValue = Mathf.Clamp01(sliderValue + delta.x);
		if (eventReceiver) eventReceiver.SendMessage("OnSliderChange", sliderValue, SendMessageOptions.DontRequireReceiver);
	}
}

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state) { go.SetActiveRecursively(state); }
}
