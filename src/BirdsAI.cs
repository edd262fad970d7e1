/*
 * Makes a flock of child birds hop in random directions on independent timers until the player
 * enters this trigger. Then every bird tilts upward, plays the fly clip and moves along its local
 * x axis until the whole group is destroyed three seconds later. The per-child array holds the
 * next hop time while idle and is reused as the flight speed once flying.
 */
using UnityEngine;
using System.Collections;

public class BirdsAI : MonoBehaviour {

    /// <summary>
    /// Sized once from the child count in Start, and indexed by sibling position everywhere else.
    /// </summary>
    private float[] nextJumps;
    private bool flying;

	void Start ()
    {
        nextJumps = new float[transform.childCount];    
	}
	
	void Update ()
    {
        // Jump around each tree
        if (!flying)
        {
            for (int i = 0; i < nextJumps.Length; i++)
            {
                if (nextJumps[i] < Time.time)
                {
                    // Random.Range with ints excludes the upper bound, so the next hop comes 1.0
                    // to 4.9 seconds later.
                    nextJumps[i] = Time.time + Random.Range(10, 50) / 10f;

                    transform.GetChild(i).rotation = Quaternion.Euler(0, Random.Range(0, 360), 0);
                    transform.GetChild(i).GetComponent<Animation>().clip = transform.GetChild(i).GetComponent<Animation>().GetClip("bird_jump");
                    transform.GetChild(i).GetComponent<Animation>().Play();
                    // Switches back to the idle clip half a second after the hop.
                    StartCoroutine(IdleAnim(i));
                }
            }
        }  
        // Fly away when the player enters the area
        else
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                // Forward (after rotation)
                transform.GetChild(i).Translate(nextJumps[i] * Time.deltaTime, 0, 0);
            }
        }
	}

    IEnumerator IdleAnim(int id)
    {
        yield return new WaitForSeconds(0.5f);
        transform.GetChild(id).GetComponent<Animation>().clip = transform.GetChild(id).GetComponent<Animation>().GetClip("bird_idle");
        transform.GetChild(id).GetComponent<Animation>().Play();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // Cancels pending idle switches so they cannot replace the fly clip.
            StopAllCoroutines();

            for (int i = 0; i < transform.childCount; i++)
            {
                // Set rotation (fly up)
                transform.GetChild(i).rotation = Quaternion.Euler(0, Random.Range(0, 360), Random.Range(50, 85));
                transform.GetChild(i).GetComponent<Animation>().clip = transform.GetChild(i).GetComponent<Animation>().GetClip("bird_fly");
                transform.GetChild(i).GetComponent<Animation>().Play();
                // The slot now holds a speed of 7.0 to 8.9 units per second along the bird's local
                // x.
                nextJumps[i] = Random.Range(70, 90) / 10f;
            }

            flying = true;
            Destroy(gameObject, 3);
        }
    }
}
