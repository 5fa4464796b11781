/*
 * Splits a simple 2D polygon into triangles by ear clipping. Triangulate stores the points in a
 * static field that Area and Snip read. It orders the vertices counterclockwise, then repeatedly
 * cuts off convex corners that contain no other vertex, until three remain. The result is a flat
 * index array, three indices to a triangle, into the original list.
 */
using System.Collections.Generic;
using UnityEngine;

public class Triangulator
{
	/// <summary>
	/// Shared by the helpers and replaced on every Triangulate call, so calls must not overlap.
	/// </summary>
	private static List<Vector2> _points;

	public static List<Vector2> ToVector2(List<Vector3> points) {
		List<Vector2> list = new List<Vector2>();

		for (int i = 0; i < points.Count; i++) {
			list.Add(new Vector2(points[i].x, points[i].y));
		}

		return list;
	}

	public static int[] Triangulate(List<Vector2> points) {
		List<int> indices = new List<int>();

		_points = points;
		int n = _points.Count;

		if (n < 3) {
			return indices.ToArray();
		}

		int[] V = new int[n];

		// A positive signed area means the points are counterclockwise. Otherwise V walks them
		// backward, so Snip can always expect counterclockwise order.
		if (Area() > 0) {
			for (int v = 0; v < n; v++) {
				V[v] = v;
			}
		} else {
			for (int v = 0; v < n; v++) {
				V[v] = (n - 1) - v;
			}
		}

		int nv = n;
		// If 2·nv tries pass without cutting an ear, the polygon cannot be clipped further, and
		// only the triangles found so far are returned.
		int count = 2 * nv;

		for (int m = nv - 1; nv > 2;) {
			if (count-- <= 0) {
				return indices.ToArray();
			}

			// u, m and w are three consecutive slots that wrap to 0 at nv.
			int u = m;
			if (nv <= u)
				u = 0;
			m = u + 1;
			if (nv <= m)
				m = 0;
			int w = m + 1;
			if (nv <= w)
				w = 0;

			if (Snip(u, m, w, nv, V)) {
				int a = V[u];
				int b = V[m];
				int c = V[w];

				indices.Add(a);
				indices.Add(b);
				indices.Add(c);

				// Shifting down drops the ear's middle vertex from V, so the polygon loses one
				// corner.
				for (int s = m, v = m + 1; v < nv; s++, v++) {
					V[s] = V[v];
				}

				nv--;
				count = 2 * nv;
			}
		}

		indices.Reverse();
		return indices.ToArray();
	}

	/// <summary>
	/// Shoelace formula. The unit square (0,0),(1,0),(1,1),(0,1) sums to 2, which gives an area of
	/// +1.
	/// </summary>
	private static float Area() {
		int n = _points.Count;
		float a = 0f;
		int q = n - 1;

		for (int p = 0; p < n; q = p++) {
			Vector2 pval = _points[q];
			Vector2 qval = _points[p];
			a += pval.x * qval.y - qval.x * pval.y;
		}

		return a * 0.5f;
	}

	private static bool Snip(int u, int v, int w, int n, int[] V) {
		Vector2 a = _points[V[u]];
		Vector2 b = _points[V[v]];
		Vector2 c = _points[V[w]];

		// A cross product at or below epsilon means a reflex or collinear corner, which is not an
		// ear.
		if (float.Epsilon > (((b.x - a.x) * (c.y - a.y)) - ((b.y - a.y) * (c.x - a.x)))) {
			return false;
		}

		int p;
		for (p = 0; p < n; p++)	{
			if (p == u || p == v || p == w) {
				continue;
			}

			Vector2 P = _points[V[p]];
			if (InsideTriangle(a, b, c, P)) {
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// P counts as inside when it is on the left of all three edges, so points on an edge count
	/// too.
	/// </summary>
	private static bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P) {
		float cx, cy, bx, by, ax, ay, apx, apy, bpx, bpy, cpx, cpy;
		float cCROSSap, bCROSScp, aCROSSbp;

		ax = C.x - B.x; ay = C.y - B.y;
		bx = A.x - C.x; by = A.y - C.y;
		cx = B.x - A.x; cy = B.y - A.y;
		apx = P.x - A.x; apy = P.y - A.y;
		bpx = P.x - B.x; bpy = P.y - B.y;
		cpx = P.x - C.x; cpy = P.y - C.y;

		aCROSSbp = ax * bpy - ay * bpx;
		cCROSSap = cx * apy - cy * apx;
		bCROSScp = bx * cpy - by * cpx;

		return (aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f);
	}
}
