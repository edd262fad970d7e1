/*
 * Trigger volume that, when the Player enters, starts its cinematic queue, hands the manager its
 * end-method name, snaps the player to a set position and yaw with velocity stopped, and destroys
 * itself. With dontPlayAgain its object name goes into a static list, and any later trigger with a
 * listed name destroys itself in Start. Gizmos show the volume and the placement direction.
 */
using System.Collections.Generic;
using UnityEngine;

public class CinematicTrigger : MonoBehaviour
{
	public Cinematic[] cinematics;
	public Vector3 newPlayerPosition;
	public float newPlayerAngle;

	public string endInvoke;

	public bool dontPlayAgain;

	/// <summary>
	/// Static, so it lasts across scene loads; entries are GameObject names, so same-named triggers
	/// share one entry.
	/// </summary>
	public static List<string> alreadyPlayed = new List<string>();

	void Start()
	{
		if (dontPlayAgain)
		{
			foreach (string name in alreadyPlayed)
			{
				if (name == gameObject.name)
				{
					Destroy(gameObject);
				}
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (!other.CompareTag("Player"))
			return;

		CinematicManager.instance.StartCinematicQueue(cinematics);
		// Assigned after the queue starts, so it replaces any name set while the first entry was
		// shown.
		CinematicManager.instance.endInvoke = endInvoke;
		GameObject player = GameObject.Find("Player");
		player.transform.position = newPlayerPosition;
		player.transform.eulerAngles = new Vector3(0, newPlayerAngle, 0);
		player.GetComponent<PlayerController>().StopVelocity();

		if (dontPlayAgain)
		{
			alreadyPlayed.Add(gameObject.name);
		}

		Destroy(gameObject);
	}

	void OnDrawGizmos()
	{
		Gizmos.color = new Color(1, 0.5F, 0, 0.4F);
		Gizmos.DrawCube(transform.position, transform.localScale);

		Gizmos.color = Color.yellow;
		// The yellow ray shows the direction the player will face after being moved.
		Gizmos.DrawRay(newPlayerPosition, Quaternion.Euler(0, newPlayerAngle, 0) * Vector3.forward);
	}
}
