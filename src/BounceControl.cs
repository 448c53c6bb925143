/*
 * Calls BounceBack on the assigned SegwayPlayerController whenever this object collides with
 * anything not tagged Ground.
 */
using UnityEngine;

public class BounceControl : MonoBehaviour {

    public SegwayPlayerController accelListener;

    void OnCollisionEnter( Collision col )
    {
        if( !col.transform.tag.Equals( "Ground" ) )
        {
            accelListener.BounceBack();
        }
    }
}
