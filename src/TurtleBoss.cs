/*
 * Runs a rolling boss fight. Entering the trigger parks the player above the boss and plays the
 * intro cinematic queue, and when it finishes Update calls StartBoss, whose EndStun sets the boss
 * rolling toward the player. Wall hits count toward a health-based limit; reaching it rains rocks
 * around the player and stuns the boss, the only time a player attack can land. Each hit costs
 * health, speeds the boss and shortens later stuns, and at zero DeathCinematic spawns the key and
 * removes the boss, while PauseBoss and ResumeBoss tear down and rebuild the coroutine state.
 */
using UnityEngine;
using System.Collections;

public class TurtleBoss : MonoBehaviour
{
	[HideInInspector]
	public bool activated;
	/// <summary>
	/// Roll speed in units per second; each landed hit adds 5.
	/// </summary>
	float speed = 15f;
	Vector2 direction = Vector2.left;
	bool paused,isInCinematic;


	Rigidbody body;

	Transform player;
	byte bounces;
	byte fallingRockRadius = 15;
	public Transform fallingRocksHolder;
	public GameObject fallingRock;
	/// <summary>
	/// Starts true so the boss neither moves nor counts bounces until the first EndStun clears it.
	/// </summary>
	bool stun = true;
	/// <summary>
	/// Seconds StartStun waits before recovery; each hit takes 2 off, so stuns last 10, then 8,
	/// then 6 seconds.
	/// </summary>
	byte stunTime = 10;
	Animator anim;
	byte health = 3;

	public Cinematic[] startCinematics;
	public Cinematic deathCinematic;
	public GameObject keyPrefab,deadBody;

	void Start ()
	{
		body = GetComponent< Rigidbody > ();
		player = GameObject.Find ("Player").transform;
		anim = transform.GetChild(0).GetComponent< Animator > ();
		// A shared material is used by every renderer holding it, so the red left by
		// DamageIndicator is set back to white here.
		transform.GetChild (0).GetChild (0).GetComponent< Renderer > ().sharedMaterial.color = Color.white;
	}


	void FixedUpdate () 
	{
		if(activated && !stun && !paused)
		{
			// direction is flat and mapped onto x and z, so this move never changes height; the
			// spin only turns the model in place.
			body.MovePosition (body.position + new Vector3(direction.x,0f,direction.y) * Time.deltaTime * speed);
			transform.Rotate (0f, Time.deltaTime * 600, 0f);
		}
	}

	void Update()
	{
		if(isInCinematic && !CinematicManager.instance.isRunning)
		{
			StartBoss ();
		}
	}

	void OnCollisionEnter(Collision coll)
	{
		if(coll.gameObject.layer == 0 && !stun)
		{
			bounces++;

			// Bounces needed before a stun are 1 at health 3, 3 at health 2 and 5 at health 1; at
			// health 2 the first two wall hits re-aim at the player and the third drops rocks and
			// stuns.
			if(bounces == (health == 3 ? 1 : health == 2 ? 3 : 5))
			{
				bounces = 0;
				StartCoroutine ("FallingRocks");
				StartCoroutine ("StartStun");
			}
			else
			{
				direction = (new Vector2(player.position.x,player.position.z) - new Vector2(transform.position.x,transform.position.z)).normalized;
			}
		}
		else if(!activated && coll.gameObject.layer == 8) // Player layer
		{
			// Before activation the sleeping boss reacts to the player landing on it by bouncing
			// them off and waking up.
			BounceOnBoss ();
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if(!activated && other.CompareTag("Player"))
		{
			isInCinematic = true;

			player.GetComponent< PlayerController > ().StopVelocity ();
			player.position = transform.position + new Vector3 (0f, 50f, 0f);
			transform.Find ("Enable Trigger").gameObject.SetActive (false);

			GameManager.instance.SwitchMusic (0);

			CinematicManager.instance.StartCinematicQueue (startCinematics);
		}
		else if(stun && anim.GetBool ("stun") && other.CompareTag("PlayerAttack"))
		{
			// A hit counts only while both the stun flag and the animator's stun bool are set;
			// EndStun clears the bool first, so the 2-second recovery cannot be hit.
			health--;
			// Get knocked back
			Vector2 direction = (new Vector2(player.position.x,player.position.z) - new Vector2(transform.position.x,transform.position.z)).normalized;

			player.GetComponent<PlayerController> ().SetDash (new Vector3 (direction.x * 20f, 20f, direction.y * 20f));

			// Reset some stuff
			StopCoroutine ("FallingRocks");
			// Stopping by name works because both coroutines were started by name; EndStun then
			// begins the 2-second recovery.
			StopCoroutine ("StartStun");
			StartCoroutine ("EndStun");
			speed += 5f;
			stunTime -= 2;

			// Rocks still falling are cleared, since FallingRocks parents each one under
			// fallingRocksHolder.
			for(int i = 0; i < fallingRocksHolder.childCount;i++)
			{
				Destroy (fallingRocksHolder.GetChild(i).gameObject);
			}

			if(health == 0)
			{
				// This also ends the EndStun just started and stun stays true, so the boss never
				// moves again while the death cinematic waits.
				StopAllCoroutines ();// to make sure
				stun = true;

				Invoke ("DeathCinematic",4f);

				anim.SetTrigger ("dead");
			}
			else
			{
				StartCoroutine ("DamageIndicator");
			}
		}
	}

	// ENUMERATORS
	IEnumerator StartStun()
	{
		stun = true;
		anim.SetBool ("stun", true);
		body.velocity = Vector3.zero;
		// Kinematic with zero velocity holds the boss still, and the child collider stays off
		// until EndStun restores both.
		body.isKinematic = true;
		transform.GetChild (1).GetComponent <BoxCollider> ().enabled = false;

		Camera.main.GetComponent<CameraController> ().ShakeScreen ();
		yield return new WaitForSeconds (stunTime);
		StartCoroutine ("EndStun");
	}

	IEnumerator EndStun()
	{
		// The animator leaves the stun pose at once, but movement and the hit window stay off for
		// 2 more seconds.
		anim.SetBool ("stun", false);
		yield return new WaitForSeconds (2f);
		stun = false;
		body.isKinematic = false;
		// Re-aims at the player's current spot just before rolling resumes.
		direction = (new Vector2(player.position.x,player.position.z) - new Vector2(transform.position.x,transform.position.z)).normalized;
		transform.GetChild (1).GetComponent <BoxCollider> ().enabled = true;
	}

	IEnumerator FallingRocks()
	{
		for(int i = 0; i < 20; i++)
		{
			yield return new WaitForSeconds (0.1f);
			// Twenty rocks, one every 0.1 seconds; integer Random.Range gives offsets of -15 to 14
			// around the player, each spawned 20 units above the holder and parented to it.
			Instantiate (fallingRock, new Vector3 (Random.Range(-fallingRockRadius,fallingRockRadius) + player.position.x,  fallingRocksHolder.position.y + 20f, Random.Range(-fallingRockRadius,fallingRockRadius) + player.position.z), Quaternion.identity, fallingRocksHolder);
		}
	}

	// TURTLE BOSS
	void BounceOnBoss()
	{
		player.GetComponent< PlayerController > ().StopVelocity ();
		player.position += Vector3.up;
		player.GetComponent<PlayerController> ().SetDash (new Vector3 (10f, 10f, 5f));
		Camera.main.GetComponent< CameraController > ().mode = CameraController.CameraMode.Wait;

		anim.SetTrigger ("wakeUp");
	}

	void StartBoss()
	{
		// Turn on cameracontroller in focus mode and reset the isInCinematic bool
		isInCinematic = false;
		Camera.main.GetComponent< CameraController > ().mode = CameraController.CameraMode.Focus;
		transform.GetChild (1).GetComponent <BoxCollider> ().enabled = true;
		activated = true;
		// The boss starts rolling 2 seconds from now, when EndStun finishes.
		StartCoroutine ("EndStun");

		// Gotsta move those local values to the start position
		transform.Translate (0f, 0f, -22f);

		GameManager.instance.SwitchMusic (2);
	}

	void DeathCinematic()
	{
		Camera.main.GetComponent< CameraController > ().mode = CameraController.CameraMode.Free;
		CinematicManager.instance.StartCinematic (deathCinematic);

		// The key appears one unit above the rocks holder, not at the boss.
		Instantiate (keyPrefab, fallingRocksHolder.position + Vector3.up, Quaternion.identity);

		transform.GetChild (0).GetChild (0).GetComponent< Renderer > ().sharedMaterial.color = Color.white;
		deadBody.SetActive (true);

		GameManager.instance.SwitchMusic (1);
		Destroy (gameObject);
	}

	IEnumerator DamageIndicator()
	{

		transform.GetChild (0).GetChild (0).GetComponent< Renderer > ().sharedMaterial.color = Color.red;
		yield return new WaitForSeconds (1f);
		transform.GetChild (0).GetChild (0).GetComponent< Renderer > ().sharedMaterial.color = Color.white;
	}

	// Intro
	public void PauseBoss()
	{
		// The paused flag stops FixedUpdate's rolling; the coroutines are stopped outright.
		paused = true;
		StopAllCoroutines ();// because the routines can't pause XD
	}

	public void ResumeBoss()
	{

		paused = false;
		// Resumes from the rocks holder in a fresh stun with the bounce count cleared, so rolling
		// restarts 2 seconds later through EndStun.
		transform.position = fallingRocksHolder.position;
		anim.SetBool ("stun", true);
		stun = true;
		bounces = 0;
		transform.GetChild (0).GetChild (0).GetComponent< Renderer > ().sharedMaterial.color = Color.white;
		GameManager.instance.SwitchMusic (2);
		StartCoroutine ("EndStun");
		transform.GetChild (1).GetComponent <BoxCollider> ().enabled = true;
	}
}
