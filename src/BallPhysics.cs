/*
 * A player attack pushes the ball away from the attacker's root; the push grows with distance
 * because the offset is not normalized.
 */
using UnityEngine;

public class BallPhysics : MonoBehaviour
{
    private Rigidbody body;
    public int force = 100;

    void Start()
    {
        body = GetComponent<Rigidbody>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("PlayerAttack"))
        {
            body.AddForce((transform.position - other.transform.root.position) * force, ForceMode.Acceleration);
        }
        else if (other.CompareTag("Swim"))
        {
            body.velocity = new Vector3(body.velocity.x, body.velocity.y * 0.4f, body.velocity.z);
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Swim"))
        {
            body.AddForce(Vector3.up * 1.5f);
        }
    }
}
