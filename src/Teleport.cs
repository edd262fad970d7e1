/*
 * Moves the player and camera to set positions behind a radial screen wipe, either on entering its
 * trigger or through TeleportPlayer. Transition fills transitionUI, relocates the player and
 * camera, resets every Enemy and can invoke one of this class's methods by name, then empties the
 * wipe.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Teleport : MonoBehaviour
{
	[Header("Position")]
	public Vector3 playerPos;
	public Vector3 cameraPos;
	public bool absolute = true;

	[Header("Camera")]
	public CameraController.CameraMode newCameraMode;

	/// <summary>
	/// Static and shared by all teleports. Nothing here assigns it, so it must be set before any
	/// Transition runs.
	/// </summary>
	public static GameObject transitionUI;

	public string invoke;

	void Start()
	{
		if (!absolute)
		{
			// With absolute off, the offsets are read in this transform's space and turned into
			// world positions once, at Start.
			playerPos = transform.position + transform.rotation * playerPos;
			cameraPos = transform.position + transform.rotation * cameraPos;
		}

	}

	public void TeleportPlayer()
	{
		StartCoroutine("Transition");
	}

	IEnumerator Transition()
	{
		float transitionState = 0;

		GameObject playerUI = GameObject.Find("GameManager/Canvas/Player UI");

		playerUI.SetActive(false);
		transitionUI.SetActive(true);
		Image transitionImage = transitionUI.GetComponent<Image>();
		transitionImage.fillClockwise = true;

		// The fill rises by 2 per second, so each half of the wipe takes about half a second, and
		// the loop ends once the value passes 1.
		while (transitionState <= 1)
		{
			yield return new WaitForEndOfFrame();
			transitionState += Time.deltaTime * 2;
			transitionImage.fillAmount = transitionState;
		}

		GameObject.Find("Player").transform.position = playerPos;
		Camera.main.transform.position = cameraPos;
		Camera.main.GetComponent<CameraController>().mode = newCameraMode;

		// Reversing the fill direction makes the wipe retract the way it came.
		transitionImage.fillClockwise = false;
		transitionState = 1;

		// Reset enemies
		Enemy[] enemies = FindObjectsOfType<Enemy>();
		foreach (Enemy enemy in enemies)
			enemy.ResetPos();

		// invoke names a method of this class, such as Intro or SpawnTutorialHelp, which Invoke
		// calls by name.
		if (invoke != string.Empty)
			Invoke(invoke, 0);

		while (transitionState >= 0)
		{
			yield return new WaitForEndOfFrame();
			transitionState -= Time.deltaTime * 2;
			transitionImage.fillAmount = transitionState;
		}

		transitionUI.SetActive(false);
		playerUI.SetActive(true);
	}

	void OnDrawGizmos()
	{
		if (!Application.isPlaying)
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawSphere(transform.position + transform.rotation * playerPos, 0.2f);
			Gizmos.color = Color.cyan;
			Gizmos.DrawSphere(transform.position + transform.rotation * cameraPos, 0.2f);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
			TeleportPlayer();
	}



	// Invokes :
	void Intro()
	{
		GameObject.Find("Hub UI").GetComponent<HubManager>().AskReplayIntro();
	}

	// Invokes :
	void SpawnTutorialHelp()
	{
		GameObject.Find("Tutorial Helper").transform.localPosition = new Vector3(0, 3, 42);
	}
}
