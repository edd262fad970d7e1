/*
 * Handles the cage at the end of a level. When a player attack hits a cage that is not empty and
 * no cinematic is running, the unlock rule is checked: keyed cages need the player's current key
 * to equal bearID, and keyless cages need at least 140 coins. Freeing the bear saves "bear"+id =
 * 1, so on later loads Start swaps both bars to the transparent material. It fills the end screen
 * with time against gold time and coins, holds the camera in a Wait-mode shot, and records best
 * time and best coins. Empty cages instead show localized help text while the player is nearby.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BearCage : MonoBehaviour
{
	public byte bearID;
	public Material transparentCage;
	public bool key = true;
	float canExitTime;
	public bool emptyCage;
	bool lastHelpDisplay;

	void Start()
	{
		// PlayerPrefs.GetInt returns 0 for a missing key, so only bears that have been freed
		// match.
		if (PlayerPrefs.GetInt("bear" + bearID) == 1)
		{
			transform.GetChild(0).GetChild(0).GetComponent<Renderer>().material = transparentCage;
			transform.GetChild(0).GetChild(1).GetComponent<Renderer>().material = transparentCage;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (!emptyCage && other.CompareTag("PlayerAttack"))
		{
			// && binds tighter than ||, so this passes for a keyed cage whose bearID equals the
			// held key, or for a keyless cage with coinCount >= 140.
			if (!CinematicManager.instance.isRunning
				&& (key && GameObject.Find("Player").GetComponent<PlayerController>().currentKey == bearID || !key && GameManager.coinCount >= 140))
			{
				GameManager.instance.StopTimer();
				PlayerController.playerT.GetComponent<PlayerController>().EndLevel();

				PlayerPrefs.SetInt("bear" + bearID, 1);

				transform.GetChild(0).GetComponent<Animation>().enabled = true;
				transform.GetChild(0).GetComponent<Animation>().Play();
				transform.GetChild(1).GetComponent<Animator>().SetTrigger("free");

				Transform endScreen = GameObject.Find("GameManager/Canvas/End Game").transform;
				endScreen.gameObject.SetActive(true);
				endScreen.GetChild(0).GetComponent<Text>().text = "You freed " + HubManager.bearNames[bearID] + " !";
				endScreen.GetChild(1).GetComponent<Text>().text = "Time : " + GameManager.SecondToTime(GameManager.timer);
				// A negative value means faster than gold; timer 95 with gold 100 gives -5, shown
				// as "-" plus SecondToTime(5).
				int timeDifference = GameManager.timer - HubManager.goldTimes[bearID];
				endScreen.GetChild(2).GetComponent<Text>().text = "Gold Time : " + GameManager.SecondToTime(HubManager.goldTimes[bearID]) + " (" + (timeDifference < 0 ? "-" : "+") + GameManager.SecondToTime(Mathf.Abs(timeDifference)) + ")";
				endScreen.GetChild(3).GetComponent<Text>().text = "Coin collected : " + GameManager.coinCount;

				// The camera sits 3 up and 6 forward in the cage's frame and is turned 180° with a
				// 20° pitch to face it; empty text hides the dialogue box, and a 99999 s duration
				// keeps the shot up.
				CinematicManager.instance.StartCinematic(new Cinematic(string.Empty, transform.position + transform.rotation * new Vector3(0, 3, 6), (transform.rotation * Quaternion.Euler(20, 180, 0)).eulerAngles, CameraController.CameraMode.Wait, 99999, string.Empty));

				// A stored 0 means no best time yet, so the first clear always writes one.
				if (GameManager.timer < PlayerPrefs.GetInt("bestTime" + bearID) || PlayerPrefs.GetInt("bestTime" + bearID) == 0)
				{
					PlayerPrefs.SetInt("bestTime" + bearID, GameManager.timer);
					endScreen.GetChild(1).GetComponent<Text>().text += " (new best !)";
				}

				// This record is keyed by the scene name, not by bearID.
				if (GameManager.coinCount > PlayerPrefs.GetInt(GetBestCoinsPrefName(), 0))
				{
					PlayerPrefs.SetInt(GetBestCoinsPrefName(), GameManager.coinCount);
					endScreen.GetChild(3).GetComponent<Text>().text += " (new best !)";
				}

				canExitTime = Time.time + 1.0f;
			}
		}
	}

	private void Update()
	{
		if (emptyCage)
		{
			Vector3 dif = PlayerController.playerT.position - transform.position;
			// The value is compared with sqrMagnitude, so the help shows within about 6.3 units
			// (√40).
			float min = 40;
			transform.GetChild(2).gameObject.SetActive(dif.sqrMagnitude < min);

			// The text is fetched only on the frame the player enters range; lastHelpDisplay holds
			// the previous frame's result.
			if (dif.sqrMagnitude < min && !lastHelpDisplay)
			{
				transform.GetChild(2).GetComponent<TextMesh>().text = LanguageManager.instance.GetText("cage_help");
			}

			lastHelpDisplay = dif.sqrMagnitude < min;
		}
	}

	string GetBestCoinsPrefName()
	{
		string b = SceneManager.GetActiveScene().name;
		// Only the final character is used, e.g. scene "Level3" gives "bestCoins3".
		return "bestCoins" + b[b.Length - 1];
	}
}
