/*
 * Hunts the player only while the player stands over areaCollider. Update casts a ray down from
 * the player each frame and LateUpdate stores the result, so stepping in or out snaps the enemy
 * back to startPos. Inside, it steers toward the player and, when close and off cooldown, charges
 * straight ahead during the attack animation.
 */
using UnityEngine;

public class UndergroundEnemy : MonoBehaviour
{
	bool isAttacking;
	float nextAttack;
	Animation anim;
	ParticleSystem clodSpawner;
	public Collider areaCollider;
	bool playerChecked,playerInArea,lastPlayerInArea;
	Rigidbody playerBody;
	public LayerMask playerCheckLayer;
	Vector3 startPos;
	public float speed = 5f;

	// Use this for initialization
	void Start () 
	{
		startPos = transform.position;

		anim = transform.GetChild (0).GetComponent< Animation > ();
		clodSpawner = transform.GetChild (1).GetComponent< ParticleSystem > ();
		playerBody = GameObject.Find ("Player").GetComponent< Rigidbody > ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(!playerChecked)
		{
			lastPlayerInArea = playerInArea;

			RaycastHit info = new RaycastHit();
			// Once inside, the ray reaches 10 units instead of 1, so a jump does not count as
			// leaving; the hit must be areaCollider itself.
			playerInArea = Physics.Raycast (PlayerController.playerT.position, Vector3.down, out info, (lastPlayerInArea == true ? 10 : 1), playerCheckLayer, QueryTriggerInteraction.Ignore) && info.collider == areaCollider;
			playerChecked = true;
		}

		if(playerInArea != lastPlayerInArea)
		{
			transform.position = startPos;
			isAttacking = false;
			clodSpawner.Play ();
		}

		if(playerInArea)
		{
			if(!isAttacking)
			{
				// With speed 5, this fires when squared distance is under 30, about 5.5 units, and
				// 1 second after the last attack ended.
				if((PlayerController.playerT.position - transform.position).sqrMagnitude < speed * 6 && Time.time > nextAttack)
				{
					isAttacking = true;
					anim.Play ();
					clodSpawner.Stop ();
				}

				// Better rotation
				Vector3 dir = PlayerController.playerT.position + playerBody.velocity * 0.5f - transform.position;
				Quaternion ry = Quaternion.Euler(0, Mathf.Atan2(dir.x,dir.z) * Mathf.Rad2Deg,0);
				ry = Quaternion.RotateTowards (transform.rotation, ry, 5f);

				transform.position += ry * new Vector3(0,0,speed) * Time.deltaTime;
				transform.rotation = ry;
			}
			else
			{
				if(!anim.isPlaying)
				{
					isAttacking = false;
					nextAttack = Time.time + 1f;
					clodSpawner.Play ();
				}

				transform.Translate (Vector3.forward * speed * Time.deltaTime);
			}
		}
	}

	void LateUpdate()
	{
		if(playerChecked)
		{
			playerChecked = false;
			lastPlayerInArea = playerInArea;
		}
	}
}
