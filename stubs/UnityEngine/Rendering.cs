// Stand-in for the Unity engine: rendering data (renderers, materials, shaders, textures, cameras, particles).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine {

public class Renderer : Component {
	public bool enabled = true;
	Material[] shared = new Material[0];
	// Copies this renderer made on first access to `materials`/`material`.
	List<Material> made = new List<Material>();

	internal override void OnCloned() {
		made = new List<Material>();
	}

	public Material[] sharedMaterials {
		get { return (Material[])shared.Clone(); }
		set { shared = value != null ? (Material[])value.Clone() : new Material[0]; }
	}

	public Material[] materials {
		get {
			for (int i = 0; i < shared.Length; i++) Own(i);
			return (Material[])shared.Clone();
		}
		set { sharedMaterials = value; }
	}

	public Material material {
		get { return shared.Length > 0 ? Own(0) : null; }
		set { SetFirst(value); }
	}

	Material Own(int i) {
		if (shared[i] != null && !made.Contains(shared[i])) {
			shared[i] = new Material(shared[i]);
			made.Add(shared[i]);
		}
		return shared[i];
	}

	void SetFirst(Material m) {
		if (shared.Length == 0) shared = new Material[1];
		shared[0] = m;
	}
}

public class MeshRenderer : Renderer {
}

public class SkinnedMeshRenderer : Renderer {
}

public class TrailRenderer : Renderer {
	public float time = 5;
	public float startWidth = 1;
	public float endWidth = 1;
}

public class Shader : Object {
	static Dictionary<string, Shader> known = new Dictionary<string, Shader>();

	/// <summary>
	/// An unknown name makes and caches a new shader here, unlike Unity, where Shader.Find gives
	/// null for a shader it cannot find.
	/// </summary>
	public static Shader Find(string name) {
		Shader s;
		if (!known.TryGetValue(name, out s) || s == null) {
			s = new Shader();
			s.name = name;
			known[name] = s;
		}
		return s;
	}
}

public class Material : Object {
	public Shader shader;
	Dictionary<string, Color> colors = new Dictionary<string, Color>();
	Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
	Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

	Material() {
	}

	public Material(Material source) {
		name = source.name;
		shader = source.shader;
		colors = new Dictionary<string, Color>(source.colors);
		textures = new Dictionary<string, Texture>(source.textures);
		offsets = new Dictionary<string, Vector2>(source.offsets);
	}

	public Texture mainTexture {
		get { Texture t; return textures.TryGetValue("_MainTex", out t) ? t : null; }
		set { textures["_MainTex"] = value; }
	}

	public Color GetColor(string propertyName) {
		Color c;
		return colors.TryGetValue(propertyName, out c) ? c : default(Color);
	}

	public void SetColor(string propertyName, Color value) {
		colors[propertyName] = value;
	}

	public void SetTextureOffset(string propertyName, Vector2 offset) {
		offsets[propertyName] = offset;
	}

	// One `key=value` a line: `shader=Name` or a colour `_Color=(r,g,b,a)`.
	internal static Material FromMat(string text) {
		Material m = new Material();
		foreach (string raw in text.Split('\n')) {
			string line = raw.Trim();
			int eq = line.IndexOf('=');
			if (eq <= 0 || line.StartsWith("//")) continue;
			string key = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
			if (key == "shader") {
				m.shader = Shader.Find(value);
			} else if (value.StartsWith("(") && value.EndsWith(")")) {
				string[] p = value.Substring(1, value.Length - 2).Split(',');
				float[] f = { 0, 0, 0, 1 };
				for (int i = 0; i < p.Length && i < 4; i++) f[i] = float.Parse(p[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
				m.SetColor(key, new Color(f[0], f[1], f[2], f[3]));
			}
		}
		return m;
	}
}

public class Texture : Object {
	internal int width, height;
}

public class Texture2D : Texture {
	public Texture2D(int width, int height) {
		this.width = width;
		this.height = height;
	}
}

public class RenderTexture : Texture {
	public static RenderTexture active;
	internal int depth;

	public RenderTexture(int width, int height, int depth) {
		this.width = width;
		this.height = height;
		this.depth = depth;
	}

	// No graphics memory is held here, so there is nothing to free.
	public void Release() { }
}

public class Camera : Behaviour {
	public float fieldOfView = 60;
	public float depth;
	public RenderTexture targetTexture;

	// Viewport x/y in 0..1 and z as the distance in front of the camera give a world point.
	public Vector3 ViewportToWorldPoint(Vector3 v) {
		float aspect = targetTexture != null && targetTexture.height > 0
			? (float)targetTexture.width / targetTexture.height
			: (float)Screen.width / Screen.height;
		float halfH = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * v.z;
		Vector3 local = new Vector3((v.x * 2 - 1) * halfH * aspect, (v.y * 2 - 1) * halfH, v.z);
		return transform.position + transform.rotation * local;
	}
}

public class ParticleSystem : Component {
	public Color startColor = new Color(1, 1, 1, 1);
	bool playing;

	public bool isPlaying { get { return playing; } }

	/// <summary>
	/// Play only sets the flag read by isPlaying. Unlike Unity, no particles are emitted or
	/// simulated.
	/// </summary>
	public void Play() {
		playing = true;
	}

	public void Stop() {
		playing = false;
	}
}
}
