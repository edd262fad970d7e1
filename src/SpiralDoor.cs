/*
 * Plays the open clip when the player enters the trigger and the close clip when the player
 * leaves.
 */
using UnityEngine;

public class SpiralDoor : MonoBehaviour {

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            GetComponent<Animation>().Play("spiral_door_open");
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            GetComponent<Animation>().Play("spiral_door_close");
        }
    }
}
