/*
 * Turns the head toward a point 0.7 units above the player when the player is within 5 units (25
 * is that distance squared) and under 70 degrees off the body's facing. The blend shrinks as the
 * angle grows: at 35 degrees the head turns halfway.
 */
using UnityEngine;

public class NPCLook : MonoBehaviour {

    public Transform head;
	
	void LateUpdate ()
    {
        Vector3 vector = PlayerController.playerT.position - head.position;

        if (vector.sqrMagnitude < 25f)
        {
            float angle = Quaternion.Angle(transform.rotation, Quaternion.LookRotation(vector));

            if (angle < 70)
            {
                Quaternion target = Quaternion.LookRotation(PlayerController.playerT.position + new Vector3(0, 0.7f, 0) - head.position);
                head.rotation = Quaternion.Lerp(transform.rotation, target, (70 - angle) / 70);
            }
        }
    }
}
