/*
 * Drops the rock at 14 units per second while its first child tumbles about a random axis. After
 * 1.35 seconds it spawns the particle prefab, rotated -90 degrees about x, and removes the rock.
 */
using UnityEngine;

public class FallingRock : MonoBehaviour {

    public GameObject particles;
    private byte rotateSpeed = 200;
    Vector3 dir;

	void Start ()
    {
        Invoke("DestroyRock", 1.35f);
        dir = new Vector3(Random.Range(-rotateSpeed, rotateSpeed), Random.Range(-rotateSpeed, rotateSpeed), Random.Range(-rotateSpeed, rotateSpeed));
	}
	
	void Update ()
    {
        transform.position += Vector3.down * 14f * Time.deltaTime;
        transform.GetChild(0).Rotate(dir * Time.deltaTime);
    }

    void DestroyRock()
    {
        Instantiate(particles, transform.position, Quaternion.Euler(-90, 0, 0));
        Destroy(gameObject);
    }
}
