/*
 * Handles coins and keys. Keys spin from Start onward. Collect, called from elsewhere, flies the
 * object toward a point 1 above the player while shrinking it, then credits a coin or the key by
 * tag, spawns the collect effect and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Collectible : MonoBehaviour
{
	public GameObject collectFX;
	public byte keyID;

	void Start()
	{
		if (CompareTag("Key"))
		{
			StartCoroutine("RotateAnimation");
		}
	}

	public void Collect()
	{
		StartCoroutine("CollectAnimation");
	}

	IEnumerator CollectAnimation()
	{
		Transform target = GameObject.Find("Player").transform;
		// The timer drops from 1 to 0.1 at 2 per second, about 0.45 s, and doubles as the absolute
		// scale, so the object shrinks from 1 to roughly 0.1.
		float collectTimer = 1;
		while (collectTimer > 0.1f)
		{
			// The target is re-read every frame so the object follows a moving player; the rate t
			// = deltaTime*6 overshoots once a frame exceeds 1/6 s.
			transform.position = Vector3.LerpUnclamped(transform.position, target.position + Vector3.up, Time.deltaTime * 6);
			transform.localScale = new Vector3(collectTimer, collectTimer, collectTimer);
			collectTimer -= Time.deltaTime * 2;
			yield return new WaitForEndOfFrame();
		}

		if (CompareTag("Coin"))
		{
			GameManager.instance.OnCoinCollected();
		}
		else if (CompareTag("Key"))
		{
			GameObject.Find("Player").GetComponent<PlayerController>().CollectKey(keyID);
		}

		GameObject sound = Instantiate(collectFX, transform.position, Quaternion.identity);
		sound.GetComponent<AutoDestroy>().SoundFX(140, 180);
		Destroy(gameObject);
	}

	IEnumerator RotateAnimation()
	{
		while (true)
		{
			// 160 degrees per second around Y.
			transform.eulerAngles += new Vector3(0, 160 * Time.deltaTime, 0);
			yield return new WaitForEndOfFrame();
		}
	}
}
