/*
 * Gives a festival tent a random tent sprite and keeps exactly one of its flag objects at random.
 * It removes random entries until one remains and then activates that survivor. With an empty flag
 * list, nothing is activated.
 */
using UnityEngine;
using System.Collections.Generic;

public class FestivalTentRandomizer : MonoBehaviour {

	public List<GameObject> penants;
	public List<GameObject> flags;
	public List<GameObject> props;
	public List<Sprite> tents;

	void Awake () {
        // The integer Random.Range excludes its upper bound, so any index in the list can be
        // picked.
        GetComponent<SpriteRenderer>().sprite = tents[Random.Range(0, tents.Count)];

        while(flags.Count > 1) {
            flags.RemoveAt(Random.Range(0, flags.Count));
        }
        foreach(GameObject go in flags) {
            go.SetActive(true);
        }
	}
}
