/*
 * Test helpers advance the engine in fixed 0.02-second steps: Start resets state and loads a
 * scene, Seconds and Press advance frames, Click sends a tap without stepping, and Label reads
 * text.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a scene as play does: a fresh engine, an emptied saved-settings folder, the registered scenes, then frames.
/// </summary>
public static class Run
{
	public const float Frame = 0.02f;

	public static void Start(string scene, Action prepare = null) {
		Engine.Reset();
		Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, "Saved");
		// Deleting the folder means no saved data from an earlier test can leak into this one.
		if (Directory.Exists(Application.persistentDataPath)) Directory.Delete(Application.persistentDataPath, true);
		Directory.CreateDirectory(Application.persistentDataPath);
		// Number formatting and parsing then follow the invariant culture, whatever the machine's
		// locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// The callback runs before the scene loads, so the scene sees what it sets up.
		if (prepare != null) prepare();
		Scenes.Register();
		Application.LoadLevel(scene);
		Engine.Step(1, Frame);
	}

	/// <summary>
	/// Rounds to whole frames, e.g. 0.5 s gives 25 steps.
	/// </summary>
	public static void Seconds(float seconds) { Engine.Step((int)Math.Round(seconds / Frame), Frame); }

	public static void Press(KeyCode key) {
		// The key is held for one frame and released for the next, so both the press and the
		// release are seen.
		Input.SetKey(key, true);
		Engine.Step(1, Frame);
		Input.SetKey(key, false);
		Engine.Step(1, Frame);
	}

	public static void Click(string path) {
		GameObject target = GameObject.Find(path);
		Assert.True(target, "no active object at " + path);
		// DontRequireReceiver lets objects without these handlers pass silently.
		target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
	}

	public static string Label(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }
}
