/*
 * Indexes track checkpoints by a running global number as track pieces are added and removed, and
 * answers closest-checkpoint and next-checkpoint queries. Each added track's child named
 * Checkpoints gives checkpoints numbered locally from 0 and globally from a counter that never
 * resets. Removal deletes those keys and leaves gaps in the numbering.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheckpointControl : MonoBehaviour {

	public static CheckpointControl instance;
    
    /// <summary>
    /// Keyed by TrackCheckpoint.globalIndex; entries exist only for tracks added and not yet
    /// removed.
    /// </summary>
    Dictionary<int, TrackCheckpoint> checkpoints = new Dictionary<int, TrackCheckpoint>();
    
	TrackCheckpoint currClosest;
    /// <summary>
    /// Keeps counting across all tracks. With a track of 3 checkpoints and then one of 2, the keys
    /// are 0–2 and then 3–4.
    /// </summary>
    int globalCheckIndex = 0;

	void Awake () {
		instance = this;
	}

    /// <summary>
    /// Does a linear scan for the smallest distance and returns null when no checkpoints are
    /// registered.
    /// </summary>
    public TrackCheckpoint GetCurrentCheckpoint(Vector3 playerPos)
    {
        float closestDistance = float.PositiveInfinity;
        TrackCheckpoint closest = null;

        foreach (KeyValuePair<int, TrackCheckpoint> entry in checkpoints)
        {
            TrackCheckpoint ch = entry.Value;
            float dist = Vector3.Distance(playerPos, ch.transform.position);
            if (dist < closestDistance)
            {
                closest = ch;
                closestDistance = dist;
            }
        }

        return(closest);
    }

    /// <summary>
    /// Returns null when idx+1 has no entry, for example after the newest checkpoint or when the
    /// following track was removed.
    /// </summary>
    public TrackCheckpoint GetNextCheckpoint(int idx)
    {
        if (checkpoints.ContainsKey(idx + 1))
        {
            return checkpoints[idx + 1];
        }
        return (null);
    }

	public void TrackAdded(Transform track) {
        foreach(Transform child in track) {
            if(child.name.Equals("Checkpoints")) {

                int idx = 0;
                foreach(Transform cp in child.transform) {
                    TrackCheckpoint tcp = cp.GetComponent<TrackCheckpoint>();
                    // trackPartIndex restarts at 0 for every track, while globalIndex continues
                    // from the previous tracks.
                    tcp.trackPartIndex = idx++;
                    tcp.globalIndex = globalCheckIndex++;
                    checkpoints.Add(tcp.globalIndex, tcp);
                }

                // Only the first child named Checkpoints is used.
                break;
            }
        }
	}

	public void TrackRemoved(Transform track) {
        foreach(Transform child in track) {
            if(child.name.Equals("Checkpoints")) {
                foreach(Transform cp in child.transform) {
                    TrackCheckpoint tcp = cp.GetComponent<TrackCheckpoint>();
                    // Removes by the globalIndex given at add time; the counter is not rolled
                    // back.
                    checkpoints.Remove(tcp.globalIndex);
                }

                break;
            }
        }
	}
}
