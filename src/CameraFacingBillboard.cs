/*
 * Turns the object to face the same way as the main camera each frame. Once stopMoving is set, it
 * instead stops turning and lays the object flat.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{
    private Camera m_Camera;
    public bool stopMoving;

	void Awake()
	{
      
		// Camera.main is looked up once and cached.
		m_Camera = Camera.main;
	}

    void Update()
    {
        
        
        if (stopMoving)
        {

            // This check holds only until the constraints become FreezeAll, so the drop of 0.4 on
            // Y and the tilt to X = -90 happen a single time.
            if (GetComponent<Rigidbody>().constraints == RigidbodyConstraints.FreezePosition)
            {
                GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
                transform.position = transform.position.addY(-0.4f);
                transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.withX(-90));
            }
        }
        else
        {
            // LookAt aims at a point one unit along the camera's forward direction, so the object
            // matches the camera's heading rather than turning toward the camera's position.
            transform.LookAt(transform.position + m_Camera.transform.rotation * Vector3.forward, Vector3.up);

        }
    }
}
