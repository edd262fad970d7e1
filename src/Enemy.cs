/*
 * Drives an enemy that chases the player. Each frame it checks whether the player is close enough,
 * then turns toward them and sets the Rigidbody velocity, either walking or hopping while
 * grounded. Entering and leaving that active state toggles the animator flag and a looping
 * attack-sound coroutine. Being hit by the player, or touching a trigger tagged Swim, runs a
 * one-time death sequence that ends in Dispawn.
 */
using UnityEngine;
using System.Collections;

public class Enemy : MonoBehaviour {

	public byte speed = 8;
	public byte jump = 10;
	public byte gravity = 25;
	public float groundCheckDistance = 0.5f;
	public float range = 20f;
	public float deathAnimationTime = 1f;

	public enum MovementType { Walk, Jump }
	public MovementType movementType;

	private Rigidbody body;
	private Vector3 dir;
	private float yVelocity;
	private bool isGrounded;
	public LayerMask groundCheckLayers;
	private Transform target;
	private Vector3 startPos;
	public GameObject deathSound;
	public GameObject attackSound;
	public GameObject deathFX;
	private Animator anim;
	private bool lastActive;
	private bool dead;

	void Start() {
		body = GetComponent<Rigidbody>();
		target = GameObject.Find("Player").transform;
		// Squared once so Update can compare against sqrMagnitude without a square root. The gizmo
		// takes the square root again while playing.
		range *= range;
		anim = transform.GetChild(0).GetComponent<Animator>();
		startPos = transform.position;
		body.velocity = Vector3.down;
	}

	void Update () {
		if(dead)
			return;
		// Active also needs the player not too far below. With jump 10 and the enemy at y 20, the
		// player must be above y 8.
		bool active = (transform.position - target.position).sqrMagnitude < range && transform.position.y - 2f - jump < target.position.y;
		if(active) {
			GroundCheck();

			if(!lastActive) {
				anim.SetBool("active", true);
				StartCoroutine("AttackSound");
			}
				
			if(isGrounded) {
				// Jump enemies relaunch at upward speed jump on every grounded frame. While
				// airborne, yVelocity drops by gravity per second.
				if(movementType == MovementType.Jump && active)
					yVelocity = jump;
				else yVelocity = 0f;
			}
			else yVelocity -= gravity * Time.deltaTime;

			Vector3 dir3 = target.position - transform.position;
			Quaternion look = Quaternion.Euler(0, Mathf.Atan2(dir3.x, dir3.z) * Mathf.Rad2Deg, 0);
			// Turns at most 5 degrees per frame, so the turn rate depends on frame rate.
			look = Quaternion.RotateTowards(transform.rotation, look, 5f);

			// Forward speed and vertical speed in local space, rotated into world space by the new
			// facing.
			dir = look * new Vector3(0f, yVelocity, speed);
			transform.rotation = look;

			body.velocity = dir;
		}
		else {
			if(lastActive) {
				anim.SetBool("active", false);
				StopCoroutine("AttackSound");
			}
			// Inactive enemies fall at 10 units per second unless gravity is set near zero, in
			// which case they stand still.
			body.velocity = gravity < 0.1f ? Vector3.zero : Vector3.down * 10f;
		}
		lastActive = active;
	}

	private IEnumerator AttackSound() {
		while(true) {
			GameObject sound = Instantiate(attackSound, transform.position, Quaternion.identity);
			sound.GetComponent<AutoDestroy>().SoundFX(120, 180);
			// Integer Random.Range excludes 6, so the gap between sounds is 2 to 5 seconds.
			yield return new WaitForSeconds(UnityEngine.Random.Range(2, 6));
		}
	}

	void GroundCheck() {
		RaycastHit hit = new RaycastHit();
		isGrounded = Physics.Raycast(transform.position, Vector3.down, out hit, groundCheckDistance, groundCheckLayers, QueryTriggerInteraction.Ignore);
	}

	public void HitByPlayer() {
		if(this.dead)
			return;

		this.dead = true;
		StopCoroutine("AttackSound");
		GameObject sound = Instantiate(deathSound, transform.position, Quaternion.identity);
		sound.GetComponent<AutoDestroy>().SoundFX(90, 110);
		anim.SetBool("dead", true);

		// GetComponentsInChildren includes the root collider, so it is switched back on
		// afterwards. The body keeps resting on the ground while its child colliders stop touching
		// anything, and collisions with the player are ignored.
		Collider[] childrens = this.gameObject.GetComponentsInChildren<Collider>();
		foreach(Collider c in childrens) {
			c.enabled = false;
		}
		this.GetComponent<Collider>().enabled = true;

		Physics.IgnoreCollision(this.GetComponent<Collider>(), target.GetComponent<Collider>(), true);

		this.body.velocity = Vector3.down * 20f;

		Invoke("Dispawn", this.deathAnimationTime);

		// Disabling the script stops Update. The pending Invoke still calls Dispawn after
		// deathAnimationTime.
		this.enabled = false;
	}

	void OnTriggerEnter(Collider other) {
		if(other.CompareTag("Swim")) {
			HitByPlayer();
		}
	}

	void Dispawn() {
		Instantiate(deathFX, this.transform.position, Quaternion.identity);
		Destroy(this.gameObject);
	}

	public void ResetPos() { transform.position = startPos; }

	void OnDrawGizmosSelected() {
		Gizmos.color = new Color(0.5f, 0, 1);
		Gizmos.DrawWireSphere(transform.position, Application.isPlaying ? Mathf.Sqrt(range) : range);
	}
}
