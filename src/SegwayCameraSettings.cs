using UnityEngine;

public class SegwayCameraSettings : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Orthographic sorting orders transparent sprites by depth along the view direction rather
        // than by distance to the camera.
        GetComponent<Camera>().transparencySortMode = TransparencySortMode.Orthographic;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
