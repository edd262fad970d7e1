/*
 * Records, each physics step, how far the platform moved since the previous step, so others can
 * read it from relativePosition.
 */
using UnityEngine;

public class MovingPlateform : MonoBehaviour {

    [HideInInspector]
    public Vector3 relativePosition;
    Vector3 lastPosition;

	void Start ()
    {
        lastPosition = transform.position;
	}
	
	void FixedUpdate ()
    {
        relativePosition = transform.position - lastPosition;
        lastPosition = transform.position;
	}
}
