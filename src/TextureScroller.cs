/*
 * Scrolls the vertical texture offset of the renderer's material at index id.
 */
using UnityEngine;

public class TextureScroller : MonoBehaviour {

	public float increment;
	public int id;

	private Material mat;
	private float offset;

	void Start () {
		mat = GetComponent<Renderer>().materials[id];
	}
	
	void Update () {
		// Scaling by deltaTime × 60 makes increment the amount per sixtieth of a second. Example:
		// 0.01 gives 0.6 per second at any frame rate.
		offset += increment * Time.deltaTime * 60;
		mat.SetTextureOffset("_MainTex", new Vector2(0, offset));
	}
}
