/*
 * Runs a yeti fight driven by the NextAttack coroutine. Entering the trigger reveals the hidden
 * model and plays the intro; when the cinematic ends StartBoss closes the arena and starts the
 * loop, which walks attackSequence and, once nextStun runs out, stuns the yeti with its spikes
 * lowered. Only during a stun can a player attack land: each hit costs health, knocks the player
 * back, spawns two penguins and restarts the loop with a longer run before the next stun. Update
 * holds the snowball in hand, eases the spikes and centres the focus point.
 */
using UnityEngine;
using System.Collections;

public class YetiBoss : MonoBehaviour
{
	[HideInInspector]
	public bool activated;
	bool paused,isInCinematic;
	byte currentAttack,sequenceIndex;
	Coroutine lastRoutine;
	byte health = 3;
	Animator anim;
	byte[] attackSequence = new byte[]{ 2, 1, 3, 2, 1, 2, 3, 1, 3, 2, 1, 3 };//0 hurt, 1 snowball, 2 yells 3 attack
	/// <summary>
	/// Attacks left before the next stun; at zero NextAttack keeps choosing the stun until a hit
	/// refills it.
	/// </summary>
	byte nextStun = 5;
	/// <summary>
	/// Height the Yeti Protection spikes ease toward: -3 normally, -7 during a stun.
	/// </summary>
	float spikesTarget = -3f;

	// public stuff
	public Cinematic[] startCinematics;
	public Cinematic deathCinematic;
	public GameObject keyPrefab;
	public GameObject groundAttackPrefab;
	public Transform snowBallTarget;
	public GameObject penguinPrefab;

	void Start()
	{
		anim = transform.GetChild (0).GetComponent< Animator > ();
		transform.GetChild (0).GetChild (0).GetComponent< Renderer > ().sharedMaterial.color = Color.white;
		anim.enabled = false;

		// The model stays hidden at scale zero, with its animator off, until the player enters the
		// trigger.
		transform.GetChild (0).localScale = Vector3.zero;
	}

	void FixedUpdate () 
	{
		
	}

	void Update()
	{
		if(isInCinematic && !CinematicManager.instance.isRunning)
		{
			StartBoss ();
		}

		// ball shit
		if(activated && !paused)
		{
			if (currentAttack == 1 && snowBallTarget.transform.parent != null) 
			{
				// Before the throw the snowball follows the right hand and the yeti faces the
				// player; once Attack1 unparents it, this stops.
				snowBallTarget.transform.position = transform.GetChild (0).Find ("hand_r").position;
				Vector3 toPlayer = PlayerController.playerT.position - transform.position;
				float angle = Mathf.Atan2 (toPlayer.x, toPlayer.z) * Mathf.Rad2Deg;
				transform.rotation = Quaternion.Euler (0f, angle, 0f);
			}

			// A factor of 4 per second eases the spikes toward spikesTarget while x and z stay
			// fixed.
			GameObject.Find ("Yeti Protection").transform.position = new Vector3 (50f, Mathf.Lerp (GameObject.Find ("Yeti Protection").transform.position.y, spikesTarget, Time.deltaTime * 4f), -75f);
			// Midpoint between player and yeti, which the FixedFocus camera uses.
			transform.Find ("Focus Point").position = (PlayerController.playerT.position + transform.position) / 2f;
		}
	}

	void OnCollisionEnter(Collision coll)
	{
	}

	void OnTriggerEnter(Collider other)
	{
		if(!activated && other.CompareTag("Player"))
		{
			isInCinematic = true;
			transform.GetChild (0).localScale = Vector3.one;

			PlayerController.playerT.GetComponent< PlayerController > ().StopVelocity ();
			PlayerController.playerT.position = transform.position + new Vector3 (0f, 10f, 15f);
			transform.Find ("Enable Trigger").gameObject.SetActive (false);

			GameManager.instance.SwitchMusic (0);

			CinematicManager.instance.StartCinematicQueue (startCinematics);

			Invoke ("ShakeScreen", 1.66f);
			anim.enabled = true;
		}
		else if(activated && other.CompareTag("PlayerAttack") && currentAttack == 0 && health > 0)
		{
			// Counts only during a stun (attack 0) and while health remains.
			health--;

			KnockbackPlayer ();

			if(health == 0)
			{
				StopAllCoroutines ();// to make sure

				Invoke ("DeathCinematic",4f);
				anim.SetTrigger ("dead");
			}
			else
			{

				// Five plus three per lost health: 8 attacks before the next stun at health 2, 11
				// at health 1.
				nextStun = (byte)(5 + (3 - health) * 3);

				StartCoroutine ("DamageIndicator");
				// Restarting the loop ends the stun: the first pass waits 1 second because
				// currentAttack is still 0, then draws an attack.
				StopCoroutine (lastRoutine);
				lastRoutine = StartCoroutine (NextAttack ());
			
				GameObject penguin;
				// One penguin 12 units to each side along x, each given range 40.
				penguin = Instantiate (penguinPrefab, transform.position + Vector3.left * 12, Quaternion.identity);
				penguin.GetComponent<Enemy> ().range = 40f;
				penguin = Instantiate (penguinPrefab, transform.position + Vector3.left * -12, Quaternion.identity);
				penguin.GetComponent<Enemy> ().range = 40f;
			}
		}
	}

	void KnockbackPlayer()
	{
		// For some reason the player can get stuck because of your attack
		Vector2 direction = (new Vector2(PlayerController.playerT.position.x,PlayerController.playerT.position.z) - new Vector2(transform.position.x,transform.position.z)).normalized;
		PlayerController.playerT.GetComponent<PlayerController> ().SetDash (new Vector3 (direction.x * 25f, 20f, direction.y * 25f));
	}

	// YETI BOSS
	void StartBoss()
	{
		// Turn on cameracontroller in focus mode and reset the isInCinematic bool
		isInCinematic = false;
		Camera.main.GetComponent< CameraController > ().mode = CameraController.CameraMode.FixedFocus;
		Camera.main.transform.position = transform.Find ("Focus Point").position;
		transform.GetChild (1).GetComponent <BoxCollider> ().enabled = true;
		activated = true;

		GameManager.instance.SwitchMusic (2);

		lastRoutine = StartCoroutine (NextAttack ());
		anim.SetBool ("activated", true);

		// Closes the arena until DeathCinematic turns it off again.
		GameObject.Find ("Boss Entrance Collider").GetComponent<BoxCollider> ().enabled = true;
	}

	void DeathCinematic()
	{
		Camera.main.GetComponent< CameraController > ().mode = CameraController.CameraMode.Free;
		CinematicManager.instance.StartCinematic (deathCinematic);

		GameObject key = Instantiate (keyPrefab, transform.position + Vector3.up, Quaternion.identity);
		key.GetComponent< Collectible > ().keyID = 8;

		transform.GetChild (0).GetChild (0).GetComponent< Renderer > ().sharedMaterial.color = Color.white;

		GameManager.instance.SwitchMusic (1);

		GameObject.Find ("Boss Entrance Collider").GetComponent<BoxCollider> ().enabled = false;
		Destroy (gameObject);
	}

	// ENUMERATORS
	IEnumerator NextAttack()
	{
		while(true)
		{
			if(currentAttack == 0)
				yield return new WaitForSeconds (1f);
			// Entries wrap after all 12; with nextStun at zero the loop picks 0 and repeats an
			// 8-second stun until a hit resets nextStun.
			if(nextStun != 0)
			{
				currentAttack = attackSequence[sequenceIndex];
				sequenceIndex++;
				if(sequenceIndex >= attackSequence.Length)
				{
					sequenceIndex = 0;
				}
				nextStun--;
			}
			else
			{
				currentAttack = 0; // stun
			}

			spikesTarget = (currentAttack != 0 ? -3 : -7);// spikes need to go down on the stun
			transform.rotation = Quaternion.identity;

			anim.SetInteger ("attack", currentAttack);

			if (currentAttack != 0) 
			{
				// The attack starts as its own coroutine after a 2-second wind-up while this loop
				// idles 1 more second.
				yield return new WaitForSeconds (2f);

				// Attack something
				if (currentAttack == 1)
					StartCoroutine (Attack1 ());
				else if (currentAttack == 2)
					StartCoroutine (Attack2 ());
				else if (currentAttack == 3)
					StartCoroutine (Attack3 ());
				
				anim.SetInteger ("attack", 0);
				yield return new WaitForSeconds (1f);
			} 
			else
			{
				yield return new WaitForSeconds (7f);

				// After stunning he should yell
				if(Vector3.Distance(transform.position,PlayerController.playerT.position) < 6f)
				{
					KnockbackPlayer ();
				}
			}
		}
	}

	IEnumerator Attack1()
	{
		float endTime = Time.time + 2;
		// Unparenting stops Update from holding the snowball; it flies along its aim at 40 units
		// per second for 2 seconds, then reattaches to the model.
		snowBallTarget.transform.parent = null;
		snowBallTarget.LookAt (PlayerController.playerT.position);

		while(Time.time < endTime)
		{
			snowBallTarget.transform.Translate (Vector3.forward * Time.deltaTime * 40f);
			yield return new WaitForEndOfFrame (); 
		}

		snowBallTarget.SetParent (transform.GetChild (0));
	}

	IEnumerator Attack2()
	{
		GameObject attack = Instantiate (groundAttackPrefab, new Vector3 (50f, -3f, -80f), Quaternion.Euler (-90f, 0f, 0f));
		Destroy (attack, 2);

		// A destroyed object compares equal to null, so the 2-second Destroy ends this loop; the
		// wave moves along +z at 20 units per second.
		while(attack != null)
		{
			attack.transform.position += Vector3.forward * Time.deltaTime * 20;
			yield return new WaitForEndOfFrame (); 
		}
	}

	IEnumerator Attack3()
	{
		GameObject attack1 = Instantiate (groundAttackPrefab, new Vector3 (65f, -3f, -65f), Quaternion.Euler (-90f, -90f, 0f));
		GameObject attack2 = Instantiate (groundAttackPrefab, new Vector3 (35f, -3f, -65f), Quaternion.Euler (-90f, 90f, 0f));
		Destroy (attack1, 2.5f);
		Destroy (attack2, 2.5f);

		// Both waves share the 2.5-second lifetime, so checking the first ends the loop; they
		// close in on each other along x at 15 units per second.
		while(attack1 != null)
		{
			attack1.transform.position += Vector3.left * Time.deltaTime * 15;
			attack2.transform.position += Vector3.right * Time.deltaTime * 15;
			yield return new WaitForEndOfFrame (); 
		}
	}

	IEnumerator DamageIndicator()
	{
		
		transform.GetChild (0).GetChild (0).GetComponent< Renderer > ().sharedMaterial.color = Color.red;
		yield return new WaitForSeconds (1f);
		transform.GetChild (0).GetChild (0).GetComponent< Renderer > ().sharedMaterial.color = Color.white;
	}

	void ShakeScreen()
	{
		Camera.main.GetComponent< CameraController > ().ShakeScreen ();
	}

	// Intro
	public void PauseBoss()
	{
		// The paused flag stops Update's snowball and spike work; StopAllCoroutines ends
		// NextAttack and any attack in flight.
		paused = true;
		StopAllCoroutines ();// because the routines can't pause XD
	}

	public void ResumeBoss()
	{
		paused = false;
		transform.GetChild (0).GetChild (0).GetComponent< Renderer > ().sharedMaterial.color = Color.white;
		snowBallTarget.transform.position = transform.position + Vector3.down * 10f;
		spikesTarget = -3;
		// Leaves at least 2 attacks before the next stun after resuming.
		if(nextStun <= 1)
		{
			nextStun = 2;
		}
		// With currentAttack 0 the new loop waits 1 second before drawing its first attack.
		currentAttack = 0;
		anim.SetInteger ("attack", 0);
		GameManager.instance.SwitchMusic (2);
		lastRoutine = StartCoroutine (NextAttack ());
	}
}
