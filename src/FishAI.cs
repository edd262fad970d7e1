/*
 * Update moves every child fish forward at 2 units per second. Every half second a coroutine
 * steers each fish: it turns the fish around if something is within 2 units ahead, and otherwise
 * adds a small random pitch and yaw. A fish above waterHeight is clamped back to it and pitched 10
 * degrees.
 */
using UnityEngine;
using System.Collections;

public class FishAI : MonoBehaviour {

    public float waterHeight;

    void Start ()
    {
        StopCoroutine("ChangeDirection");
        StartCoroutine("ChangeDirection");
    }
	
	void Update ()
    {
        // Swim
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).Translate(0, 0, 2f * Time.deltaTime);
        }
    }

    IEnumerator ChangeDirection()
    {
        while(true)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform fish = transform.GetChild(i);

                if (Physics.Raycast(fish.position, fish.forward, 2f))
                {
                    fish.Rotate(0, 180, 0);
                }
                else
                {
                    fish.Rotate(Random.Range(-10, 10), Random.Range(-20, 20), 0);
                    // Clears the roll that accumulated rotations add, keeping each fish upright.
                    fish.rotation = Quaternion.Euler(fish.eulerAngles.x, fish.eulerAngles.y, 0);
                }

                // Keep underwater
                if (fish.position.y > waterHeight)
                {
                    fish.position = new Vector3(fish.position.x, waterHeight, fish.position.z);
                    fish.rotation = Quaternion.Euler(10, fish.eulerAngles.y, 0);
                }
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    void OnEnable()
    {
        // Disabling the object stops its coroutines, so the steering loop is started again here.
        Start();
    }
}
