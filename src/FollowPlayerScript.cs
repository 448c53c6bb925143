using UnityEngine;

/// <summary>
/// Keeps this object under the player, just below ground height.
/// </summary>
public class FollowPlayerScript : MonoBehaviour {

    public Transform player;

	// Use this for initialization
	void Start ()
    {
        // Placed just below zero height, likely to avoid z-fighting with the ground.
        transform.position = player.position.withY(-0.01f);
	}
	
	// Update is called once per frame
	void Update () {
        transform.position = player.position.withY(-0.01f);
    }
}
