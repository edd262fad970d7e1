/*
 * Drives the player character through four movement states (ground movement, surface swimming,
 * underwater diving and climbing) by building a velocity vector every physics step and writing it
 * to a Rigidbody, or moving by MovePosition while parented to a platform. Input arrives through
 * static flags on Joystick and TouchButton, which FixedUpdate reads and then clears at the end of
 * each step. Per-state gravity, speed and jump force are set only in ChangePlayerState, while
 * coroutines time attacks, damage invulnerability and animator flags. Triggers and public calls
 * from water, climb zones and jump pads switch states and feed the decaying dash vector. Each
 * health change is followed by UpdateHealth, which also runs the death sequence, and Start applies
 * cosmetics saved in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other scripts can reach the player without a reference; if several instances
    /// exist, the last one to wake wins.
    /// </summary>
    public static Transform playerT = null;
    private enum PlayerState { Normal, Swimming, Underwater, Climbing }
    private PlayerState playerState;
    /// <summary>
    /// Speed, jumpForce and gravity are written only by ChangePlayerState and are bytes, so each
    /// per-state value must stay within 0 to 255.
    /// </summary>
    private byte speed;
    private byte jumpForce;
    private byte gravity;
    /// <summary>
    /// True once the air jump is spent or blocked; landing, jump pads, enemy bounces, climb exits
    /// and surface jumps reset it.
    /// </summary>
    private bool doubleJumped;
    private bool isGrounded;
    /// <summary>
    /// Previous step's isGrounded: false then true marks a landing frame, and true then true marks
    /// steady ground.
    /// </summary>
    private bool lastGrounded;
    /// <summary>
    /// Also true in any non-Normal state or while airborne, so it is not the same as stick input.
    /// </summary>
    public static bool isMoving;
    /// <summary>
    /// Held false for 0.4 s after EnterClimb by JumpClimbCooldown, so the jump press that started a
    /// climb cannot end it.
    /// </summary>
    private bool canJumpClimb = false;
    private bool isOnIce;
    private bool isAttacking;
    private bool canAttack = true;
    /// <summary>
    /// Set by the "Death Trigger" contact and consumed at the next FixedUpdate as a bounce.
    /// </summary>
    private bool jumpedOnEnemy;
    private bool isInvulnerable;
    /// <summary>
    /// World y of the top of the current water collider's bounds, computed in SetWaterObject.
    /// </summary>
    private float waterLevel;
    /// <summary>
    /// Vertical speed is kept apart from stick input and merged into dir each step, so gravity and
    /// jumps accumulate across steps.
    /// </summary>
    private float yVelocity;
    /// <summary>
    /// Seconds of air: the starting 20 becomes the slider's maxValue in Start, and dives drain 1
    /// per second.
    /// </summary>
    private float oxygen = 20f;
    private int health = 3;
    /// <summary>
    /// GroundCheck casts a sphere of this radius down by groundCheckDistance; StickToGround uses
    /// the longer stickDistance so small drops still snap.
    /// </summary>
    private float groundCheckRadius = 0.399f;
    private float groundCheckDistance = 0.532f;
    private float stickDistance = 1.5f;
    private Rigidbody body;
    /// <summary>
    /// Velocity built each step; lastDir keeps the previous value for the ice blend.
    /// </summary>
    private Vector3 dir;
    private Vector3 lastDir;
    /// <summary>
    /// Extra impulse added on top of dir, shrinking by speed units per second; zero means none.
    /// Attack lunges, jump pads, knockback, climb jumps, ice jumps and leaving water all write it.
    /// </summary>
    private Vector3 dashDirection;
    private Vector3 startPos;
    private Vector3 lastFootstepPos;
    /// <summary>
    /// Static, and reset to an empty box at the origin in Start.
    /// </summary>
    public static Bounds waterBounds;
    /// <summary>
    /// -1 means no key held; CollectKey stores the id.
    /// </summary>
    [HideInInspector] public int currentKey = -1;
    /// <summary>
    /// Water flow read from WaterController: x maps to world x and y to world z when added to the
    /// velocity.
    /// </summary>
    private Vector2 waterMovement;
    public GameObject attackTrigger, waterSplashFX;
    private Slider oxygenIndicator;
    private Animator anim;
    private Transform healthIndicator;
    /// <summary>
    /// Transform of the last damaging trigger, used by DamageCoolDown to aim the knockback.
    /// </summary>
    private Transform lastEnemy;
    /// <summary>
    /// Static, so it carries over scene loads; it is cleared on death.
    /// </summary>
    public static bool doubleLife = false;
    public Sprite doubleLifeSprite;
    /// <summary>
    /// Position at death, restored by Revive.
    /// </summary>
    private Vector3 deathPos;
    public LayerMask groundCheckLayers;
    private GameObject plateform;
    /// <summary>
    /// Tinted red during damage; skin cosmetics replace this reference, so the tint follows the
    /// worn skin.
    /// </summary>
    public Material playerMaterial;
    public GameObject jumpSound, attackSound, damageSound, footstepSound, landingSound, swimSound;


    /// <summary>
    /// Caches the components in Awake so playerT and the Animator exist before any Start runs.
    /// </summary>
    void Awake()
    {
        playerT = transform;
        body = GetComponent<Rigidbody>();
        // Child 0 is treated as the visible model throughout: its Animator, its scale for damage
        // blinking and its tilt in LateUpdate.
        anim = transform.GetChild(0).GetComponent<Animator>();
    }

    void Start()
    {
        // These Find paths must match the scene hierarchy exactly; a missing object makes the
        // following member access throw.
        healthIndicator = GameObject.Find("GameManager/Canvas/Player UI/Health").transform;
        oxygenIndicator = GameObject.Find("GameManager/Canvas/Player UI/Oxygen").GetComponent<Slider>();
        oxygenIndicator.maxValue = oxygen;
        oxygenIndicator.value = oxygen;
        // The oxygen bar stays hidden until SetWaterObject enters water.
        oxygenIndicator.gameObject.SetActive(false);
        ChangePlayerState(PlayerState.Normal);
        playerMaterial.color = Color.white;
        // Re-enables collisions between layer 8 objects, which DamageCoolDown turns off; the
        // setting is global to the physics engine rather than tied to this object.
        Physics.IgnoreLayerCollision(8, 8, false);
        startPos = transform.position;
        InitCosmetics();
        waterBounds = new Bounds(Vector3.zero, Vector3.zero);
        isInvulnerable = false;
        // In build index 0 the player cannot be damaged at all.
        if (SceneManager.GetActiveScene().buildIndex == 0) isInvulnerable = true;
        // With the "tutorial" pref at 1 the level starts at 2 health instead of 3.
        if (PlayerPrefs.GetInt("tutorial") == 1) { health--; UpdateHealth(); }
        // Runs after the tutorial penalty and overwrites health with 6.
        if (doubleLife) { DisplayDoubleLife(); }
    }

    void Update()
    {
        isMoving = Joystick.input != Vector2.zero || playerState != PlayerState.Normal || !isGrounded;
        anim.SetFloat("speed", Joystick.input.magnitude);
        // A zero scale is the "off" frame of the damage blink; if the blink coroutine was stopped
        // mid-blink after invulnerability ended, this restores the model. In build index 0 any
        // zero scale is undone at once.
        if (transform.GetChild(0).localScale == Vector3.zero)
        {
            if (!isInvulnerable || SceneManager.GetActiveScene().buildIndex == 0) transform.GetChild(0).localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Step order matters: snap to ground, ground check, per-state vertical physics and actions,
    /// enemy bounce, horizontal direction and slope projection, dash, facing, ice blending,
    /// applying movement, water flow, fall reset, and finally clearing the buttons. Snapping runs
    /// only when grounded in Normal state without a dash.
    /// </summary>
    void FixedUpdate()
    {
        // Stick To Ground
        if (isGrounded && playerState == PlayerState.Normal && dashDirection == Vector3.zero) StickToGround();

        // Ground Ckeck
        GroundCheck();

        // Gravity
        if (playerState == PlayerState.Normal)
        {
            // Gravity & Jump
            if (isGrounded)
            {
                // Landing frame: a -10 downward speed keeps yVelocity below epsilon, so the next
                // GroundCheck still passes and the player hugs slopes instead of skipping off
                // them.
                if (!lastGrounded) // Chute sur le sol
                {
                    yVelocity = -10f;
                    doubleJumped = false;
                    GameObject ls = Instantiate(landingSound, transform.position + new Vector3(0f, -0.8f, 0f), Quaternion.Euler(90f, 0, 0));
                    ls.GetComponent<AutoDestroy>().SoundFX(90, 120);
                }
                // Animator "jump" values used here: 0 grounded, 1 jump, -1 falling, 2 double jump,
                // 3 dash jump.
                if (anim.GetInteger("jump") != 0) anim.SetInteger("jump", 0); // Sort de la ascend/descend
                // Standing on ground restores the single air attack allowed per airborne phase.
                if (!canAttack) canAttack = true;
                // Without a press, a step that was grounded before too zeroes yVelocity, while a
                // landing step keeps its -10.
                if (TouchButton.jump)
                {
                    // A press during an attack gives no normal jump; the branch below may turn it
                    // into a dash jump instead.
                    if (!isAttacking) 
                    { 
                        yVelocity = jumpForce; 
                        anim.SetInteger("jump", 1); 
                        GameObject s = Instantiate(jumpSound, transform.position, Quaternion.identity);
                        s.GetComponent<AutoDestroy>().SoundFX(90, 110);
                    }
                    // Attacking with the stick past sqrMagnitude 0.5 (magnitude about 0.71) gives
                    // a dash jump: forward impulse 2 × speed = 18 in Normal state plus jumpForce
                    // upward. It also spends the attack and the air jump and hides the hitbox.
                    if (isAttacking && Joystick.input.sqrMagnitude > 0.5f)
                    {
                        dashDirection = transform.rotation * new Vector3(0f, 0.1f, speed * 2f);
                        yVelocity = jumpForce;
                        canAttack = false;
                        doubleJumped = true;
                        anim.SetInteger("jump", 3);
                        attackTrigger.SetActive(false);
                        GameObject s = Instantiate(jumpSound, transform.position, Quaternion.identity);
                        s.GetComponent<AutoDestroy>().SoundFX(80, 90);
                    }
                    // This sound plays on every grounded press, even when neither branch above
                    // jumped.
                    GameObject ls = Instantiate(landingSound, transform.position + new Vector3(0f, -0.8f, 0f), Quaternion.Euler(90f, 0, 0));
                    ls.GetComponent<AutoDestroy>().SoundFX(90, 120);
                }
                else if (lastGrounded) yVelocity = 0f;
                // A footstep every √6 ≈ 2.45 units travelled, only when not riding a platform.
                if ((transform.position - lastFootstepPos).sqrMagnitude > 6f && transform.parent == null) // FootStep FX
                {
                    lastFootstepPos = transform.position;
                    GameObject s = Instantiate(footstepSound, transform.position, Quaternion.identity);
                    s.GetComponent<AutoDestroy>().SoundFX(90, 250); 
                }
            }
            else
            {
                // Walking off a ledge without jumping switches straight to the falling animation.
                if (anim.GetInteger("jump") == 0) anim.SetInteger("jump", -1);
                // One air jump per airborne phase, not during an attack.
                if (TouchButton.jump && !doubleJumped && !isAttacking) { yVelocity = jumpForce; doubleJumped = true; StartCoroutine("DoubleJumpAnimation"); GameObject s = Instantiate(jumpSound, transform.position, Quaternion.identity); s.GetComponent<AutoDestroy>().SoundFX(120, 140); }
                // In FixedUpdate Time.deltaTime equals the fixed step, so this removes 25 units/s
                // per second in Normal state.
                yVelocity -= gravity * Time.deltaTime;
                // Caps the fall speed at 40 units/s.
                if (yVelocity < -40f) yVelocity = -40f;
            }

            // Attack
            if (TouchButton.attack && canAttack && !isAttacking) 
            { 
                // canAttack is cleared by the coroutine and only restored on ground, pads or
                // landing, which limits attacks in the air to one.
                StartCoroutine("AttackCooldown"); 
                GameObject s = Instantiate(attackSound, transform.position, Quaternion.identity);
                s.GetComponent<AutoDestroy>().SoundFX(90, 110); 
            }

        }
        else if (playerState == PlayerState.Underwater)
        {
            // Gravity & Oxygen
            yVelocity -= gravity * Time.deltaTime;
            // Drains 1 per second, so a full 20-second tank lasts 20 s.
            oxygen -= Time.deltaTime;
            // Sinking is slowed to at most 5 units/s.
            if (yVelocity < -5f) yVelocity = -5f;

            // Swim
            if (TouchButton.jump) 
                {   
                    // A stroke sets yVelocity to the underwater jumpForce of 5 and restarts the
                    // stroke animation even mid-stroke.
                    yVelocity = jumpForce; 
                    StopCoroutine("SwimAnimation");
                    StartCoroutine("SwimAnimation");
                    GameObject s = Instantiate(swimSound, transform.position, Quaternion.identity);
                    s.GetComponent<AutoDestroy>().SoundFX(90, 110);
                }

            // Leave The Water
            if (transform.position.y > waterLevel)
            {
                // Rising past the surface returns to swimming and clamps y to waterLevel; child 3,
                // enabled when diving, is turned off.
                ChangePlayerState(PlayerState.Swimming);
                yVelocity = 0f;
                transform.position = new Vector3(transform.position.x, waterLevel, transform.position.z);
                transform.GetChild(3).gameObject.SetActive(false);
            }

            // Oxygen 
            if (oxygen < Mathf.Epsilon && !isInvulnerable) 
            {
                // Running out of air costs 1 health and refills 5 seconds, so damage repeats every
                // 5 s while still under.
                health--;
                UpdateHealth();
                oxygen = 5f;
                GameObject s = Instantiate(damageSound, transform.position, Quaternion.identity);
                s.GetComponent<AutoDestroy>().SoundFX(120, 140);
            }
            // Keeps the slider in sync after draining, damage refill and coin refill.
            oxygenIndicator.value = oxygen;
    

        }
        else if (playerState == PlayerState.Swimming)
        {
            // Enter Underwater + FX
            if (TouchButton.attack) 
            { 
                // Attack dives. Outside these actions the surface state refills oxygen at 8 per
                // second, so an empty 20-second tank fills in 2.5 s.
                ChangePlayerState(PlayerState.Underwater); 
                transform.GetChild(3).gameObject.SetActive(true); 
            }

            // Jump (out of water)
            if (TouchButton.jump) // Le joystick n'est pas utilisé OU il y a un sol a proximité
            {
                // Leaping out is allowed only with the stick idle or with ground within 1 unit
                // ahead, so pushing toward open water never leaps.
                if(Joystick.input == Vector2.zero || Physics.Raycast(transform.position, transform.forward, 1f, groundCheckLayers, QueryTriggerInteraction.Ignore))
                {
                    yVelocity = jumpForce;
                    anim.SetInteger("jump", 1);
                    doubleJumped = false;
                }
            }

            // Oxygen
            if (oxygen < oxygenIndicator.maxValue) { oxygen += Time.deltaTime * 8; oxygenIndicator.value = oxygen; }

            // Sons de nage
            if ((transform.position - lastFootstepPos).sqrMagnitude > 12f)
            {
                // A stroke sound every √12 ≈ 3.46 units at the surface.
                lastFootstepPos = transform.position;
                GameObject s = Instantiate(swimSound, transform.position, Quaternion.identity);
                s.GetComponent<AutoDestroy>().SoundFX(70, 130);
            }

        }
        else if (playerState == PlayerState.Climbing)
        {
            // Stick x moves along the wall and y moves up it in local space, with a constant 1
            // forward pressing into the wall; climbing speed is 4.
            dir = transform.rotation * new Vector3(Joystick.input.x * speed, Joystick.input.y * speed, 1f); // Mouvement de grimpe

            // Climb jump: steps 1 unit off the wall, then pushes 8 up and 8 back relative to
            // facing, with no attack or air jump until landing.
            if (TouchButton.jump && canJumpClimb) // Saut
            {
                ExitClimb();
                body.MovePosition(transform.position - transform.forward);
                dashDirection = transform.rotation * new Vector3(0f, 8f, -8f);
                canAttack = false;
                doubleJumped = true;
            }
        }
        // Applies in any state and re-arms the air jump so a stomp can chain into another jump.
        if (jumpedOnEnemy) { yVelocity = jumpForce; jumpedOnEnemy = false; anim.SetInteger("jump", 1); doubleJumped = false; }
        // Outside climbing, movement is relative to the camera's yaw, so stick up moves away from
        // the camera; y carries yVelocity.
        if (playerState != PlayerState.Climbing)
        {
            // Mouvement Calculation
            dir = Quaternion.Euler(0f, Camera.main.transform.eulerAngles.y, 0f) * new Vector3(Joystick.input.x * speed, yVelocity, Joystick.input.y * speed); // Mouvement classique

            // A zero normal from GetGroundAngle still differs from Vector3.up, so it reaches the
            // projection too.
            if (playerState == PlayerState.Normal && isGrounded)
            {
                // Slope Direction
                Vector3 groundAngle = GetGroundAngle();
                // Removes the component along the slope normal so walking follows the surface
                // instead of leaving or digging into it.
                if(groundAngle != Vector3.up) dir = Vector3.ProjectOnPlane(dir, groundAngle);
            }
        }

        // Example: an air-attack lunge of 5.4 units shrinks by 9 units/s and ends after about 0.6
        // s. Any dash is dropped at once on non-ice ground unless attacking; the dash jump
        // survives because it is set during an attack.
        if (dashDirection != Vector3.zero) // Dash/Jump Pad
        {
            dir += dashDirection;
            dashDirection -= dashDirection.normalized * speed * Time.deltaTime;
            // Below sqrMagnitude 0.05 the remainder is dropped so it does not jitter around zero.
            if (((!isOnIce && isGrounded) && !isAttacking) || dashDirection.sqrMagnitude < 0.05f) dashDirection = Vector3.zero;
        }

        // Player Rotation
        if (Joystick.input != Vector2.zero && playerState != PlayerState.Climbing)
        {
            // Atan2(x, z) gives the yaw from +z; facing changes only with stick input, so the
            // player keeps facing the last heading when idle.
            float angle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Euler(0f, angle, 0f);
        }

        // Ice Physics
        if (isOnIce)
        {
            // Ice moves only 2% of the way from last step's velocity toward the new one, giving
            // momentum: from rest toward 9 units/s the first step reaches 0.18. The extra down
            // vector keeps contact.
            dir = Vector3.Lerp(lastDir, dir, 0.02f) + Vector3.down; 
            // Jumping on ice turns the current horizontal velocity into a dash so the slide
            // carries into the air.
            if (TouchButton.jump) dashDirection = new Vector3(dir.x, 0, dir.z);
        }

        // Movement Application
        if (transform.parent == null) body.velocity = dir;
        else 
        { 
            // While parented to a platform, only horizontal motion is applied by MovePosition;
            // vertical dir is ignored and the parent carries the player.
            Vector3 nextPos = body.position + new Vector3(dir.x * Time.fixedDeltaTime, 0f, dir.z * Time.fixedDeltaTime);
            // The linecast skips any move that would pass into ground-layer geometry.
            if(!Physics.Linecast(body.position, nextPos, groundCheckLayers, QueryTriggerInteraction.Ignore)) body.MovePosition(nextPos); 
        }
        // Water flow is added after the velocity is set, so it pushes on top of swimming input.
        if (playerState == PlayerState.Swimming || playerState == PlayerState.Underwater) body.velocity += new Vector3(waterMovement.x, 0f, waterMovement.y); // Flow
        // Falling below -100 returns to the level start; the death spot at -90 stays above this.
        if (transform.position.y < -100f) transform.position = startPos;

        // Reinit Mouvement Input
        TouchButton.attack = false;
        // Clearing here lets each press act in one physics step only.
        TouchButton.jump = false;
        // Stored after ice blending, so ice compounds across steps.
        lastDir = dir;
    }

    /// <summary>
    /// Tilts the model up to 10 degrees against stick x, except during the double-jump and jump-pad
    /// animations and while swimming.
    /// </summary>
    void LateUpdate()
    {
        if (!anim.GetCurrentAnimatorStateInfo(0).IsName("double_jump"))
        {
            if (!anim.GetCurrentAnimatorStateInfo(0).IsName("player_jump_pad"))
            {
                if (playerState == PlayerState.Normal || playerState == PlayerState.Climbing) transform.GetChild(0).localRotation = Quaternion.Euler(0f, 0f, Joystick.input.x * -10f);
                
            }
        }
    }

    /// <summary>
    /// Counts as grounded only when not rising, the sphere hits within range, and the surface
    /// normal is under 60° from up (dot with up above 0.5, since cos 60° = 0.5).
    /// </summary>
    void GroundCheck()
    {
        lastGrounded = isGrounded;
        RaycastHit hit = new RaycastHit();
        if (yVelocity < Mathf.Epsilon && Physics.SphereCast(transform.position, groundCheckRadius, Vector3.down, out hit, groundCheckDistance, groundCheckLayers, QueryTriggerInteraction.Ignore) && Vector3.Dot(hit.normal, Vector3.up) > 0.5f) 
        {
            isGrounded = true;
            // Ground on layer 9 parents the player to it so it is carried along, and the body
            // velocity is zeroed because FixedUpdate then moves by MovePosition.
            if(hit.transform.gameObject.layer == 9) // Platform transform parenting
            { 
                transform.parent = hit.transform; 
                body.velocity = Vector3.zero;
            }
            else transform.parent = null;
            // Ice comes from the tag of the collider actually stood on.
            isOnIce = hit.transform.CompareTag("Ice");
        }
        else
        {
            // In the air the platform parent is always dropped.
            isOnIce = false; 
            isGrounded = false; 
            transform.parent = null;
        }
    }

    /// <summary>
    /// Moves the player down by the cast's hit distance and back up 0.53: a hit at 0.7 lowers the
    /// center by 0.17, and a hit at 0.4 raises it by 0.13.
    /// </summary>
    void StickToGround()
    {

        lastGrounded = isGrounded;
        RaycastHit hit = new RaycastHit();
        if(Physics.SphereCast(transform.position, groundCheckRadius, Vector3.down, out hit, stickDistance, groundCheckLayers, QueryTriggerInteraction.Ignore))
        {
            transform.position += hit.distance * Vector3.down + new Vector3(0f, 0.53f, 0f);
        }
    }

    /// <summary>
    /// Straight ray, so the ground must be directly below within 0.532; only layer 0 hits return a
    /// normal, and any other case returns zero.
    /// </summary>
    Vector3 GetGroundAngle()
    {
        RaycastHit hit = new RaycastHit();
        if (Physics.Raycast(transform.position, Vector3.down, out hit, groundCheckDistance, groundCheckLayers, QueryTriggerInteraction.Ignore)) // Ground Checking
        {
            if (hit.transform.gameObject.layer == 0)  // Slope detection
            {
                return hit.normal;
            }
            else return Vector3.zero;
        }
        else return Vector3.zero;
    }

    /* ----- PLAYER STATES (Swiming, Climbing etc) ----- */

    void ChangePlayerState(PlayerState newState)
    {
        // Gravity / speed / jumpForce per state: Normal 25/9/10, Swimming 0/5/10, Underwater
        // 5/5/5, Climbing 0/4/10. yVelocity and dash are left as they are.
        playerState = newState;
        if (newState == PlayerState.Normal) { gravity = 25; speed = 9; jumpForce = 10; }
        else if (newState == PlayerState.Swimming) { gravity = 0; speed = 5; jumpForce = 10; }
        else if (newState == PlayerState.Underwater) { gravity = 5; speed = 5; jumpForce = 5; }
        else if (newState == PlayerState.Climbing) { gravity = 0; speed = 4; jumpForce = 10; }   
    }

    /* ----- JUMP PAD, DASH ----- */

    public void SetDash(Vector3 dir)
    {
        dashDirection = dir;
        // A purely vertical dash also sets yVelocity, so an upward pad both launches and adds a
        // decaying upward push; a horizontal dash leaves yVelocity alone.
        if (dir.x == 0f && dir.z == 0f) yVelocity = dir.y;
    }

    /// <summary>
    /// Cancels vertical speed and any dash; horizontal stick input still applies next step.
    /// </summary>
    public void StopVelocity()
    {
        yVelocity = 0f;
        dashDirection = Vector3.zero;
    }

    /// <summary>
    /// jumpDir is the upward strength of the pad; the pad restores the air attack and air jump, and
    /// restarting the coroutine re-triggers its animation on repeated pads.
    /// </summary>
    public void JumpPad(byte jumpDir)
    {
        SetDash(Vector3.up * jumpDir);
        canAttack = true;
        doubleJumped = false;
        StopCoroutine("JumpPadAnimation");
        StartCoroutine("JumpPadAnimation");
    }
    /* ----- COROUTINES DASH ----- */

    IEnumerator AttackCooldown()
    {
        // Timeline: 0.2 s wind-up, then the hitbox is active for 0.3 s, 0.5 s in all; isAttacking
        // blocks jumping and further attacks meanwhile.
        isAttacking = true;
        canAttack = false;
        anim.SetBool("attack", true);
        // In the air the swing lunges forward at 0.6 × speed (5.4 in Normal state).
        if(!isGrounded) dashDirection = transform.rotation * new Vector3(0f, 0f, speed * 0.6f);
        yield return new WaitForSeconds(0.2f);
        attackTrigger.SetActive(true);
        yield return new WaitForSeconds(0.3f);
        anim.SetBool("attack", false);
        attackTrigger.SetActive(false);
        isAttacking = false;
    }
    /// <summary>
    /// Timeline: 0.3 s red tint with actions locked through isAttacking, then five blinks of 0.3 s
    /// each; invulnerability lasts 1.8 s in total.
    /// </summary>
    IEnumerator DamageCoolDown()
    {
        
        isAttacking = true;
        isInvulnerable = true;
        // Collisions between layer 8 objects are off for the whole cooldown and restored at its
        // end or in Start.
        Physics.IgnoreLayerCollision(8, 8, true);
        GameObject sound = Instantiate(damageSound, transform.position, Quaternion.identity);
        sound.GetComponent<AutoDestroy>().SoundFX(90, 110);
        if (lastEnemy != null)
        {
            Vector3 diff = lastEnemy.position - transform.position;
            float angle = Mathf.Atan2(diff.x, diff.z) * Mathf.Rad2Deg;
            // Faces the damage source and dashes away from it at full speed.
            dashDirection = Quaternion.Euler(0f, angle, 0f) * new Vector3(0f, 0f, -speed);
            transform.eulerAngles = new Vector3(0f, angle, 0f);
        }
        playerMaterial.color = Color.red;
        yield return new WaitForSeconds(0.3f);
        playerMaterial.color = Color.white;
        isAttacking = false;
        for(int i = 0; i < 5; i++)
        {
            yield return new WaitForSeconds(0.15f);
            transform.GetChild(0).localScale = Vector3.zero;
            yield return new WaitForSeconds(0.15f);
            transform.GetChild(0).localScale = Vector3.one;
        }
        isInvulnerable = false;
        Physics.IgnoreLayerCollision(8, 8, false);
    }

    /* ----- COROUTINES ANIMATIONS */
    IEnumerator DoubleJumpAnimation()
    {
        // The double-jump animation runs 0.5 s, then switches to falling.
        anim.SetInteger("jump", 2);
        yield return new WaitForSeconds(0.5f);
        anim.SetInteger("jump", -1);
    }

    IEnumerator JumpPadAnimation()
    {
        // Raises the jump-pad flag after 0.025 s and clears it 1.5 s later.
        yield return new WaitForSeconds(0.025f);
        anim.SetBool("jumpPad", true);
        yield return new WaitForSeconds(1.5f);
        anim.SetBool("jumpPad", false);
    }

    IEnumerator JumpClimbCooldown()
    {
        canJumpClimb = false;
        yield return new WaitForSeconds(0.4f);
        canJumpClimb = true;
    }

    /* ----- IN THE WATER ----- */

    public void SetWaterObject(Transform waterObject)
    {
        // A non-null water object enters at the surface of its collider bounds; null means leaving
        // water.
        if (waterObject != null)
        {
            waterBounds = waterObject.GetComponent<Collider>().bounds;
            waterMovement = waterObject.GetComponent<WaterController>().swimMovement;
            waterLevel = waterBounds.center.y + waterBounds.extents.y;
            yVelocity = 0f;
            // Only the vertical part of a dash is dropped, so horizontal momentum carries into the
            // water.
            dashDirection.y = 0f;
            transform.position = new Vector3(transform.position.x, waterLevel, transform.position.z);
            anim.SetInteger("jump", 0);
            ChangePlayerState(PlayerState.Swimming);
            oxygen = oxygenIndicator.maxValue;
            oxygenIndicator.value = oxygen;
            GameObject s = Instantiate(waterSplashFX, new Vector3(transform.position.x, waterLevel + 0.01f, transform.position.z), Quaternion.identity);
            s.GetComponent<AutoDestroy>().SoundFX(90, 110);
        }
        else 
        { 
            ChangePlayerState(PlayerState.Normal); 
            // Leaving water launches along the flow at twice its strength.
            dashDirection = new Vector3(waterMovement.x, 0f, waterMovement.y) * 2f;
            transform.GetChild(3).gameObject.SetActive(false);
        }
        // Entering and leaving both block the air attack and air jump until the next reset.
        canAttack = false;
        doubleJumped = true;
        anim.SetBool("swimming", waterObject != null);
        oxygenIndicator.gameObject.SetActive(waterObject != null);
    }

    IEnumerator SwimAnimation()
    {
        // Sets both a bool held for 0.3 s and a trigger for each stroke.
        anim.SetBool("swimPress", true);
        anim.SetTrigger("swimPressTrigger");
        yield return new WaitForSeconds(0.3f);
        anim.SetBool("swimPress", false);
    }
    
    /* ----- TRIGGER ENTER ----- */
    void OnTriggerEnter(Collider other)
    {
        // Collectable & Damage
        if (other.CompareTag("Coin")) 
        {
            // Branches are tested in order, so a collider acts through the first match only; a
            // coin heals 1 (capped by UpdateHealth) and gives 3 seconds of air underwater, up to
            // the tank size.
            other.GetComponent<Collectible>().Collect();
            health++;
            UpdateHealth();
            if (playerState == PlayerState.Underwater) { oxygen += 3f; if (oxygen > oxygenIndicator.maxValue) oxygen = oxygenIndicator.maxValue; oxygenIndicator.value = oxygen; }
        }
        // Enemy
        else if (other.CompareTag("Enemy")) other.GetComponent<Enemy>().HitByPlayer();
        else if (other.name == "Death Trigger") { other.transform.parent.GetComponent<Enemy>().HitByPlayer(); jumpedOnEnemy = true; }
        else if (((other.name == "Attack Trigger" && !isAttacking) || other.CompareTag("Damage")) && !isInvulnerable) 
        {
            // An "Attack Trigger" hurts only when the player is not attacking, and any damage is
            // ignored while invulnerable; restarting the cooldown resets its timers on a fresh
            // hit.
            health--; 
            lastEnemy = other.transform; 
            UpdateHealth(); 
            StopCoroutine("DamageCoolDown"); 
            StartCoroutine("DamageCoolDown"); 
        }
        // Lever/Key
        else if (other.CompareTag("Lever")) other.GetComponent<Lever>().Trigger();
        else if (other.CompareTag("Key")) other.GetComponent<Collectible>().Collect();
    }

    /* ----- CLIMBING ----- */

    public void EnterClimb(float angle)
    {
        // SetDash(zero) also zeroes yVelocity, because x and z are zero.
        ChangePlayerState(PlayerState.Climbing);
        transform.eulerAngles = new Vector3(0f, angle, 0f);
        SetDash(Vector3.zero);
        body.velocity = Vector3.zero;
        anim.SetBool("climbing", true);
        StopCoroutine("JumpClimbCooldown");
        StartCoroutine("JumpClimbCooldown");
        Camera.main.GetComponent<CameraController>().CenterCamera();
    }

    public void ExitClimb()
    {
        // Re-arms the air jump and clears vertical speed so the climb exit starts from rest.
        ChangePlayerState(PlayerState.Normal);
        anim.SetBool("climbing", false);
        doubleJumped = false;
        yVelocity = 0f;
    }

    /* ----- HEALTH AND DEATH ----- */
    void UpdateHealth()
    {
        // Death
        if (health <= 0) 
        {
            // Stopping every coroutine ends any blink, attack or cooldown in progress.
            StopAllCoroutines();
            Time.timeScale = 1f;
            deathPos = transform.position;
            // Parks the player at a fixed spot above the -100 reset height while a long cinematic
            // holds the camera.
            transform.position = new Vector3(0f, -90f, 0f);
            GameManager.instance.SwitchMusic(0);
            CinematicManager.instance.StartCinematic(new Cinematic(string.Empty, new Vector3(0, -97f, -4.5f), new Vector3(30f, 0, 0), CameraController.CameraMode.Wait, 99999f, string.Empty));
            GameObject.Find("GameManager/Canvas/Game Over").SetActive(true);
            // Death removes the doubled health for the rest of the session.
            doubleLife = false;
            // Only an activated boss is paused, and only the first one found.
            if(GameObject.Find("Turtle Boss") && GameObject.Find("Turtle Boss").GetComponent<TurtleBoss>().activated) GameObject.Find("Turtle Boss").GetComponent<TurtleBoss>().PauseBoss();
            else if (GameObject.Find("Yeti Boss") && GameObject.Find("Yeti Boss").GetComponent<YetiBoss>().activated) GameObject.Find("Yeti Boss").GetComponent<YetiBoss>().PauseBoss();
        }
        // Caps health at 3, or 6 with doubleLife: 4 health without it becomes 3, and the bar fills
        // 3/3; 2 of 6 fills a third.
        int maxHealth = doubleLife ? 6 : 3;
        health = health < maxHealth ? health : maxHealth;
        healthIndicator.GetChild(0).GetComponent<Image>().fillAmount = (float)health / maxHealth;
        healthIndicator.GetChild(1).GetComponent<Text>().text = health.ToString();
    }

    // Revive at the same place
    public void Revive()
    {
        // Does nothing while a "Hub UI" object exists.
        if (GameObject.Find("Hub UI") != null) return;

        transform.position = deathPos;
        // Revives at 3 health; doubleLife was already cleared at death.
        health = 3;
        UpdateHealth();
        CinematicManager.instance.EndCinematic();
        isAttacking = false;
        isInvulnerable = false;
        canAttack = true;
        transform.GetChild(0).localScale = Vector3.one;
        playerMaterial.color = Color.white;
        // Reuses the damage cooldown for post-revive invulnerability, including its red flash and
        // knockback from lastEnemy if it still exists.
        StartCoroutine("DamageCoolDown");
        GameObject.Find("GameManager/Canvas/Game Over").SetActive(false);
        // Resumes the active boss, or otherwise switches back to music 1.
        if (GameObject.Find("Turtle Boss") && GameObject.Find("Turtle Boss").GetComponent<TurtleBoss>().activated) GameObject.Find("Turtle Boss").GetComponent<TurtleBoss>().ResumeBoss();
        else if (GameObject.Find("Yeti Boss") && GameObject.Find("Yeti Boss").GetComponent<YetiBoss>().activated) GameObject.Find("Yeti Boss").GetComponent<YetiBoss>().ResumeBoss();
        else GameManager.instance.SwitchMusic(1);
    }
    void ReloadScene()
    {
        // Both scene exits first save the coin count if it beats the stored best.
        if (GameManager.coinCount > PlayerPrefs.GetInt("bestCoins", 0)) PlayerPrefs.SetInt("bestCoins", GameManager.coinCount);
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
    void EndGame()
    {
        if (GameManager.coinCount > PlayerPrefs.GetInt("bestCoins", 0)) PlayerPrefs.SetInt("bestCoins", GameManager.coinCount);
        SceneManager.LoadScene("hub");
    }

    public void CollectKey(byte keyId)
    {
        // Shows the key model on the body before storing its id and passing it to KeyHelper.
        transform.Find("bear/body/key").transform.localScale = Vector3.one;
        currentKey = keyId;
        GameObject.Find("Key Helper").GetComponent<KeyHelper>().SetCage(keyId);
    }

    /* ----- COSMETICS ----- */

    void InitCosmetics()
    {
        // Hat and body are applied before skin so the skin pass can re-material cosmetics that use
        // the player material; 0 is the default when no pref exists.
        DisplayCosmetic(PlayerPrefs.GetInt("cosmeticHead", 0), Cosmetic.CosmeticType.Hat);
        DisplayCosmetic(PlayerPrefs.GetInt("cosmeticBody", 0), Cosmetic.CosmeticType.Body);
        DisplayCosmetic(PlayerPrefs.GetInt("cosmeticSkin", 0), Cosmetic.CosmeticType.Skin);
        DisplayCosmetic(PlayerPrefs.GetInt("cosmeticShicka", 0), Cosmetic.CosmeticType.Shicka);
    }

    public void DisplayCosmetic(int unlockId, Cosmetic.CosmeticType type)
    {
        // -1 means the unlock id maps to no cosmetic, which removes whatever the slot shows.
        int cosmetId = CosmeticsManager.GetFromUnlockId(unlockId);

        // A cosmetic whose type differs from the requested slot is ignored.
        if (cosmetId != -1 && type != CosmeticsManager.cosmeticList[cosmetId].type) return; // On display 2 cosmetique différent dans la même place

        if (cosmetId != -1) // Wear Cosmetic
        {
            Cosmetic cosmetic = CosmeticsManager.cosmeticList[cosmetId];
            if (cosmetic.type == Cosmetic.CosmeticType.Hat)
            {
                GameObject hat = transform.Find("bear/head/cosmetic").gameObject;
                hat.SetActive(true);
                hat.GetComponent<MeshFilter>().mesh = cosmetic.model;
                // Cosmetics flagged isPlayerMaterial share playerMaterial, so the skin and the
                // damage tint reach them too.
                if (cosmetic.isPlayerMaterial) hat.GetComponent<MeshRenderer>().material = playerMaterial;
                else hat.GetComponent<MeshRenderer>().material = cosmetic.material;
                // hideBody hides the base mesh under the cosmetic.
                transform.Find("bear/head").GetComponent<MeshRenderer>().enabled = !cosmetic.hideBody;
            }
            else if (cosmetic.type == Cosmetic.CosmeticType.Body)
            {
                GameObject body = transform.Find("bear/body/cosmetic").gameObject;
                body.SetActive(true);
                body.GetComponent<MeshFilter>().mesh = cosmetic.model;
                if (cosmetic.isPlayerMaterial) body.GetComponent<MeshRenderer>().material = playerMaterial;
                else body.GetComponent<MeshRenderer>().material = cosmetic.material;
                transform.Find("bear/body").GetComponent<MeshRenderer>().enabled = !cosmetic.hideBody;
            }
            else if (cosmetic.type == Cosmetic.CosmeticType.Skin)
            {
                // Applies the skin to every child of the model, then to saved hat and body
                // cosmetics that use the player material, and finally makes it the new
                // playerMaterial.
                for (int i = 0; i < transform.GetChild(0).childCount; i++) transform.GetChild(0).GetChild(i).GetComponent<MeshRenderer>().material = cosmetic.material;
                if (PlayerPrefs.GetInt("cosmeticHead") != 0 && CosmeticsManager.cosmeticList[CosmeticsManager.GetFromUnlockId(PlayerPrefs.GetInt("cosmeticHead"))].isPlayerMaterial) transform.Find("bear/head/cosmetic").GetComponent<MeshRenderer>().material = cosmetic.material;
                if (PlayerPrefs.GetInt("cosmeticBody") != 0 && CosmeticsManager.cosmeticList[CosmeticsManager.GetFromUnlockId(PlayerPrefs.GetInt("cosmeticBody"))].isPlayerMaterial) transform.Find("bear/body/cosmetic").GetComponent<MeshRenderer>().material = cosmetic.material;
                playerMaterial = cosmetic.material;
            }
            else if (cosmetic.type == Cosmetic.CosmeticType.Shicka)
            {
                // Recolors the children of the model's first grandchild branch.
                for (int i = 0; i < transform.GetChild(0).GetChild(0).GetChild(0).childCount; i++) transform.GetChild(0).GetChild(0).GetChild(0).GetChild(i).GetComponent<MeshRenderer>().material = cosmetic.material;
            }
        }
        else
        { // No Cosmetic, Remove cosmetic
            if (type == Cosmetic.CosmeticType.Hat)
            {
                transform.Find("bear/head/cosmetic").gameObject.SetActive(false);
                transform.Find("bear/head").GetComponent<MeshRenderer>().enabled = true;
            }
            else if (type == Cosmetic.CosmeticType.Body)
            {
                transform.Find("bear/body/cosmetic").gameObject.SetActive(false);
                transform.Find("bear/body").GetComponent<MeshRenderer>().enabled = true;
            }
            else if (type == Cosmetic.CosmeticType.Skin)
            {
                // Removing the skin restores the default skin everywhere the skin would have gone.
                for (int i = 0; i < transform.GetChild(0).childCount; i++) transform.GetChild(0).GetChild(i).GetComponent<MeshRenderer>().material = CosmeticsManager.defaultSkin;
                playerMaterial = CosmeticsManager.defaultSkin;
                if (PlayerPrefs.GetInt("cosmeticHead") != 0 && CosmeticsManager.cosmeticList[CosmeticsManager.GetFromUnlockId(PlayerPrefs.GetInt("cosmeticHead"))].isPlayerMaterial) transform.Find("bear/head/cosmetic").GetComponent<MeshRenderer>().material = CosmeticsManager.defaultSkin;
                if (PlayerPrefs.GetInt("cosmeticBody") != 0 && CosmeticsManager.cosmeticList[CosmeticsManager.GetFromUnlockId(PlayerPrefs.GetInt("cosmeticBody"))].isPlayerMaterial) transform.Find("bear/body/cosmetic").GetComponent<MeshRenderer>().material = CosmeticsManager.defaultSkin;
            }
            else if (type == Cosmetic.CosmeticType.Shicka)
            {
                for (int i = 0; i < transform.GetChild(0).GetChild(0).GetChild(0).childCount; i++) transform.GetChild(0).GetChild(0).GetChild(0).GetChild(i).GetComponent<MeshRenderer>().material = CosmeticsManager.defaultShicka;
            }
        }
    }

    /* ----- ALTERNATE LIFE ----- */

    public void DisplayDoubleLife()
    {
        // Relies on UpdateHealth's 6 cap, which only applies when doubleLife is true; otherwise
        // this is cut back to 3.
        health = 6;
        healthIndicator.GetChild(0).GetComponent<Image>().sprite = doubleLifeSprite;
        UpdateHealth();
    }

    /* ----- END LEVEL ----- */

    public void EndLevel()
    {
        // Ends every coroutine, makes the player invulnerable and restores the model from any
        // blink or tint.
        StopAllCoroutines();
        isInvulnerable = true;
        transform.GetChild(0).localScale = Vector3.one;
        playerMaterial.color = Color.white;
    }

    /* ----- EDITOR VIEW GIZMO ----- */
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Shows the sphere at the end of the ground-check cast in the editor.
        Gizmos.DrawWireSphere(transform.position + Vector3.down * groundCheckDistance, groundCheckRadius);
    }
}
