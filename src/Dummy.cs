/*
 * When touched by a player attack, the target turns red, is pushed away from the attacker's root,
 * and turns white again one second after the latest hit.
 */
using UnityEngine;

public class Dummy : MonoBehaviour {

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("PlayerAttack"))
        {
            GetComponent<Renderer>().material.color = Color.red;
            GetComponent<Rigidbody>().AddForce((transform.position - other.transform.root.position) * 800);

            CancelInvoke();
            Invoke("ResetColor", 1f);
        }
    }
    void ResetColor()
    {
        GetComponent<Renderer>().material.color = Color.white;
    }
}
