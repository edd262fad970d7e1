/*
 * Each time the player enters the trigger, a ball appears at the second child and is thrown with a
 * sideways push from -10 to 9. Spawning stops after 31 balls.
 */
using UnityEngine;

public class BallSpawner : MonoBehaviour
{
    public GameObject ballPrefab;
    private int ballCount;

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player") || ballCount > 30)
            return;

        GameObject newObj = Instantiate(ballPrefab, transform.GetChild(1).position, Quaternion.identity);
        newObj.GetComponent<Rigidbody>().AddForce(-10, 30, Random.Range(-10, 10));
        ballCount++;
    }
}
