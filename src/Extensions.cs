/*
 * Return a copy of a Vector3 with one coordinate added to or replaced, or of a Color with a new
 * alpha; since both are structs, the original stays unchanged.
 */
using UnityEngine;

public static class Extensions {

	public static Vector3 addX(this Vector3 v, float x) {
		return new Vector3(v.x + x, v.y, v.z);
	}

	public static Vector3 addY(this Vector3 v, float y) {
		return new Vector3(v.x, v.y + y, v.z);
	}

	public static Vector3 withX(this Vector3 v, float x) {
		return new Vector3(x, v.y, v.z);
	}

	public static Vector3 withY(this Vector3 v, float y) {
		return new Vector3(v.x, y, v.z);
	}

	public static Vector3 withZ(this Vector3 v, float z) {
		return new Vector3(v.x, v.y, z);
	}

	public static Color SetA(this Color c, float a) {
		return new Color(c.r, c.g, c.b, a);
	}
}
