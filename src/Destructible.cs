/*
 * Each Hit call removes one hit point; when the count reaches zero it spawns the particle prefab
 * here and destroys the object.
 */
using UnityEngine;

public class Destructible : MonoBehaviour {

    public GameObject destroyParticles;
    public byte hitPoints = 1;

    public void Hit()
    {
        hitPoints--;

        if (hitPoints == 0)
        {
            Instantiate(destroyParticles, transform.position, Quaternion.identity);
            Destroy(gameObject);
        }
    }
}
