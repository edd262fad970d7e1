/*
 * Keeps one FPS label that persists across scenes and destroys any later copy. Update smooths the
 * unscaled frame time, moving 10% toward each new frame. Every quarter second the shown value
 * becomes the rounded midpoint of the previous value and 1/deltaTime, so 60 and 50 give 55.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
 
public class FPSCounter : MonoBehaviour {

	private float deltaTime = 1.0f / 60.0f;
	private float fps;
	private float lastFps;
	private static GameObject instance;

	void Awake() {
		if(instance == null) {
			Application.targetFrameRate = 60;
			instance = this.gameObject;
			DontDestroyOnLoad(this.gameObject);
			StartCoroutine("CalculateFPS");
		}
		else {
			Destroy(this.gameObject);
		}
	}

	void Update ()
	{
		deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
	}

	void OnGUI ()
	{
		GUI.skin.label.fontSize = 28;
		GUI.Label(new Rect(Screen.width - 100, Screen.height - 32, 100, 32),
			lastFps.ToString() + " FPS");
	}


	IEnumerator CalculateFPS() {
		while(true) {
			fps = Mathf.Round(Mathf.Lerp(lastFps, 1 / deltaTime, 0.5f));
			lastFps = fps;
			yield return new WaitForSeconds(.25f);
		}
	}
}
