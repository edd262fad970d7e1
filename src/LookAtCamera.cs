/*
 * Turns the object to face the main camera each time it is about to be rendered.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour {

	void OnWillRenderObject ()
    {
        transform.LookAt(Camera.main.transform.position);
	}
}
