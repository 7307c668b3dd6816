// Stand-in for the Unity engine: physics (colliders, rigidbodies, sphere and ray queries, trigger messages).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine {

public enum ForceMode { VelocityChange }

/// <summary>
/// PhysicMaterial has no members here, and no friction or bounciness enters the motion below;
/// Unity's class carries those settings.
/// </summary>
public class PhysicMaterial : Object {
}

public struct RaycastHit {
	public Vector3 point;
	public Vector3 normal;
	public float distance;
	public Collider collider;
	public int triangleIndex;
	/// <summary>
	/// This stub returns the collider's transform, while Unity returns the transform of the hit
	/// collider's attached rigidbody when there is one and the collider's transform otherwise.
	/// </summary>
	public Transform transform { get { return collider != null ? collider.transform : null; } }
}

public struct Bounds {
	public Vector3 center;
	public Vector3 size;
	public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
	public Vector3 extents { get { return size * 0.5f; } }
	public Vector3 min { get { return center - extents; } }
	public Vector3 max { get { return center + extents; } }

	internal bool Overlaps(Bounds o) {
		Vector3 a = min, b = max, c = o.min, d = o.max;
		return a.x <= d.x && c.x <= b.x && a.y <= d.y && c.y <= b.y && a.z <= d.z && c.z <= b.z;
	}

	internal float SqrDistance(Vector3 p) {
		Vector3 q = Geo.Clamp(p, min, max);
		return (p - q).sqrMagnitude;
	}

	// A ray (unit direction) meets the box within [0, maxDist], origin inside included.
	internal bool HitByRay(Vector3 o, Vector3 d, float maxDist) {
		float tIn, tOut; int axis; float sign;
		return Geo.Slab(o, d, min, max, out tIn, out tOut, out axis, out sign) && tOut >= 0 && tIn <= maxDist;
	}
}

public class Collider : Component {
	public bool enabled = true;
	public bool isTrigger;

	public Rigidbody attachedRigidbody {
		get {
			for (Transform t = transform; t != null; t = t.parent) {
				Rigidbody rb = t.GetComponent<Rigidbody>();
				if (rb != null) return rb;
			}
			return null;
		}
	}

	public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

	internal virtual bool MeetsSphere(Vector3 c, float r) { return false; }
	internal virtual bool Cast(Vector3 o, Vector3 d, float maxDist, out RaycastHit hit) { hit = default(RaycastHit); return false; }
}

public class BoxCollider : Collider {
	public Vector3 center = Vector3.zero;
	public Vector3 size = new Vector3(1, 1, 1);

	// World centre, rotation and half extents of the oriented box.
	internal void Frame(out Vector3 c, out Quaternion q, out Vector3 h) {
		Transform t = transform;
		c = t.TransformPoint(center);
		q = t.rotation;
		Vector3 s = t.lossyScale;
		h = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
	}

	public override Bounds bounds {
		get {
			Vector3 c, h; Quaternion q;
			Frame(out c, out q, out h);
			Vector3 e = Geo.Abs(q * new Vector3(h.x, 0, 0)) + Geo.Abs(q * new Vector3(0, h.y, 0)) + Geo.Abs(q * new Vector3(0, 0, h.z));
			return new Bounds(c, e * 2);
		}
	}

	internal override bool MeetsSphere(Vector3 p, float r) {
		Vector3 c, h; Quaternion q;
		Frame(out c, out q, out h);
		Vector3 l = Quaternion.Inverse(q) * (p - c);
		return (l - Geo.Clamp(l, -h, h)).sqrMagnitude <= r * r;
	}

	internal override bool Cast(Vector3 o, Vector3 d, float maxDist, out RaycastHit hit) {
		hit = default(RaycastHit);
		Vector3 c, h; Quaternion q;
		Frame(out c, out q, out h);
		Quaternion inv = Quaternion.Inverse(q);
		float tIn, tOut, sign; int axis;
		if (!Geo.Slab(inv * (o - c), inv * d, -h, h, out tIn, out tOut, out axis, out sign)) return false;
		// A ray starting inside the box does not hit it.
		if (axis < 0 || tIn < 0 || tIn > maxDist) return false;
		Vector3 n = Vector3.zero;
		n[axis] = sign;
		hit.point = o + d * tIn;
		hit.normal = q * n;
		hit.distance = tIn;
		hit.collider = this;
		hit.triangleIndex = -1;
		return true;
	}

	// Triangle (world space) against the oriented box: separating axis test in box space.
	internal bool MeetsTriangle(Vector3 c, Quaternion inv, Vector3 h, Vector3 a, Vector3 b, Vector3 d) {
		Vector3 v0 = inv * (a - c), v1 = inv * (b - c), v2 = inv * (d - c);
		Vector3 mn = Vector3.Min(v0, Vector3.Min(v1, v2)), mx = Vector3.Max(v0, Vector3.Max(v1, v2));
		if (mn.x > h.x || mx.x < -h.x || mn.y > h.y || mx.y < -h.y || mn.z > h.z || mx.z < -h.z) return false;
		Vector3 e0 = v1 - v0, e1 = v2 - v1, e2 = v0 - v2;
		if (!Geo.AxisOverlap(Vector3.Cross(e0, e1), v0, v1, v2, h)) return false;
		Vector3[] edges = { e0, e1, e2 };
		Vector3[] axes = { Vector3.right, Vector3.up, Vector3.forward };
		foreach (Vector3 e in edges)
			foreach (Vector3 u in axes)
				if (!Geo.AxisOverlap(Vector3.Cross(e, u), v0, v1, v2, h)) return false;
		return true;
	}
}

public class MeshCollider : Collider {
	public Mesh sharedMesh;
	public PhysicMaterial material;

	// World-space vertices, recomputed when the mesh or the transform pose changes.
	Vector3[] world;
	Bounds worldBounds;
	Mesh keyMesh;
	Vector3[] keyVerts;
	Vector3 keyPos, keyScale;
	Quaternion keyRot;

	internal override void OnCloned() {
		world = null;
		keyMesh = null;
		keyVerts = null;
	}

	internal Vector3[] World() {
		Mesh m = sharedMesh;
		if (m == null || m.vertices == null) return null;
		Transform t = transform;
		Vector3 p = t.position, s = t.lossyScale;
		Quaternion q = t.rotation;
		if (world != null && ReferenceEquals(m, keyMesh) && ReferenceEquals(m.vertices, keyVerts) && Geo.Same(p, keyPos)
			&& Geo.Same(s, keyScale) && q.x == keyRot.x && q.y == keyRot.y && q.z == keyRot.z && q.w == keyRot.w) {
			return world;
		}
		Vector3[] src = m.vertices;
		Vector3[] w = new Vector3[src.Length];
		Vector3 mn = Vector3.zero, mx = Vector3.zero;
		for (int i = 0; i < src.Length; i++) {
			w[i] = t.TransformPoint(src[i]);
			mn = i == 0 ? w[i] : Vector3.Min(mn, w[i]);
			mx = i == 0 ? w[i] : Vector3.Max(mx, w[i]);
		}
		worldBounds = new Bounds((mn + mx) * 0.5f, mx - mn);
		world = w; keyMesh = m; keyVerts = src; keyPos = p; keyScale = s; keyRot = q;
		return w;
	}

	public override Bounds bounds {
		get { return World() != null ? worldBounds : base.bounds; }
	}

	internal override bool MeetsSphere(Vector3 p, float r) {
		Vector3[] w = World();
		if (w == null || worldBounds.SqrDistance(p) > r * r) return false;
		int[] tri = sharedMesh.triangles;
		float r2 = r * r;
		for (int i = 0; i + 2 < tri.Length; i += 3) {
			Vector3 a = w[tri[i]], b = w[tri[i + 1]], c = w[tri[i + 2]];
			Vector3 mn = Vector3.Min(a, Vector3.Min(b, c)), mx = Vector3.Max(a, Vector3.Max(b, c));
			if (p.x + r < mn.x || p.x - r > mx.x || p.y + r < mn.y || p.y - r > mx.y || p.z + r < mn.z || p.z - r > mx.z) continue;
			if ((Geo.ClosestOnTriangle(p, a, b, c) - p).sqrMagnitude <= r2) return true;
		}
		return false;
	}

	internal override bool Cast(Vector3 o, Vector3 d, float maxDist, out RaycastHit hit) {
		hit = default(RaycastHit);
		Vector3[] w = World();
		if (w == null || !worldBounds.HitByRay(o, d, maxDist)) return false;
		int[] tri = sharedMesh.triangles;
		float best = float.PositiveInfinity;
		for (int i = 0; i + 2 < tri.Length; i += 3) {
			Vector3 a = w[tri[i]], b = w[tri[i + 1]], c = w[tri[i + 2]];
			// Moller-Trumbore, both faces.
			Vector3 e1 = b - a, e2 = c - a, pv = Vector3.Cross(d, e2);
			float det = Vector3.Dot(e1, pv);
			if (Mathf.Abs(det) < 1e-12f) continue;
			float inv = 1f / det;
			Vector3 tv = o - a;
			float u = Vector3.Dot(tv, pv) * inv;
			if (u < 0 || u > 1) continue;
			Vector3 qv = Vector3.Cross(tv, e1);
			float v = Vector3.Dot(d, qv) * inv;
			if (v < 0 || u + v > 1) continue;
			float t = Vector3.Dot(e2, qv) * inv;
			if (t < 0 || t > maxDist || t >= best) continue;
			best = t;
			Vector3 n = Vector3.Cross(e1, e2).normalized;
			if (Vector3.Dot(n, d) > 0) n = -n;
			hit.point = o + d * t;
			hit.normal = n;
			hit.distance = t;
			hit.collider = this;
			hit.triangleIndex = i / 3;
		}
		return best < float.PositiveInfinity;
	}
}

public class Rigidbody : Component {
	public Vector3 velocity;
	public float drag;

	/// <summary>The scripts push only by a change of velocity, which applies at once.</summary>
	public void AddForce(Vector3 force, ForceMode mode) {
		velocity += force;
	}
}

public static class Physics {
	public static Vector3 gravity = new Vector3(0, -9.81f, 0);
	const int DefaultLayers = ~(1 << 2);
	const float Skin = 0.05f;

	public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = DefaultLayers) {
		List<Collider> found = new List<Collider>();
		foreach (Collider c in Active()) {
			if (((1 << c.gameObject.layer) & layerMask) != 0 && c.MeetsSphere(position, radius)) found.Add(c);
		}
		return found.ToArray();
	}

	public static RaycastHit[] RaycastAll(Ray ray, float distance) {
		Vector3 d = ray.direction.normalized;
		List<RaycastHit> hits = new List<RaycastHit>();
		foreach (Collider c in Active()) {
			RaycastHit h;
			if (((1 << c.gameObject.layer) & DefaultLayers) != 0 && c.Cast(ray.origin, d, distance, out h)) hits.Add(h);
		}
		return hits.ToArray();
	}

	static List<Collider> Active() {
		List<Collider> list = new List<Collider>();
		foreach (Collider c in Engine.Live<Collider>()) {
			if (c.enabled) list.Add(c);
		}
		return list;
	}

	internal static void Step(float dt) {
		List<Collider> cols = Active();
		foreach (Rigidbody rb in Engine.Live<Rigidbody>().ToArray()) {
			if (rb != null) Move(rb, dt, cols);
		}
		Triggers(cols);
	}

	/// <summary>
	/// Only mesh colliders that are not triggers block a body here, and the body's rotation is
	/// never changed; Unity's solver resolves contacts between solid colliders of any shape and
	/// turns bodies as they collide.
	/// </summary>
	static void Move(Rigidbody rb, float dt, List<Collider> cols) {
		Vector3 v = rb.velocity + gravity * dt;
		v *= Mathf.Clamp01(1 - rb.drag * dt);
		Transform t = rb.transform;
		Vector3 old = t.position;
		Vector3 p = old + v * dt;

		// Wall contact: a solid mesh met across the ground stops the body's collider at it; the velocity into it goes.
		Vector3 reach = rb.collider != null ? rb.collider.bounds.extents : Vector3.zero;
		foreach (Collider c in cols) {
			MeshCollider mc = c as MeshCollider;
			RaycastHit h;
			if (mc == null || mc.isTrigger || Geo.Under(mc.transform, t)
				|| !mc.Cast(old, new Vector3(v.x, 0, v.z).normalized, float.PositiveInfinity, out h)) continue;
			float gap = Vector3.Dot(p - h.point, h.normal) - Vector3.Dot(reach, Geo.Abs(h.normal)) - Skin;
			if (gap < 0) { p -= gap * h.normal; v -= Vector3.Dot(v, h.normal) * h.normal; }
		}

		// Ground contact: the nearest solid mesh straight below keeps the body from sinking.
		Vector3 from = new Vector3(p.x, Mathf.Max(old.y, p.y) + 1, p.z);
		RaycastHit ground = default(RaycastHit);
		bool found = false;
		foreach (Collider c in cols) {
			MeshCollider mc = c as MeshCollider;
			RaycastHit h;
			if (mc == null || mc.isTrigger || Geo.Under(mc.transform, t)) continue;
			if (mc.Cast(from, Vector3.down, float.PositiveInfinity, out h) && (!found || h.distance < ground.distance)) {
				ground = h;
				found = true;
			}
		}
		if (found && p.y < ground.point.y + Skin && old.y >= ground.point.y - 1) {
			p.y = ground.point.y + Skin;
			Vector3 n = ground.normal.y < 0 ? -ground.normal : ground.normal;
			v -= Mathf.Min(0, Vector3.Dot(v, n)) * n;
		}
		rb.velocity = v;
		t.position = p;
	}

	// Pairs of colliders touching at the last step, in a stable order.
	static List<KeyValuePair<Collider, Collider>> touching = new List<KeyValuePair<Collider, Collider>>();
	static HashSet<KeyValuePair<Collider, Collider>> touchingSet = new HashSet<KeyValuePair<Collider, Collider>>(new PairEq());

	static void Triggers(List<Collider> cols) {
		int n = cols.Count;
		Rigidbody[] bodies = new Rigidbody[n];
		Bounds[] boxes = new Bounds[n];
		for (int i = 0; i < n; i++) {
			bodies[i] = cols[i].attachedRigidbody;
			boxes[i] = cols[i].bounds;
		}
		var now = new List<KeyValuePair<Collider, Collider>>();
		var nowSet = new HashSet<KeyValuePair<Collider, Collider>>(new PairEq());
		for (int i = 0; i < n; i++) {
			for (int j = i + 1; j < n; j++) {
				Collider a = cols[i], b = cols[j];
				if (!a.isTrigger && !b.isTrigger) continue;
				if (bodies[i] == null && bodies[j] == null) continue;
				if (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j])) continue;
				if (!boxes[i].Overlaps(boxes[j]) || !Touch(a, b)) continue;
				var pair = new KeyValuePair<Collider, Collider>(a, b);
				now.Add(pair);
				nowSet.Add(pair);
			}
		}
		var before = touching;
		var beforeSet = touchingSet;
		touching = now;
		touchingSet = nowSet;
		foreach (var p in before) {
			if (!nowSet.Contains(p) && Alive(p.Key) && Alive(p.Value)) Send(p, "OnTriggerExit");
		}
		foreach (var p in now) {
			if (Alive(p.Key) && Alive(p.Value)) Send(p, beforeSet.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
		}
	}

	static bool Touch(Collider a, Collider b) {
		BoxCollider ba = a as BoxCollider, bb = b as BoxCollider;
		MeshCollider ma = a as MeshCollider, mb = b as MeshCollider;
		// Two boxes count as touching whenever their world axis-aligned bounds overlap, so rotated
		// boxes can register contact before their faces meet; Unity tests the oriented shapes
		// themselves.
		if (ba != null && bb != null) return true;
		if (ba != null && mb != null) return BoxMesh(ba, mb);
		if (bb != null && ma != null) return BoxMesh(bb, ma);
		return false;
	}

	static bool BoxMesh(BoxCollider box, MeshCollider mesh) {
		Vector3[] w = mesh.World();
		if (w == null) return false;
		Vector3 c, h; Quaternion q;
		box.Frame(out c, out q, out h);
		Quaternion inv = Quaternion.Inverse(q);
		int[] tri = mesh.sharedMesh.triangles;
		for (int i = 0; i + 2 < tri.Length; i += 3) {
			if (box.MeetsTriangle(c, inv, h, w[tri[i]], w[tri[i + 1]], w[tri[i + 2]])) return true;
		}
		return false;
	}

	static bool Alive(Collider c) {
		return c != null && c.enabled && c.gameObject.activeInHierarchy;
	}

	static void Send(KeyValuePair<Collider, Collider> p, string message) {
		p.Key.gameObject.SendMessage(message, p.Value, SendMessageOptions.DontRequireReceiver);
		if (p.Key != null && p.Value != null) p.Value.gameObject.SendMessage(message, p.Key, SendMessageOptions.DontRequireReceiver);
	}

	class PairEq : IEqualityComparer<KeyValuePair<Collider, Collider>> {
		public bool Equals(KeyValuePair<Collider, Collider> x, KeyValuePair<Collider, Collider> y) {
			return ReferenceEquals(x.Key, y.Key) && ReferenceEquals(x.Value, y.Value);
		}
		public int GetHashCode(KeyValuePair<Collider, Collider> p) {
			return RuntimeHelpers.GetHashCode(p.Key) * 31 + RuntimeHelpers.GetHashCode(p.Value);
		}
	}
}

// Small vector helpers for the shape tests.
static class Geo {
	internal static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
	internal static Vector3 Clamp(Vector3 v, Vector3 lo, Vector3 hi) { return Vector3.Min(Vector3.Max(v, lo), hi); }
	// Slab test of a ray against an axis-aligned box: entry and exit distances, entry axis and face side.
	internal static bool Slab(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, out float tIn, out float tOut, out int axis, out float sign) {
		tIn = float.NegativeInfinity; tOut = float.PositiveInfinity; axis = -1; sign = 0;
		for (int k = 0; k < 3; k++) {
			if (Mathf.Abs(d[k]) < 1e-12f) {
				if (o[k] < lo[k] || o[k] > hi[k]) return false;
				continue;
			}
			float a = (lo[k] - o[k]) / d[k], b = (hi[k] - o[k]) / d[k], s = -1;
			if (a > b) { float x = a; a = b; b = x; s = 1; }
			if (a > tIn) { tIn = a; axis = k; sign = s; }
			tOut = Mathf.Min(tOut, b);
			if (tIn > tOut) return false;
		}
		return true;
	}

	internal static bool Same(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }

	internal static bool Under(Transform t, Transform root) {
		for (; t != null; t = t.parent) {
			if (t == root) return true;
		}
		return false;
	}

	// Projections of the triangle and of the box (half extents h, centred at 0) on axis a overlap.
	internal static bool AxisOverlap(Vector3 a, Vector3 v0, Vector3 v1, Vector3 v2, Vector3 h) {
		float p0 = Vector3.Dot(a, v0), p1 = Vector3.Dot(a, v1), p2 = Vector3.Dot(a, v2);
		float r = h.x * Mathf.Abs(a.x) + h.y * Mathf.Abs(a.y) + h.z * Mathf.Abs(a.z);
		return !(Mathf.Min(p0, Mathf.Min(p1, p2)) > r || Mathf.Max(p0, Mathf.Max(p1, p2)) < -r);
	}

	// Closest point to p on triangle abc, by the Voronoi region p falls in.
	internal static Vector3 ClosestOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c) {
		Vector3 ab = b - a, ac = c - a, ap = p - a;
		float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
		if (d1 <= 0 && d2 <= 0) return a;
		Vector3 bp = p - b;
		float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
		if (d3 >= 0 && d4 <= d3) return b;
		float vc = d1 * d4 - d3 * d2;
		if (vc <= 0 && d1 >= 0 && d3 <= 0) return a + ab * (d1 / (d1 - d3));
		Vector3 cp = p - c;
		float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
		if (d6 >= 0 && d5 <= d6) return c;
		float vb = d5 * d2 - d1 * d6;
		if (vb <= 0 && d2 >= 0 && d6 <= 0) return a + ac * (d2 / (d2 - d6));
		float va = d3 * d6 - d5 * d4;
		if (va <= 0 && (d4 - d3) >= 0 && (d5 - d6) >= 0) return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
		float sum = va + vb + vc;
		if (Mathf.Abs(sum) < 1e-20f) return a;
		return a + ab * (vb / sum) + ac * (vc / sum);
	}
}
}
