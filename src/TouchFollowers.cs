/*
 * Keeps at least one TouchFollow per active touch. Each LateUpdate creates followers for touch
 * indices beyond the current child count, parented here, with their touchID and camera. Followers
 * are never destroyed, so the child count stays at the highest simultaneous touch count. Example:
 * with 2 children and 3 touches, one follower with ID 2 is created.
 */
using UnityEngine;

public class TouchFollowers : MonoBehaviour {

	public static TouchFollowers instance;

	public GameObject MouseFollowerPrefab;
	public Camera listenCamera;

    void Start() {
		instance = this;
    }

	void LateUpdate () {
		//add a follower for every new touch
		for (int i = transform.childCount; i < Input.touchCount; i++)
		{
			GameObject newGO = (GameObject) Instantiate(MouseFollowerPrefab, listenCamera.ScreenToWorldPoint(Input.GetTouch(i).position), Quaternion.identity);
			newGO.transform.parent = this.transform;
			newGO.GetComponent<TouchFollow>().touchID = i;
			newGO.GetComponent<TouchFollow>().listenCamera = listenCamera;
		}
	}
}
