/*
 * Replaces a placement marker with a copy of the Obstacle when loaded. The copy uses the marker's
 * x and z, the Obstacle's own y, and the marker's rotation, and is parented beside the marker. The
 * marker object is then destroyed.
 */
using UnityEngine;

public class ObstacleSpawner : MonoBehaviour {
    public Transform Obstacle;

    void Awake()
    {
        Vector3 pos = transform.position.withY(Obstacle.position.y);

        Transform copy = (Transform)Instantiate(Obstacle, pos, transform.rotation);
        copy.parent = transform.parent;
        Destroy(this.gameObject);
    }

	void OnDrawGizmos() {
		DrawIcon(gameObject, 4);
	}

	private void DrawIcon(GameObject gameObject, int idx) {
	}

	private GUIContent GetTextures(string baseName, string postFix, int index) {
        return null;
	}
}
