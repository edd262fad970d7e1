/*
 * Shows a localized prompt on child 1 while the player stands in the trigger. When attack is
 * pressed there, it starts a cinematic with this sign's text, viewed from the pose of child 0.
 */
using UnityEngine;

public class Sign : MonoBehaviour
{
	bool playerIn;
	public string text = "[Default Text]", name = "sign";

	void Update()
	{
		// The isRunning check keeps a held attack from restarting the cinematic.
		if (playerIn && TouchButton.attack && !CinematicManager.instance.isRunning)
		{
			CinematicManager.instance.StartCinematic(new Cinematic(text, transform.GetChild(0).position, transform.GetChild(0).eulerAngles, CameraController.CameraMode.Wait, 0, name));
			transform.GetChild(1).gameObject.SetActive(false);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			playerIn = true;
			transform.GetChild(1).gameObject.SetActive(true);
			transform.GetChild(1).gameObject.GetComponent<TextMesh>().text = LanguageManager.instance.GetText("sign_help");
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			playerIn = false;
			transform.GetChild(1).gameObject.SetActive(false);
		}
	}
}
