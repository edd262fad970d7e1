/*
 * Tells the player controller to start climbing, passing this surface's yaw, when the player
 * enters, and to stop climbing when the player leaves.
 */
using UnityEngine;

public class Climbable : MonoBehaviour {

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            other.GetComponent<PlayerController>().EnterClimb(transform.eulerAngles.y);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            other.GetComponent<PlayerController>().ExitClimb();
        }
    }
}
