/*
 * Bounces any Player-tagged collider that enters the trigger, using jumpForce, and plays the pad's
 * sound.
 */
using UnityEngine;

public class JumpPad : MonoBehaviour
{
    public byte jumpForce = 15;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            other.GetComponent<PlayerController>().JumpPad(jumpForce);
            GetComponent<AudioSource>().Play();
        }
    }
}
