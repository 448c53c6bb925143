/*
 * Fades a sprite or mesh by its distance to the main camera. Alpha is 1 inside beginFadeDistance
 * and 0 beyond cutoffDistance, and falls linearly in between. Static objects get their alpha set
 * once in Start; others recompute it every frame. Work is skipped when the squared distance has
 * barely changed or the alpha would move by 0.01 or less.
 */
using UnityEngine;

public class DistanceFader : MonoBehaviour {

    public float cutoffDistance;
    public float beginFadeDistance;
    public bool isStatic;

    /// <summary>
    /// This is the last squared distance acted on, not necessarily the current one, because changes
    /// of 0.1 or less are ignored.
    /// </summary>
    [ReadOnly]
    public float distanceToCameraSquared;
    [ReadOnly]
    public float alpha;

    [ReadOnly]
    public float cutoffDistanceSquared;
    [ReadOnly]
    public float beginFadeDistanceSquared;
    
	void Start()
    {

        // Starts at 1 so that the first out-of-range check can set alpha to 0.
        alpha = 1f;
        cutoffDistanceSquared = cutoffDistance * cutoffDistance;
        beginFadeDistanceSquared = beginFadeDistance * beginFadeDistance;
        SetAlpha();
    }
	
	void Update()
    {
        if (isStatic)
            return;

		SetAlpha ();
	}

	void SetAlpha()
    {
        float distToCamSqr = Vector3.SqrMagnitude(Camera.main.transform.position - transform.position);

        // The threshold applies to squared distance, so small camera moves leave the colour
        // untouched.
        if (Mathf.Abs(distToCamSqr - distanceToCameraSquared) > 0.1f)
        {
            distanceToCameraSquared = distToCamSqr;
            // Squared distances are compared with squared limits to avoid a square root except in
            // the fade band.
            if (distanceToCameraSquared > (cutoffDistance * cutoffDistance))
            {
                //cutoff far stuff
                if (alpha > 0)
                {
                    alpha = 0;
                    // A SpriteRenderer is preferred; a MeshRenderer's material colour is used only
                    // when no sprite renderer is present.
                    SpriteRenderer sr = GetComponent<SpriteRenderer>();
                    if (sr != null)
                    {
                        sr.color = sr.color.SetA(alpha);
                    }
                    else
                    {
                        MeshRenderer mr = GetComponent<MeshRenderer>();
                        if (mr != null)
                        {
                            mr.material.color = mr.material.color.SetA(alpha);
                        }
                    }
                }
            }
            else if (distanceToCameraSquared < (beginFadeDistance * beginFadeDistance))
            {
                //within normal range
                if (alpha < 1)
                {
                    alpha = 1;
                    SpriteRenderer sr = GetComponent<SpriteRenderer>();
                    if (sr != null)
                    {
                        sr.color = sr.color.SetA(alpha);
                    }
                    else
                    {
                        MeshRenderer mr = GetComponent<MeshRenderer>();
                        if (mr != null)
                        {
                            mr.material.color = mr.material.color.SetA(alpha);
                        }
                    }
                }
            }
            else
            {
                //fading in or out
                float fadeLength = cutoffDistance - beginFadeDistance;
                // Example: with beginFadeDistance 10, cutoffDistance 20 and a camera 15 units
                // away, distanceIntoFade is 5, perc is 5/10 = 0.5, and alpha becomes 1 − 0.5 =
                // 0.5.
                float distanceIntoFade = (Mathf.Sqrt(distanceToCameraSquared) - beginFadeDistance);
                float perc = distanceIntoFade / fadeLength;
                perc = 1 - perc;
                // Changes of 0.01 or less are dropped to avoid rewriting the colour every frame.
                if (Mathf.Abs(alpha - perc) > 0.01f)
                {
                    alpha = perc;
                    SpriteRenderer sr = GetComponent<SpriteRenderer>();
                    if (sr != null)
                    {
                        sr.color = sr.color.SetA(alpha);
                    }
                    else
                    {
                        MeshRenderer mr = GetComponent<MeshRenderer>();
                        if (mr != null)
                        {
                            mr.material.color = mr.material.color.SetA(alpha);
                        }
                    }
                }
            }
        }
    }
}
