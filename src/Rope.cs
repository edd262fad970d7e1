/*
 * Draws a line from this body to an anchor at jointPos from its start position, and attaches the
 * spring joint at that same anchor. Player attacks push the body away from the attacker.
 */
using UnityEngine;

public class Rope : MonoBehaviour {

    LineRenderer lr;
    public Vector3 jointPos;

	void Start ()
    {
        lr = GetComponent<LineRenderer>();

        // Default direction
        lr.SetPosition(1, jointPos + transform.position);
        GetComponent<SpringJoint>().connectedAnchor = transform.position + jointPos;
	}
	
	void OnWillRenderObject ()
    {
        lr.SetPosition(0, transform.position);
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("PlayerAttack"))
        {
            GetComponent<Rigidbody>().AddForce((transform.position - other.transform.root.position) * 200);
        }
    }
}
