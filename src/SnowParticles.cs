/*
 * Keeps the snow emitter 10 units above the point the player will reach in one second at the
 * current velocity, so snow falls where the player is heading; the gizmo marks that point.
 */
using UnityEngine;

public class SnowParticles : MonoBehaviour
{
    Rigidbody playerBody;

	void Start ()
    {
        playerBody = GameObject.Find("Player").GetComponent<Rigidbody>();
    }
	
	void Update ()
    {
        // Look to forward snow blast
        transform.position = PlayerController.playerT.position + playerBody.velocity + Vector3.up * 10;
    }

    void OnDrawGizmosSelected ()
    {
        if (Application.isPlaying)
        {
            Gizmos.DrawSphere(PlayerController.playerT.position + playerBody.velocity, 0.5f);
        }
    }
}
