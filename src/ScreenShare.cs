/*
 * Captures a screenshot with chosen objects hidden and, outside the editor, hands it to the
 * Android share sheet, then shows the objects again once the app regains focus. Share starts the
 * ShareScreenshot coroutine, isProcessing keeps a second share from overlapping it, and
 * OnApplicationFocus sets the isFocus flag the coroutine waits on.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScreenShare : MonoBehaviour
{
	bool isProcessing;
	bool isFocus;
	public GameObject[] hideGameobjects;

	public void Share()
	{
		if (!isProcessing)
			StartCoroutine(ShareScreenshot());
	}

	IEnumerator ShareScreenshot()
	{
		isProcessing = true;

		foreach (GameObject go in hideGameobjects)
			go.SetActive(false);

		// Two end-of-frame waits let frames render with the objects hidden before the capture is
		// taken.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		Application.CaptureScreenshot("screenshot.png");
		string destination = System.IO.Path.Combine(Application.persistentDataPath, "screenshot.png");

		// This realtime wait gives the capture time to be written to the file before it is shared,
		// and it still runs when timeScale is zero.
		yield return new WaitForSecondsRealtime(0.3f);

		if (!Application.isEditor)
		{
			AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
			AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
			intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
			
			AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
			AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);

			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "Can you beat my scores in Super Bear Adventure ?");

			intentObject.Call<AndroidJavaObject>("setType", "image/png");

			AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

			AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share your best scores");
			currentActivity.Call("startActivity", jChooser);

			// Focus is lost once the chooser opens, and this pause lets isFocus drop to false
			// first, so the next wait does not pass at once.
			yield return new WaitForSecondsRealtime(1);
		}

		yield return new WaitUntil(() => isFocus);

		foreach (GameObject go in hideGameobjects)
			go.SetActive(true);

		isProcessing = false;
	}

	void OnApplicationFocus(bool focus)
	{
		isFocus = focus;
	}
}
