// Stand-in for the Unity engine: meshes (read from Wavefront OBJ text) and the mesh filter component.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine {

public class Mesh : Object {
	public Vector3[] vertices = new Vector3[0];
	public Vector3[] normals = new Vector3[0];
	public int[] triangles = new int[0];

	// Reads `v`, `vn` and `f` lines; polygons are fan-triangulated and every distinct
	// (position, normal) pair becomes one vertex. Faces without normals get their face normal.
	internal static Mesh FromObj(string text) {
		List<Vector3> pos = new List<Vector3>(), nrm = new List<Vector3>();
		List<Vector3> outV = new List<Vector3>(), outN = new List<Vector3>();
		List<int> tris = new List<int>();
		Dictionary<long, int> seen = new Dictionary<long, int>();
		int face = 0;
		foreach (string raw in text.Split('\n')) {
			string[] tok = raw.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (tok.Length == 0) continue;
			if (tok[0] == "v" && tok.Length >= 4) {
				pos.Add(Vec(tok));
			} else if (tok[0] == "vn" && tok.Length >= 4) {
				nrm.Add(Vec(tok));
			} else if (tok[0] == "f" && tok.Length >= 4) {
				int count = tok.Length - 1;
				int[] vi = new int[count], ni = new int[count];
				for (int k = 0; k < count; k++) {
					string[] parts = tok[k + 1].Split('/');
					vi[k] = Index(parts[0], pos.Count);
					ni[k] = parts.Length >= 3 && parts[2].Length > 0 ? Index(parts[2], nrm.Count) : -1;
				}
				Vector3 faceNormal = Vector3.Cross(pos[vi[1]] - pos[vi[0]], pos[vi[2]] - pos[vi[0]]).normalized;
				int[] outIdx = new int[count];
				for (int k = 0; k < count; k++) {
					// Vertices without a normal are kept apart per face, since each takes its face's normal.
					long key = ni[k] >= 0 ? ((long)vi[k] << 32) | (uint)ni[k] : ((long)vi[k] << 32) | (uint)(-2 - face);
					int idx;
					if (!seen.TryGetValue(key, out idx)) {
						idx = outV.Count;
						outV.Add(pos[vi[k]]);
						outN.Add(ni[k] >= 0 ? nrm[ni[k]] : faceNormal);
						seen[key] = idx;
					}
					outIdx[k] = idx;
				}
				for (int k = 1; k + 1 < count; k++) {
					tris.Add(outIdx[0]);
					tris.Add(outIdx[k]);
					tris.Add(outIdx[k + 1]);
				}
				face++;
			}
		}
		Mesh m = new Mesh();
		m.vertices = outV.ToArray();
		m.normals = outN.ToArray();
		m.triangles = tris.ToArray();
		return m;
	}

	static Vector3 Vec(string[] tok) {
		return new Vector3(Num(tok[1]), Num(tok[2]), Num(tok[3]));
	}

	static float Num(string s) {
		return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	// OBJ indices count from 1; negative ones count back from the latest element.
	static int Index(string s, int count) {
		int i = int.Parse(s, CultureInfo.InvariantCulture);
		return i < 0 ? count + i : i - 1;
	}
}

public class MeshFilter : Component {
	public Mesh sharedMesh;
}
}
