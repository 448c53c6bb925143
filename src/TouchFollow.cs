/*
 * Moves the object to the world position of touch touchID, or of the mouse when touchID is -1,
 * with z flattened to 0. When that touch is absent, it disables the trail and parks the object at
 * screen point (-1,-1).
 */
using UnityEngine;

public class TouchFollow : MonoBehaviour {
	public int touchID;
	public Camera listenCamera;

	private TrailRenderer trail;
    private bool trailEnabled;
    private Vector3 lastPosition;

	void Awake () {
		trail = GetComponentInChildren<TrailRenderer>();
	}

	void Update () {
        // lastPosition is taken before the move, so the trail turns back on a frame after a touch
        // is seen and the position has changed.
        if (trailEnabled && lastPosition != transform.position )
        {
            trail.enabled = true;
        }
        lastPosition = transform.position;

        // Touch indices shift as fingers lift, so a follower tracks whichever touch currently
        // holds its index.
        if (touchID < Input.touchCount && touchID >= 0)
        {
            Touch t = Input.GetTouch(touchID);
            trailEnabled = true;
            transform.position = listenCamera.ScreenToWorldPoint(t.position);
            transform.position = transform.position.withZ(0f);
        }
		else if(touchID == -1)
		{
			trailEnabled = true;
			transform.position = listenCamera.ScreenToWorldPoint(Input.mousePosition);
			transform.position = transform.position.withZ(0f);
		}
		else
		{
            trailEnabled = false;
            trail.enabled = false;
            transform.position = listenCamera.ScreenToWorldPoint(new Vector2(-1,-1));
		}
	}
}
