using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Challenges shown together; a group that allows it may be mirrored.
/// </summary>
public class ChallengeGroup : MonoBehaviour {

	public List<Challenge> challenges = new List<Challenge>();
	public bool allowFlip;

	public float GetProgress () {
		if (challenges.Count == 0) {
			return 0f;
		}
		float sum = 0f;
		foreach (Challenge c in challenges) {
			sum += c.progress;
		}
		return sum / challenges.Count;
	}
}
