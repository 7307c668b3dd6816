/*
 * Runs a scene headless from the command line: it reads options, loads a file of timed input
 * events, loads the chosen scene and steps the engine in fixed 0.02 s frames. Each frame first
 * releases the keys pressed in the frame before, then applies every event whose time has come,
 * then steps one frame. It prints a status line each time game time passes a whole second, and
 * prints the game over figures once per game over screen. It exits with 2 on an unknown option and
 * with 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Starts the game on the engine stand-in: loads a scene, feeds scripted input and runs frames, printing a
/// status line once a second of game time.
/// Usage: play [--seconds N] [--input FILE] [--scene Game|MainMenu|Store]
/// Input lines: "seconds down|up|press KEY", "seconds click PATH", "seconds drag PATH DX", "seconds tilt x,y,z",
/// "seconds background|foreground". Lines starting with # are comments.
/// </summary>
public static class Program
{
	const float FrameTime = 0.02f;

	public static int Main(string[] args) {
		float seconds = 60f;
		string inputFile = null, scene = "Game";
		// Options are read in pairs, so a last option with no value after it is ignored.
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args[i] == "--seconds") seconds = float.Parse(args[i + 1], CultureInfo.InvariantCulture);
			else if (args[i] == "--input") inputFile = args[i + 1];
			else if (args[i] == "--scene") scene = args[i + 1];
			else { Console.Error.WriteLine("Unknown option " + args[i]); return 2; }
		}
		List<string[]> events = new List<string[]>();
		if (inputFile != null) {
			foreach (string line in File.ReadAllLines(inputFile)) {
				string trimmed = line.Trim();
				// Splitting into at most four fields keeps everything after the third field in the
				// fourth one.
				if (trimmed.Length > 0 && !trimmed.StartsWith("#")) events.Add(trimmed.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries));
			}
		}

		Scenes.Register();
		Application.LoadLevel(scene);
		List<KeyCode> release = new List<KeyCode>();
		// For example, the default 60 s gives 60 / 0.02 = 3000 frames.
		int next = 0, frames = (int)Math.Round(seconds / FrameTime);
		float nextStatus = 1f;
		GameOverUIManager seen = null, shown = null;
		for (int frame = 0; frame < frames; frame++) {
			// A "press" holds its key for exactly one stepped frame, because the release comes
			// before this frame's events.
			foreach (KeyCode k in release) Input.SetKey(k, false);
			release.Clear();
			float now = frame * FrameTime;
			// Events are taken in file order, so the file must be sorted by time; an early time
			// listed after a later one waits behind it. The 1e-4 margin lets an event at 0.1 fire
			// on frame 5 even if 5 × 0.02 comes out just above 0.1.
			while (next < events.Count && float.Parse(events[next][0], CultureInfo.InvariantCulture) <= now + 1e-4f) {
				Apply(events[next++], release);
			}
			Engine.Step(1, FrameTime);
			if (Time.time >= nextStatus) {
				// Taking the larger value skips the seconds that a long frame jumped over, so no
				// backlog builds up: with nextStatus 1 and Time.time 3.4 the next line waits until
				// 4.
				nextStatus = Mathf.Max(nextStatus + 1f, (float)Math.Floor(Time.time) + 1f);
				Console.WriteLine(Status());
			}
			// The screen fills its labels in Start, so the figures are read a frame after it appears.
			GameOverUIManager gameOver = Object.FindObjectOfType<GameOverUIManager>();
			// The first frame that finds a screen only records it in seen; the next frame prints
			// its figures and marks it shown, so each screen object is printed once.
			if (gameOver && gameOver != shown) {
				if (gameOver == seen) { Console.WriteLine(GameOverFigures(gameOver.transform)); shown = gameOver; }
				else seen = gameOver;
			}
		}
		Console.WriteLine("Ran " + frames + " frames; " + Engine.exceptionCount + " script exceptions.");
		return 0;
	}

	/// <summary>
	/// Echoes the event, then acts on its verb; a verb that none of the branches knows is only
	/// echoed.
	/// </summary>
	static void Apply(string[] e, List<KeyCode> release) {
		string verb = e[1];
		Console.WriteLine("> " + string.Join(" ", e));
		if (verb == "down" || verb == "up" || verb == "press") {
			KeyCode key;
			if (!Enum.TryParse(e[2], out key)) { Console.WriteLine("No key " + e[2]); return; }
			// "down" and "press" hold the key and "up" releases it.
			Input.SetKey(key, verb != "up");
			if (verb == "press") release.Add(key);
		}
		if (verb == "tilt") {
			string[] v = e[2].Split(',');
			Input.acceleration = new Vector3(F(v[0]), F(v[1]), F(v[2]));
		}
		if (verb == "background" || verb == "foreground") Engine.ApplicationPause(verb == "background");
		if (verb == "click" || verb == "drag") {
			GameObject target = GameObject.Find(e[2]);
			if (!target) { Console.WriteLine("No active object at " + e[2]); return; }
			// A drag passes only a horizontal delta to OnDrag.
			if (verb == "drag") { target.SendMessage("OnDrag", new Vector2(F(e[3]), 0), SendMessageOptions.DontRequireReceiver); return; }
			// A click sends press, click and release in that order, as a tap would; objects
			// without these handlers are skipped.
			target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		}
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static string Label(string path) {
		GameObject go = GameObject.Find(path);
		// Prints "-" when no active object sits at the path.
		return go ? go.GetComponent<UILabel>().text : "-";
	}

	static string Status() {
		string line = string.Format(CultureInfo.InvariantCulture, "t={0:F0}s scene={1}", Time.time, Application.loadedLevelName);
		// Only the Game scene with a live GameManager adds the run figures.
		if (Application.loadedLevelName != "Game" || !GameManager.instance) return line;
		GyroManager player = GameManager.instance.player;
		return line + string.Format(CultureInfo.InvariantCulture,
			" distance={0} coins={1} state={2} health={3:F0} speed={4:F0} pieces={5} riders={6}",
			Label("HUD/Camera/TopLeft/Panel/Distance"), Label("HUD/Camera/TopLeft/Panel/Coins"), player.state,
			player.life.health, player.movement.curSpeed, ChunkManager.instance.activeChunks.Count,
			Object.FindObjectsOfType(typeof(GyroManager)).Length - 1);
	}

	static string GameOverFigures(Transform screen) {
		Transform panel = screen.Find("Camera/Anchor/Panel");
		return "Game over: distance " + panel.Find("Distance").GetComponent<UILabel>().text + ", kills " +
			panel.Find("MostKills").GetComponent<UILabel>().text + ", coins " + panel.Find("Coins").GetComponent<UILabel>().text;
	}
}
