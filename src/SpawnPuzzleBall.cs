/*
 * Each time the player enters, a fresh ball replaces any previous one. Every physics step pushes
 * the ball down with an extra 100 units of force and removes it if it falls below y 0. Once the
 * ball comes near the key, the key starts moving toward the player.
 */
using UnityEngine;
using System.Collections;

public class SpawnPuzzleBall : MonoBehaviour {

    public GameObject ball;
    public Transform key;
    GameObject lastBall;
    bool keyCollected;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // Destroy past ball
            if (lastBall != null)
            {
                Destroy(lastBall);
            }
            
            lastBall = Instantiate(ball);
        }
    }

    void FixedUpdate()
    {
        if (lastBall != null)
        {
            lastBall.GetComponent<Rigidbody>().AddForce(Vector3.down * 100f);

            if (lastBall.transform.position.y < 0)
            {
                Destroy(lastBall);
            }

            // Get the key
            if (!keyCollected)
            {
                // 2 is a squared distance, so the ball must come within about 1.41 units.
                if ((lastBall.transform.position - key.position).sqrMagnitude < 2)
                {
                    StartCoroutine(MoveKey());
                }
            }
        }
    }

    IEnumerator MoveKey()
    {
        keyCollected = true;
        Transform player = GameObject.Find("Player").transform;

        // Runs until the key is destroyed; each frame it closes deltaTime × 4 of the gap, about
        // 6.7% at 60 fps.
        while (key != null)
        {
            key.position = Vector3.Lerp(key.position, player.position, Time.deltaTime * 4);
            yield return new WaitForEndOfFrame();
        }
    }
}
