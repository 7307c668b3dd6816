using UnityEngine;
using System;

/// <summary>
/// Store selection and sharing. StoreID 3 would pick the Amazon store; any other value uses the
/// in-app purchase plugin.
/// </summary>
public class PluginManager : MonoBehaviour {
	public static int StoreID = 1;
	
	public static PluginManager Instance {
		get { return Singleton<PluginManager>.Instance; }
	}
	
	/// <summary>
	/// Opens a tweet page with the score filled in.
	/// </summary>
	public void PostScoreToTwitter(string score) {
		string text = "I rode " + score + " on my gyro!";
		Application.OpenURL("https://twitter.com/intent/tweet?text=" + Uri.EscapeDataString(text));
	}
}
