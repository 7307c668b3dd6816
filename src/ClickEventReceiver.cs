using UnityEngine;

/// <summary>
/// This is a generic interface receiver. Attach this to buttons and other UI elements to have them interact with
/// the interface through a Game UI Manager.
/// </summary>

public class ClickEventReceiver : MonoBehaviour
{
	public GameUIManager target;
	public GameUIManager.UIElement thisElement;
	
	GameUIManager GetManager ()
	{
		return GameUIManager.instance;
	}
	
	void OnHover (bool isOver)
	{
		GetManager().OnHover(isOver, thisElement);
	}

	void OnPress (bool isDown)
	{
		GetManager().OnPress(isDown, thisElement);
	}

	void OnClick ()
	{
		GetManager().OnClick(thisElement, this.gameObject);
	}

	void OnDoubleClick ()
	{
		GetManager().OnDoubleClick(thisElement);
	}

	void OnSelect (bool selected)
	{
		GetManager().OnSelect(selected, thisElement);
	}
	
	void OnDrag (Vector2 delta)
	{
		GetManager().OnDrag(delta, thisElement);
	}

	void OnDrop (GameObject drag)
	{
		GetManager().OnDrop(drag, thisElement);
	}
	
	void OnInput (string text)
	{
		GetManager().OnInput(text, thisElement);
	}
	
	void OnTooltip (bool show)
	{
		GetManager().OnTooltip(show, thisElement);
	}

	void OnScroll (float delta)
	{
		GetManager().OnScroll(delta, thisElement);
	}

	void OnKey (KeyCode key)
	{
		GetManager().OnKey(key, thisElement);
	}
}
