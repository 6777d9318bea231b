using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using static DecalManager;


public class PlayerController : MonoBehaviour
{

    //components of the player
    private SpriteRenderer m_SpriteRenderer;
    private Rigidbody2D m_RigidBody2D;
    private GamepadVibrator m_GamepadVibrator;

    private Gamepad m_PlayerGamepad = null;

    ////////////
    ///Movement
    [Header("Movement")][Tooltip("How fast the player moves at full speed.")]
    public float m_flPlayerMoveSpeed = 8.5f;
    /// <summary>
    /// Shared dead zone for the sticks, the fast fall and the trigger melt.
    /// </summary>
    private float m_flDeadZone = 0.25f;



    [Header("Unlocks")][Tooltip("Has the player unlocked shooting?")]
    public bool m_bHasUnlockedShooting = false;
    [Tooltip("Has the player unlocked double jumping?")]
    public bool m_bHasUnlockedDoubleJump = false;
    [Tooltip("Has the player unlocked the bounce?")]
    public bool m_bHasUnlockedBounce = false;
    [Tooltip("Has the player unlocked floating?")]
    public bool m_bHasUnlockedSurfaceMelt = false;
    [Tooltip("Has the player unlocked tunneling?")]
    public bool m_bHasUnlockedTunneling = false;
    [Tooltip("Has the player unlocked Portals?")]
    public bool m_bHasUnlockedPortals = false;


    //Jumping
    private float m_flJumpDelay = 0.15f;
    private float m_flNextJumpTime = 0.0f;

    [Header("Jumping")][Tooltip("How far down from the center of the player to check for ground.")]
    public float m_flRaycastDownwardsDistance = 0.525f;

    //whilst jumping
    [Tooltip("How long it takes for the player to reach the peak of their jump by holding down the button.")]
    public float m_flPeakJumpDuration = 0.35f;
    [Tooltip("Initial jump force to use when kicking off the ground for a jump")]
    public float m_flInitialJumpForce = 450.0f;
    [Tooltip("Jump force to use while holding donwn jump.")]
    public float m_flJumpForce = 300.0f;
    float m_flJumpStartTime = 0.0f;


    //Jump memory
    private float m_flJumpRequestTimer = 0.0f;
    [Tooltip("How long to queue up a jump action before it is forgotten.")]
    public float m_flRememberJumpRequestDuration = 0.25f;


    //double jump
    [Header("Double Jumping")][Tooltip("How long I must be charging for my double jump to be pulled off")]
    public float m_flDoubleJumpChargeDuration = 0.45f;
    [Tooltip("Force applied on the double jump.")]
    public float m_flDoubleJumpForce = 500.0f;
    [Tooltip("Particle prefab to use when a double jump is pulled off.")]
    public GameObject m_DoubleJumpEffect;
    [Tooltip("Angular velocity applied on the double jump being pulled off")]
    public float m_flDoubleJumpAngularVelocity = 400.0f;
    private float m_flCreateNextDoubleJumpPhantomDelay = 0.05f;

    private float m_flDoubleJumpChargeStartTime = 0.0f;
    private bool m_bHasDoubleJumped = false;
    private bool m_bHasRequestedDoubleJump = false;
    private float m_flCreateNextDoubleJumpPhantomTimer = 0.0f;



    //Falling
    [Header("Falling")][Tooltip("How long to take to lerp to the max gravity scale while falling")]
    public float m_flFallGravityScaleDuration = 1.4f;
    [Tooltip("How strong to make the gravity while falling from a jump.")]
    public float m_flFallGravityScaleMax = 5.0f;
    [Tooltip("Terminal velocity for falling")]
    public float m_flTerminalVelocity = -28.0f;
    [Tooltip("How long after you left the ground are you allowed to still make a jump?")]
    public float m_flCoyoteTime = 0.11f;
    [Tooltip("How much additional fall gravity to apply if the player is wanting to fall faster")]
    public float m_flPlayerCreatedFallGravity = 1.2f;


    float m_flFallStartTime = 0.0f;
    float m_flLastOnGroundTime = 0.0f;


    private float m_flStartingGravityScale = 1.0f;
    /// <summary>
    /// Half the height at y scale 1; multiplied by localScale.y wherever the scaled height matters.
    /// </summary>
    private float m_flHalfPlayerSize = 0.5f;


    ///////////
    ///Shooting
    [Tooltip("Beam VFX for attack")]
    public GameObject m_Beam;
    [Tooltip("Prefab/VFX to use at impact point.")]
    public GameObject m_ShootImpactEffect;
    [Header("Shooting")] [Tooltip("Minimum time between shooting")]
    public float m_flShootDelay = 0.55f;


    float m_flNextShootTime = 0.0f;


    /////////////
    ///Tunneling
    [Header("Tunneling")] [Tooltip("How long of a delay before the player is allowed to tunnel again once done successfully.")]
    public float m_flTunnelingDelay = 0.8f;
    [Tooltip("How long a player is allowed to stay in the tunneling state before they are forced out.")]
    public float m_flMaxHoldTunnelCharge = 1.5f;

    private TunnelingState m_TunnelingState = TunnelingState.TUNNELING_IDLE;

    private float m_flNextTunnelTime = 0.0f;
    private float m_flForcedBootOutTunnelTime = 0.0f;

    private GameObject m_TunnelingIndicatorTemplate = null;
    private GameObject m_TunnelingIndicator = null;

    ///////////
    ///Bouncing
    [Header("Bouncing")] [Tooltip("How long the player is frozen midair while charging up their bounce attack.")]
    public float m_flBounceChargeDuration = 0.88f;
    [Tooltip("How long into the charge do we stop rotating the player and play the final bit of VFX?")]
    public float m_flBounceChargeSpinDuration = 0.3f;
    [Tooltip("Gravity scale to use when flying downwards from the bounce")]
    public float m_flBounceDownGravityScale = 15.0f;
    [Tooltip("How much bonus velocity we get per unit dropped in the y axis on the return bounce.")]
    public float m_flBonusVelocityPerUnit = 1.1f;
    [Tooltip("Terminal velocity when flying upwards from a bounce.")]
    public float m_flTerminalVelocityBounceUpwards = 100.0f;

    float m_flBounceStartFallingTime = 0.0f;
    float m_flBounceStartHeight = 0.0f;
    float m_flAccumulatedFallingHeight = 0.0f;

    BounceState m_BounceState = BounceState.BOUNCE_STATE_IDLE;

    private float m_flBounceChargeAngularVelocityStart = 1000.0f;
    private float m_flBounceChargeAngularVelocityPerSecond = 5000.0f;

    private float m_flBounceChargeTimer = 0.0f;
    private float m_flBounceSpinTimer = 0.0f;

    private float m_flCreateNextBouncePhantomDelay = 0.025f;
    private float m_flCreateNextBouncePhantomTimer = 0.0f;

    private float m_flLastValidFallVelocityForBounce = 0.0f;


    /////////////
    ///Surface melting
    [Header("Surface Melt")] [Tooltip("How long after coming back up from a melt must we wait before going again.")]
    public float m_flSurfaceMeltDelay = 0.8f;
    [Tooltip("How fast the player melts/grows back from this state per second")]
    public float m_flChangeSizeRate = 1.4f;

    private GameObject m_MeltParticlesTemplate = null;
    private GameObject m_MeltParticlesInstance = null;

    SurfaceMeltState m_SurfaceMeltState = SurfaceMeltState.SURFACE_MELT_IDLE;
    float m_flNextSurfaceMeltTime = 0.0f;
    float m_flNextSurfaceMeltTrailTime = 0.0f;


    ///////////
    ///Teleporting
    [Header("Teleporting")] [Tooltip("Prefab to use for spawning in a Portal")]
    public GameObject m_PortalPrefab;
    [Tooltip("Prefab/Effect to use when teleporting the player.")]
    public GameObject m_TeleportEffectPrefab;
    [Tooltip("Prefab/Effect to use at the Portal when you teleport to it/exit it.")]
    public GameObject m_TeleportExitEffectPrefab;
    [Tooltip("Time to create a new Portal")]
    public float m_flPortalCreationDuration = 0.75f;


    float m_flTimeToNextPortalCreation = 0.0f;
    PortalUsageState m_PortalUsageState = PortalUsageState.PORTAL_IDLE;
    GameObject m_ActivePortal = null;

    /////////////
    ///Interact
    [Tooltip("How far a range do I have to interact with things.")]
    [Header("Interacting")] public float m_flInteractRange = 2.25f;


    ////////// VFX
    [Header("VFX")][Tooltip("Prefab to use for creating phantoms left behind by special player movement")]
    public GameObject m_PhantomPrefab = null;

    private Color m_IdleColor;
    private float m_flReturnToIdleColorTime = 0.0f;
    private PlayerJumpState m_JumpState;
    

    
    void Start()
    {
        //initalize pointers
        m_SpriteRenderer = GetComponent<SpriteRenderer>();
        // The idle colour is whatever the renderer starts with.
        m_IdleColor = m_SpriteRenderer.color;
        m_RigidBody2D = GetComponent<Rigidbody2D>();

        // Every gravity restore returns to this captured value, so the ramps start from the
        // editor's setting.
        m_flStartingGravityScale = m_RigidBody2D.gravityScale;
       
        m_GamepadVibrator = GetComponent<GamepadVibrator>();

        //Load templates
        m_TunnelingIndicatorTemplate = (GameObject)Resources.Load("Prefabs/Player/Tunneling/TunnelIndicator"); 
        // Both templates are loaded by path and must sit under a Resources folder.
        m_MeltParticlesTemplate  = (GameObject)Resources.Load("Prefabs/Player/Melting/MeltGloop");

        //Confine mouse
        Cursor.lockState = CursorLockMode.Confined;
    }

    void Update()
    {
        // Read each frame and null when no gamepad is connected; every gamepad read checks for
        // this.
        m_PlayerGamepad = Gamepad.current;

        //Get the movement direction for later
        float flMovementDir = ManageMovement();

        //run jump first because it can force the player into a particular state for others to capture and flow from
        ManageJumpState(flMovementDir);


        // Melting runs before the other abilities so their gating sees this frame's melt state.
        if (m_bHasUnlockedSurfaceMelt)
        {
            ManageSurfaceMelting();
        }

        //Only allow melting OR shocking OR bouncing
        if(m_bHasUnlockedShooting && m_SurfaceMeltState == SurfaceMeltState.SURFACE_MELT_IDLE)
        {
            ManageShooting();
        }
        if (m_bHasUnlockedTunneling && m_SurfaceMeltState == SurfaceMeltState.SURFACE_MELT_IDLE)
        {
            ManageTunneling();
        }
        if (m_bHasUnlockedBounce && m_SurfaceMeltState == SurfaceMeltState.SURFACE_MELT_IDLE)
        {
            ManageBounce(flMovementDir);
        }
        if(m_bHasUnlockedPortals && m_SurfaceMeltState == SurfaceMeltState.SURFACE_MELT_IDLE)
        {
            CreatePortal();
            TeleportToPortal();
        }

        if (m_SurfaceMeltState == SurfaceMeltState.SURFACE_MELT_IDLE)
        {
            ManageInteract();
        }

        //always run, you cant change it.
        ManageSpriteColor();

        //let the vibrator know what gamepad we are using so it can do its vibrations if any
        m_GamepadVibrator.UpdateVibrations(m_PlayerGamepad);

        //do this at the end of update, so we dont check for phantoms later to find them null
        PrunePhantomList();
    }


    float ManageMovement()
    {
        float flMovementModifier = 0;

        //First store the direction for movement based on either keyboard or controller input (keyboard goes first so the controller can override if in use
        if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
        {
            flMovementModifier -= 1.0f;
        }
        if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
        {
            flMovementModifier += 1.0f;
        }
        if(m_PlayerGamepad != null)
        {
            if (Mathf.Abs(m_PlayerGamepad.leftStick.ReadValue().x) >= m_flDeadZone)
            {
                // A stick past the dead zone replaces keyboard input. Holding A (-1) with the
                // stick at 0.6 gives 0.6.
                flMovementModifier = m_PlayerGamepad.leftStick.ReadValue().x;
            }
        }

        ////////////////////////////////////////////////
        //Apply backup plan movement no matter what
        m_RigidBody2D.velocity = new Vector2(flMovementModifier * m_flPlayerMoveSpeed, m_RigidBody2D.velocity.y);


        return flMovementModifier;
    }


    void ManageJumpState(float movementDir)
    {
        // The buffered jump counts down every frame; below 0 it has expired.
        m_flJumpRequestTimer -= Time.deltaTime;

        //do this first so it carries over to all other phases; hide the sprite while charging
        if(m_JumpState == PlayerJumpState.DOUBLE_JUMPING_CHARGING)
        {
            m_SpriteRenderer.enabled = false;
        }
        else
        {
            m_SpriteRenderer.enabled = true;
        }

        //try to jump first, we want to always run this to 
        if (Time.time >= m_flNextJumpTime && ShouldStartJump())
        {
            m_JumpState = PlayerJumpState.JUMPING;
        }
        else if(m_JumpState == PlayerJumpState.JUMPING || m_JumpState == PlayerJumpState.FALLING)
        {
            if (ShouldStartDoubleJumping())
            {
                m_JumpState = PlayerJumpState.DOUBLE_JUMPING_CHARGING;
            }
        }

        if(m_JumpState == PlayerJumpState.DOUBLE_JUMPING_CHARGING)
        {
            DoubleJump(movementDir);
        }
        if(m_JumpState == PlayerJumpState.DOUBLE_JUMPING)
        {
            Jump();
        }
        if (m_JumpState == PlayerJumpState.JUMPING)
        {
            Jump();
        }
        if(CheckGroundCollision().collider == null && m_JumpState == PlayerJumpState.GROUNDED)
        {
            // Walking off a ledge starts the gravity ramp 75% of the way through, so it does not
            // begin floaty. With 1.4 s this backdates the fall by 1.05 s, and the scale starts at
            // 1 + (5 - 1) * 0.75 = 4 when the starting scale is 1.
            SetFalling(m_flFallGravityScaleDuration * 0.75f);
        }
        if(m_JumpState == PlayerJumpState.FALLING)
        {
            Fall();
        }
        // RaycastHit2D converts to true when it hit a collider. Records the last grounded time for
        // the coyote window.
        if(CheckGroundCollision() && m_JumpState == PlayerJumpState.GROUNDED)
        {
            m_flLastOnGroundTime = Time.time;
        }


        //run this in here just so it carries through all other states involved in jumping
        if (m_bHasDoubleJumped)
        {
            DoubleJumpVFX();
        }

    }
    RaycastHit2D CheckGroundCollision()
    {
        RaycastHit2D hit;

        // The centre ray first, then rays 0.05 inside each edge; the first hit is returned.
        hit = Physics2D.Raycast(transform.position, new Vector2(0.0f, -1.0f), m_flRaycastDownwardsDistance);

        if(hit.collider)
        {
            return hit;
        }

        //naive
        hit = Physics2D.Raycast(transform.position + new Vector3(m_flHalfPlayerSize - 0.05f, 0.0f, 0.0f), new Vector2(0.0f, -1.0f), m_flRaycastDownwardsDistance);

        if (hit.collider)
        {
            return hit;
        }

        return Physics2D.Raycast(transform.position + new Vector3((-m_flHalfPlayerSize) +0.05f, 0.0f, 0.0f), new Vector2(0.0f, -1.0f), m_flRaycastDownwardsDistance);
    }

#region JumpingHelpers
    //Jumping
    bool ShouldStartJump()
    {
        // A jump starts on a fresh press, or while a buffered press is still alive and the player
        // is grounded. The buffer lets a press up to 0.25 s before landing fire on touchdown. Off
        // the ground, the coyote window applies only in FALLING: leaving the ground at 10.00
        // allows a jump until 10.11.
        if(Input.GetKeyDown(KeyCode.Space) || (m_PlayerGamepad != null && m_PlayerGamepad.aButton.wasPressedThisFrame) || (m_flJumpRequestTimer >= 0.0f && CheckGroundCollision().collider))
        {
            //jump buffer to remember the jump intent
            m_flJumpRequestTimer = m_flRememberJumpRequestDuration;
        
            //first check if we are grounded RIGHT NOW
            if (m_flJumpRequestTimer >= 0.0f)
            {
                if (CheckGroundCollision().collider)
                {
                    //set our y to be flush with the ground
                    OnGrounded();
                }
            }

            //then check for if we can jump due to running off the ground.  The JUMP STATE MUST BE FALLING, can't ignore that
            if (CheckGroundCollision().collider || ((Time.time - m_flCoyoteTime) <= m_flLastOnGroundTime && m_JumpState == PlayerJumpState.FALLING))
            {
                //get rid of any momentum to prevent funky jumps when falling off a ledge
                m_RigidBody2D.velocity = new Vector2(m_RigidBody2D.velocity.x, 0.0f);

                //set back to 1 due to our shenanigans with the falling velocity later
                m_RigidBody2D.gravityScale = m_flStartingGravityScale;
                // Blocks ShouldStartJump for 0.15 s, so the still-live buffer cannot retrigger
                // while the ground rays reach past the feet just after takeoff.
                m_flNextJumpTime = Time.time + m_flJumpDelay;
                m_flJumpStartTime = Time.time;
                //add force to start the jump.  This will eventually die as we reach the end of our peak
                m_RigidBody2D.AddForce(new Vector2(0.0f, m_flInitialJumpForce));

                return true;//begin the jumped state
            }
        }

        return false;
    }
    void Jump()
    {
        //Mandatory to end the jump
        //release of the jump button and return to falling
        if(Input.GetKey(KeyCode.Space) == false) //must be a key up event, cant be pressing the button once the upwards takes over
        {
            if(m_PlayerGamepad == null || m_PlayerGamepad.aButton.isPressed == false)
            {
                SetFalling();
                return;
            }
        }
       
        //optional end of jump, time has elapsed
        if((Time.time > (m_flJumpStartTime + m_flPeakJumpDuration)))
        {
            SetFalling();
            return;
        }

        //otherwise, keep jumping!
        m_RigidBody2D.AddForce(new Vector2(0.0f, m_flJumpForce * Time.deltaTime));

    
    }

    void SetFalling(float flFallingBias = 0.0f)
    {
        m_flFallStartTime = Time.time - flFallingBias;
        m_JumpState = PlayerJumpState.FALLING;
    }
    /// <summary>
    /// Every airborne frame stores the vertical speed for the bounce rebound. Gravity is ramped
    /// from the fall start time, plus an optional fast fall, except while the bounce is shooting
    /// down and owns the gravity scale.
    /// </summary>
    void Fall()
    {
        //grounded first
        if (CheckGroundCollision().collider)
        {
            //this if statement will allow the rigbody to naturally fall to the ground without the player forcing it.  in turn making the snap to ground and re-run OnGrounded() code we need to run
            //had to extend this do to the upwards jump from bounce impact.  Make sure we are falling etc.
            if (m_BounceState == BounceState.BOUNCE_STATE_SHOOTING_DOWN || m_RigidBody2D.velocity.y > 0.0f)
            {
                // While the bounce drives downwards, or the body is still rising through
                // ground-ray range, no snap happens. The bounce code or a later landing frame
                // handles contact instead.
                return;
            }
            OnGrounded();
        }
        //not grounded; apply new velocity to our rigidbody to make the player fall realistically
        else
        {
            //store for later
            m_flLastValidFallVelocityForBounce = m_RigidBody2D.velocity.y;

            //dont alter it while in the middle of the bounce, esp while downwards
            if (m_BounceState != BounceState.BOUNCE_STATE_SHOOTING_DOWN)
            {
                //What is our bias of the gravity lerp, doesnt change with player input
                float flGravityInterval = Mathf.Min((Time.time - m_flFallStartTime) / m_flFallGravityScaleDuration, 1.0f);

                //now check for additional player gravity
            float flPlayerCreatedGravity = 0.0f;
            if (Input.GetKey(KeyCode.S))//fast fall
            {
                flPlayerCreatedGravity = m_flPlayerCreatedFallGravity;
            }
            else if (m_PlayerGamepad != null && m_PlayerGamepad.leftStick.ReadValue().y <= -m_flDeadZone)
            {
                // The stick past the dead zone is remapped to 0..1. Example: y = -0.625 gives
                // (0.625 - 0.25) / 0.75 = 0.5, times 1.2 = 0.6 extra scale.
                flPlayerCreatedGravity = ((Mathf.Abs(m_PlayerGamepad.leftStick.ReadValue().y) - m_flDeadZone) / (1.0f - m_flDeadZone)) * m_flPlayerCreatedFallGravity;
            }

            //Now check if current time exceeds our gravity duration
            float flNewFallingGravityScale = m_flStartingGravityScale + ((m_flFallGravityScaleMax - m_flStartingGravityScale) * flGravityInterval);
            // Example: 0.7 s into a 1.4 s ramp gives interval 0.5, so 1 + (5 - 1) * 0.5 = 3.
            // Adding full fast fall 1.2 gives 4.2. The cap is always the max plus the fast-fall
            // amount, 6.2.
            flNewFallingGravityScale += flPlayerCreatedGravity;
            flNewFallingGravityScale = Mathf.Min(flNewFallingGravityScale, m_flPlayerCreatedFallGravity + m_flFallGravityScaleMax);

            m_RigidBody2D.gravityScale = flNewFallingGravityScale;
            }


            //clamp to terminal velocity
            if(m_RigidBody2D.velocity.y <= m_flTerminalVelocity)
            {
                // Terminal velocity is negative, so this clamps only downward speed.
                m_RigidBody2D.velocity = new Vector2(m_RigidBody2D.velocity.x, m_flTerminalVelocity);
            }

            
        }

        
    }
    
    void OnGrounded()
    {
        //stop any jumps
        Vector3 vecGroundPoint = CheckGroundCollision().point;
        Debug.DrawLine(vecGroundPoint, vecGroundPoint + new Vector3(0.0f, 1.0f, 0.0f));
        // Snaps the centre to half the scaled height above the hit point. A melted player at y
        // scale 0.25 sits 0.5 * 0.25 = 0.125 above the ground.
        transform.position = new Vector3(transform.position.x, CheckGroundCollision().point.y + (m_flHalfPlayerSize * transform.localScale.y), transform.position.z);
        //set state
        m_JumpState = PlayerJumpState.GROUNDED;
        m_RigidBody2D.gravityScale = m_flStartingGravityScale;

        //reset double jump state
        m_bHasDoubleJumped = false;
        m_bHasRequestedDoubleJump = false;

        // Ends any timed colour flash now, so ManageSpriteColor resets colour on landing.
        m_flReturnToIdleColorTime = Time.time;
        transform.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
        m_RigidBody2D.freezeRotation = true;

        // Tunnel results reset only on landing. FAILED is also accepted as a start state by
        // ManageTunneling, while SUCCEEDED blocks a new tunnel until the player lands.
        if(m_TunnelingState == TunnelingState.TUNNELING_SUCCEEDED || m_TunnelingState == TunnelingState.TUNNELING_FAILED)
        {
            m_TunnelingState = TunnelingState.TUNNELING_IDLE;
        }
        // Landing is the only place that ends the upward bounce states.
        if(m_BounceState == BounceState.BOUNCE_STATE_SHOOTING_UP || m_BounceState == BounceState.BOUNCE_STATE_SHOOTING_UP_INTERUPTED )
        {
            m_BounceState = BounceState.BOUNCE_STATE_IDLE;
            m_GamepadVibrator.ClearAllVibration();
        }
        //build melt decal
        if(m_SurfaceMeltState != SurfaceMeltState.SURFACE_MELT_IDLE && m_SurfaceMeltState != SurfaceMeltState.SURFACE_MELT_REGROWTH)
        {
            CreateMeltDecal();
        }
        
    }

    bool ShouldStartDoubleJumping()
    {
        if(m_bHasUnlockedDoubleJump == false)
        {
            return false;
        }

        if(m_TunnelingState == TunnelingState.TUNNELING_SETUP)
        {
            return false;
        }

        if (m_BounceState == BounceState.BOUNCE_STATE_CHARGING || m_BounceState == BounceState.BOUNCE_STATE_SHOOTING_DOWN)
        {
            return false;
        }

        if(CheckGroundCollision().collider) //cant run while grounded.  need to return early so we dont pollute requesting the next jump
        {
            return false;
        }
        if(m_bHasDoubleJumped)//Can no longer do this state
        {
            return false;
        }
        if(m_bHasRequestedDoubleJump)//already queued up the state
        {
            return false;
        }
        
        if(m_SurfaceMeltState != SurfaceMeltState.SURFACE_MELT_IDLE)
        {
            return false;
        }

        if(Input.GetKeyDown(KeyCode.Space) || (m_PlayerGamepad != null && m_PlayerGamepad.aButton.wasPressedThisFrame))
        {
            m_flDoubleJumpChargeStartTime = Time.time;
            m_bHasRequestedDoubleJump = true;

            if(m_BounceState == BounceState.BOUNCE_STATE_SHOOTING_UP)
            {
                m_BounceState = BounceState.BOUNCE_STATE_SHOOTING_UP_INTERUPTED;
            }

            return true;
        }


        return false;

    }
    void DoubleJump(float plannedMovementDir)
    {
        //Time to end it
        if(m_bHasDoubleJumped)
        {
            return;
        }
        if (Input.GetKey(KeyCode.Space) == false) //must be a key up event, cant be pressing the button once the upwards takes over
        {
            if (m_PlayerGamepad == null || m_PlayerGamepad.aButton.isPressed == false)
            {
                ClearAllPhantoms();
                SetFalling();
                return;
            }
        }
        


        //freeze us on the spot
        m_RigidBody2D.velocity = new Vector2(0.0f, 0.0f);
        // Gravity stays 0 after the double jump fires and through DOUBLE_JUMPING. Fall sets a new
        // scale only once the state becomes FALLING.
        m_RigidBody2D.gravityScale = 0.0f;

        Vector3 vecPhantomSpawnPoint = transform.position + new Vector3(Random.Range(-0.15f, 0.15f), Random.Range(-0.15f, 0.15f), 0.0f);
        // The lifetime is one frame, so a fresh jittered phantom each frame makes a shimmer while
        // the sprite is hidden.
        CreatePhantom(vecPhantomSpawnPoint, 1.0f, Time.deltaTime);

        // Charge goes from 0 to 1 over the charge time. Rumble rises from 0.05 to 0.15; halfway
        // (0.225 s) gives 0.1.
        float flChargeInterval = (Time.time - m_flDoubleJumpChargeStartTime) / m_flDoubleJumpChargeDuration;
        float flRumbleAmount = 0.05f + (0.1f * flChargeInterval);

        //Make the controller wiggle if able
        m_GamepadVibrator.StartNewLeftVibration(flRumbleAmount, Time.deltaTime);
        m_GamepadVibrator.StartNewRightVibration(flRumbleAmount, Time.deltaTime);
        //Check if we are done, begin the actual code for the jump/jumped state
        if (Time.time >= m_flDoubleJumpChargeStartTime + m_flDoubleJumpChargeDuration)
        {
            // The charge is complete. The state becomes DOUBLE_JUMPING, so Jump() keeps adding
            // force from this new start time until release or the peak duration.
            m_SpriteRenderer.enabled = true;
            ClearAllPhantoms();
            m_flCreateNextDoubleJumpPhantomTimer = m_flCreateNextDoubleJumpPhantomDelay;
            //hard jump with rigidbody
            m_flJumpStartTime = Time.time;
            m_RigidBody2D.AddForce(new Vector2(0.0f, m_flDoubleJumpForce));

            m_bHasDoubleJumped = true;
            m_JumpState = PlayerJumpState.DOUBLE_JUMPING;

            m_GamepadVibrator.StartNewLeftVibration(0.4f, 0.25f);
            m_GamepadVibrator.StartNewRightVibration(0.4f, 0.25f);
            
            //move the spinnies
            m_RigidBody2D.freezeRotation = false;
            GameObject newEffect = Instantiate(m_DoubleJumpEffect);
            newEffect.transform.position = transform.position;

            newEffect.GetComponent<ParticleSystem>().startColor = m_SpriteRenderer.color;
            //Check for plain double jump on the spot not moving
            float fInitialMovementDir = plannedMovementDir;
            // When standing still the spin direction is random. A draw of exactly 0 leaves the
            // angular velocity unchanged.
            if (plannedMovementDir == 0.0f)
            {
                //coin flip :(
                plannedMovementDir += Random.RandomRange(-1.0f, 1.0f);
            }


            // Unity's 2D angular velocity is positive counterclockwise, so moving right gets a
            // negative value and rolls clockwise.
            if(plannedMovementDir > 0.0f)
            {
                m_RigidBody2D.angularVelocity = -m_flDoubleJumpAngularVelocity;
                //now rotate the particle effect 30 degrees on the z axis when moving
                newEffect.transform.eulerAngles = new Vector3(0.0f, 0.0f, -30.0f);
            }
            else if(plannedMovementDir < 0.0f)
            {
                m_RigidBody2D.angularVelocity = m_flDoubleJumpAngularVelocity;
                //now rotate the particle effect by 30 on the z axis when moving
                newEffect.transform.eulerAngles = new Vector3(0.0f, 0.0f, 30.0f);
            }

            // The effect stays upright when the player was not moving, whatever spin direction was
            // drawn.
            if (fInitialMovementDir == 0.0f)
            {
                newEffect.transform.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
            }

        }
    }
    void DoubleJumpVFX()
    {
        m_flCreateNextDoubleJumpPhantomTimer -= Time.deltaTime;
        if(m_flCreateNextDoubleJumpPhantomTimer <= 0.0f)
        {
            m_flCreateNextDoubleJumpPhantomTimer = m_flCreateNextDoubleJumpPhantomDelay;
            CreatePhantom(transform.position,0.4f, 0.15f);
        }
    }

#endregion JumpingHelpers



#region ShootingHelpers

    void ManageShooting()
    {
        if(Time.time < m_flNextShootTime)
        {
            return;         
        }

        if(m_TunnelingState == TunnelingState.TUNNELING_SETUP)
        {
            return;
        }

        if (m_BounceState == BounceState.BOUNCE_STATE_CHARGING || m_BounceState == BounceState.BOUNCE_STATE_SHOOTING_DOWN)
        {
            return;
        }

        if(m_PortalUsageState == PortalUsageState.PORTAL_CREATING)
        {
            return;
        }

        Vector2 vectorShootVector = new Vector2(0.0f, 0.0f);

        //now try joystick if exists
        if(m_PlayerGamepad != null)
        {
            // Only the magnitude is used here, to decide whether the stick fires. The signed
            // direction is read again in FindTargetPositionFromJoyStick.
            vectorShootVector = new Vector2(Mathf.Abs(m_PlayerGamepad.rightStick.ReadValue().x), Mathf.Abs(m_PlayerGamepad.rightStick.ReadValue().y));
            vectorShootVector = vectorShootVector.normalized;
            // Both axes inside the dead zone mean no stick fire.
            if (Mathf.Abs(m_PlayerGamepad.rightStick.ReadValue().x) < m_flDeadZone && Mathf.Abs(m_PlayerGamepad.rightStick.ReadValue().y) < m_flDeadZone)
            {
                vectorShootVector = new Vector2(0.0f, 0.0f);
            }
        }



        //Do shoot if either shooting the mouse OR shooting via the magnitude of the stick vector
        if (Input.GetMouseButton(0) == false && vectorShootVector.magnitude == 0.0f)
        {
            // Fires while the mouse button is held or the stick is out of the dead zone. The
            // cooldown at the end paces repeats to one shot per 0.55 s.
            return;
        }


      
        //By this point we are shooting, find target position
        Vector3 vecTargetSpot;
        // The mouse wins when both inputs are active.
        if (Input.GetMouseButton(0))
        { 
            vecTargetSpot = FindTargetPositionFromMouse();
        }
        else
        {
            vecTargetSpot = FindTargetPositionFromJoyStick();
        }
        

        //create the VFX at that position
        GameObject actualImpactVFX = Instantiate(m_ShootImpactEffect);
        actualImpactVFX.transform.position = vecTargetSpot;

        //Spawn my Beam
        GameObject BeamInstance = Instantiate(m_Beam);
        BeamInstance.GetComponent<BeamLogic>().SetDeathTime(Time.time + 0.1f);

        //Place Beam
        BeamInstance.GetComponent<LineRenderer>().SetPosition(0, transform.position);
        BeamInstance.GetComponent<LineRenderer>().SetPosition(1, vecTargetSpot);

        //Charge up VFX(just color for now)
        m_SpriteRenderer.color = new Color(0.0f, 0.0f, 128.0f / 255.0f);
        // A 0.125 s flash that ManageSpriteColor will not overwrite until it expires.
        m_flReturnToIdleColorTime = Time.time + 0.125f;
        //burst a phantom
        CreatePhantom(transform.position, 0.4f, 0.15f, true, 1.0f, 1.8f, 0.15f);
        CreatePhantom(transform.position, 0.4f, 0.15f, false, 0.4f, 0.8f, 0.15f);

        //rumble controllers
        m_GamepadVibrator.StartNewLeftVibration(0.42f, 0.125f);
        m_GamepadVibrator.StartNewRightVibration(0.42f, 0.125f);


        m_flNextShootTime = Time.time + m_flShootDelay;
    }

    Vector2 FindTargetPositionFromMouse()
    {
        Vector3 vecMousePos = Input.mousePosition;

        // The Vector3 difference drops to Vector2, discarding z before normalising.
        Vector2 vecDir = Camera.main.ScreenToWorldPoint(vecMousePos) - transform.position;

        vecDir = vecDir.normalized;

        RaycastHit2D hitInfo = Physics2D.Raycast(transform.position, vecDir);

        if (hitInfo.collider == null)
        {
            // On a miss the beam ends 100 units along the aim and no decal is made.
            return (Vector2)transform.position + (vecDir * 100.0f);
        }

        CreateBurnDecal(hitInfo.point, hitInfo.collider.gameObject);
        return hitInfo.point;
    }

    Vector2 FindTargetPositionFromJoyStick()
    {
        Vector2 vecDir = new Vector2(m_PlayerGamepad.rightStick.ReadValue().x, m_PlayerGamepad.rightStick.ReadValue().y);


        vecDir = vecDir.normalized;

        RaycastHit2D hitInfo = Physics2D.Raycast(transform.position, vecDir);

        if (hitInfo.collider == null)
        {
            return (Vector2)transform.position + (vecDir * 100.0f);
        }

        CreateBurnDecal(hitInfo.point, hitInfo.collider.gameObject);
        return hitInfo.point;
    }

    void CreateBurnDecal(Vector3 vecSpawnPoint, GameObject hit)
    {
        m_DecalManager.CreateNewDecal(vecSpawnPoint, Random.Range(0.38f, 0.48f), true, DecalTypes.DECAL_BURN, new Color(1.0f, 1.0f, 1.0f, 1.0f), hit, 9.0f, 12.0f, true);
    }


#endregion ShootingHelpers

#region TunnelingHelpers

    void ManageTunneling()
    {
        //delay between tunneling
        if(Time.time < m_flNextTunnelTime)
        {
            return;          
        }
        //cant be double jumping
        if (m_JumpState == PlayerJumpState.DOUBLE_JUMPING_CHARGING)
        {
            return;
        }
        //cant be bouncing
        if (m_BounceState == BounceState.BOUNCE_STATE_CHARGING)
        {
            return;
        }


        //A check for danger
        if(Time.time >= m_flForcedBootOutTunnelTime && m_TunnelingState == TunnelingState.TUNNELING_SETUP)
        {
            // Holding the tunnel past the max hold time (1.5 s) forces a failed exit.
            QuitTunneling(TunnelingState.TUNNELING_FAILED);
        }


        //init, run setup
        if(m_TunnelingState == TunnelingState.TUNNELING_IDLE || m_TunnelingState == TunnelingState.TUNNELING_FAILED) //may want to check other states here too
        {
            // FAILED is treated like IDLE, so a failed tunnel can be retried at once.
            StartTunneling();
        }
        else if(m_TunnelingState == TunnelingState.TUNNELING_SETUP)
        {
            UpdateTunneling();
        }

    }

    void StartTunneling()
    {
        //do nothing if we arent pressing the buttons to activate tunneling
        if (Input.GetMouseButtonDown(1) == false)
        {
            if(m_PlayerGamepad == null || m_PlayerGamepad.rightStickButton.wasPressedThisFrame == false)
            {
                return;
            }
        }
        //activate slow time
        TimeManager.m_TimeManagerInstance.CreateTimeChangeEvent(1.0f, 0.15f, 0.3f, 0.0f, TimeChangeEventType.TUNNELING_SLOWDOWN_EVENT, false, true);


        transform.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
        m_RigidBody2D.freezeRotation = true;
        m_RigidBody2D.gravityScale = m_flStartingGravityScale;
        // Absolute time at which ManageTunneling forces the player out.
        m_flForcedBootOutTunnelTime = Time.time + m_flMaxHoldTunnelCharge;//boot the player if they hold to long
        m_TunnelingState = TunnelingState.TUNNELING_SETUP;


        //if we already have an indicator, bail out (this shouldnt happen as its destoryed at the end of tunneling
        if(m_TunnelingIndicator != null)
        {
            // The state is already TUNNELING_SETUP here, so the existing indicator is kept and
            // used.
            Debug.LogError("Somehow when we started tunneling, an indicator already existed.  This should never happen");
            return;
        }
        //create indicator for us to tunnel with
        m_TunnelingIndicator = Instantiate(m_TunnelingIndicatorTemplate);
        m_TunnelingIndicator.GetComponent<TunnelIndicator>().InitializeTunnelIndicator();


    }

    void UpdateTunneling()
    {
         //Check for quitting due to failure
        if(Input.GetMouseButtonUp(1))
        {
            QuitTunneling(TunnelingState.TUNNELING_FAILED);
            return;
        }
         if(m_PlayerGamepad != null && m_PlayerGamepad.rightStickButton.wasReleasedThisFrame)
        {
            QuitTunneling(TunnelingState.TUNNELING_FAILED);
            return;
        }
        
        //Firing
        if(Input.GetMouseButton(0) || (m_PlayerGamepad != null && m_PlayerGamepad.rightShoulder.wasPressedThisFrame))
        {
            //check if we are in a valid tunneling state first

            if(IsTunnelingValid())
            {
                // The teleport must read the indicator's position before QuitTunneling destroys
                // the indicator.
                transform.position = m_TunnelingIndicator.GetComponent<TunnelIndicator>().GetTunnelingPosition();
                QuitTunneling(TunnelingState.TUNNELING_SUCCEEDED);

                //rumble controllers
                m_GamepadVibrator.StartNewLeftVibration(0.85f, 0.2f, 0.6f, false);
                m_GamepadVibrator.StartNewRightVibration(0.85f, 0.2f, 0.6f, false);

                //Particles
                for(int i = 0; i < 5; i++)
                {
                    Vector3 vecGoopSpawnPos = new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f), 0.0f);

                    CreatePhantom(transform.position + vecGoopSpawnPos, 0.4f, 0.5f,false,0.0f,2.2f,0.5f);
                }
                
                //requeue a double jump
                m_bHasRequestedDoubleJump = false;
                // A successful tunnel refunds the double jump and re-enters JUMPING. Jump() then
                // ends it on the next frame unless the jump button is held within the peak window,
                // and SetFalling restarts the gravity ramp.
                m_bHasDoubleJumped = false;
                m_JumpState = PlayerJumpState.JUMPING;

                //if we were in the bounce middle, interupt it
                if(m_BounceState == BounceState.BOUNCE_STATE_SHOOTING_UP)
                {
                    m_BounceState = BounceState.BOUNCE_STATE_SHOOTING_UP_INTERUPTED;
                }
            }
            
            else
            {
                QuitTunneling(TunnelingState.TUNNELING_FAILED);
            }
        }
        else if (Input.GetMouseButton(1) || (m_PlayerGamepad != null && m_PlayerGamepad.rightStickButton.isPressed))
        {
            //Update indicator only as we are still deciding on a location

            //Get vector for shooting the indicator ray
            Vector2 vecDirToPos;
            if (Input.GetMouseButton(1))
            {
                vecDirToPos = GetTunnelingDirectionMouse();
            }
            else
            {
                vecDirToPos = GetTunnelingDirectionJoystick();
            }

            if (m_TunnelingIndicator != null)
            { 
            m_TunnelingIndicator.GetComponent<TunnelIndicator>().UpdateTunnelIndicator(transform.position, (Vector2)transform.position + (vecDirToPos * TunnelIndicator.GetTunnelingDistance()));
            }

        }
    }

    void QuitTunneling(TunnelingState newTunnelingState)
    {
        //Undo bullet time
        TimeManager.m_TimeManagerInstance.RemoveEventWithID(TimeChangeEventType.TUNNELING_SLOWDOWN_EVENT, true);
        // Paired with the slowdown event made in StartTunneling under the same event type.
        m_TunnelingState = newTunnelingState;

        //quitting from a failure means we can try again immediately
        if (newTunnelingState == TunnelingState.TUNNELING_FAILED)
        {
            // A failure has no cooldown; a success waits the tunneling delay (0.8 s).
            m_flNextTunnelTime = Time.time;
        }
        else
        {
            m_flNextTunnelTime = Time.time + m_flTunnelingDelay;
        }

        // Any tunnel exit locks shooting for twice the shot delay (0.55 * 2 = 1.1 s). Confirming
        // with a held left mouse button would otherwise fire a beam on the next frame, once the
        // state is no longer TUNNELING_SETUP.
        m_flNextShootTime = Time.time + (m_flShootDelay * 2.0f);

        //destroy indicator
        Destroy(m_TunnelingIndicator);

    }

    bool IsTunnelingValid()
    {
        if(m_TunnelingIndicator == null)
        {
            return false;
        }

        return m_TunnelingIndicator.GetComponent<TunnelIndicator>().IsTunnelingValid();
    }
    Vector2 GetTunnelingDirectionMouse()
    {
        Vector3 vecMousePos = Input.mousePosition;

        Vector2 vecDir = Camera.main.ScreenToWorldPoint(vecMousePos) - transform.position;

        vecDir = vecDir.normalized;

        return vecDir;
    }
    Vector2 GetTunnelingDirectionJoystick()
    {
        Vector2 vecDir = new Vector2(m_PlayerGamepad.rightStick.ReadValue().x, m_PlayerGamepad.rightStick.ReadValue().y);

        vecDir = vecDir.normalized;

        return vecDir;
    }
    #endregion TunnelingHelpers


#region BounceHelpers
    void ManageBounce(float movementDir)
    {
        //initial check, start the whole thing
        if (Input.GetKeyDown(KeyCode.LeftControl) || (m_PlayerGamepad != null && m_PlayerGamepad.bButton.wasPressedThisFrame))
        {
            if(m_BounceState == BounceState.BOUNCE_STATE_IDLE)
            {
                StartBounceSequence();
            }
        }
        
        if(m_BounceState == BounceState.BOUNCE_STATE_CHARGING)
        {
            ChargeBounceSequence();
        }
        
        //Fire angling down, either by button/trigger go, or released input due to hitting the ground naturally
        if (m_BounceState == BounceState.BOUNCE_STATE_SHOOTING_DOWN)
        {
            BounceDownSequence(movementDir);
        }
        
        //create phantoms during the whole state in the air
        if(m_BounceState == BounceState.BOUNCE_STATE_SHOOTING_UP || m_BounceState == BounceState.BOUNCE_STATE_SHOOTING_DOWN)
        {
           
            if(Time.time >= m_flCreateNextBouncePhantomTimer)
            {
                m_flCreateNextBouncePhantomTimer = Time.time + m_flCreateNextBouncePhantomDelay;
                CreatePhantom(transform.position, 0.4f, 0.15f);
            }
            
        }
    }

    void StartBounceSequence()
    {
        if(m_BounceState == BounceState.BOUNCE_STATE_IDLE)
        {
            //only while airborne
            if(m_JumpState == PlayerJumpState.JUMPING || m_JumpState == PlayerJumpState.DOUBLE_JUMPING || m_JumpState == PlayerJumpState.FALLING)
            {
                // Both timers are absolute times: the charge ends 0.88 s from now and the spin
                // ends 0.3 s from now.
                m_flBounceChargeTimer = Time.time + m_flBounceChargeDuration;
                m_flBounceSpinTimer = Time.time + m_flBounceChargeSpinDuration;
                m_flBounceStartHeight = transform.position.y;
                // The banked height resets here; only portal hops during SHOOTING_DOWN add to it.
                m_flAccumulatedFallingHeight = 0.0f;
                m_RigidBody2D.freezeRotation = false;
                m_RigidBody2D.angularVelocity = m_flBounceChargeAngularVelocityStart;
                m_BounceState = BounceState.BOUNCE_STATE_CHARGING;
            }
        }
        
    }

    void ChargeBounceSequence()
    {
        //freeze us on the spot.
        m_RigidBody2D.velocity = new Vector2(0.0f, 0.0f);
        m_RigidBody2D.gravityScale = 0.0f;

        //post spin charge
        if(Time.time >= m_flBounceSpinTimer && m_RigidBody2D.freezeRotation == false)
        {
            transform.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
            m_RigidBody2D.freezeRotation = true;
            //clear the previous x phantoms
            ClearAllPhantoms();
    
            //build a special phantom that sticks to our hitbox
            CreatePhantom(transform.position, 0.84f, 0.1f, true, 1.0f, 2.5f, 0.1f);
        }
        else
        {
            //full spinny charge!
            m_RigidBody2D.angularVelocity += m_flBounceChargeAngularVelocityPerSecond * Time.deltaTime;

            //now VFX
            Vector3 vec = new Vector3(Random.Range(-0.45f, 0.45f), Random.Range(-0.45f, 0.45f), 0.0f);
            // Spin phase: angular velocity climbs 5000 deg/s from 1000, reaching 2500 after the
            // 0.3 s spin. Jittered phantoms live about 8 frames.
            CreatePhantom(transform.position + vec, 0.1f, Time.deltaTime * 8.0f, true, 1.0f, 1.25f, Time.deltaTime * 8.0f);
        }

        if (Time.time >= m_flBounceChargeTimer)
        {
            // The charge is over. Fall leaves this gravity scale alone while in SHOOTING_DOWN.
            m_RigidBody2D.gravityScale = m_flBounceDownGravityScale;
            m_BounceState = BounceState.BOUNCE_STATE_SHOOTING_DOWN;
            m_flBounceStartFallingTime = Time.time;

            // Set to now, so the first trail phantom appears on the next ManageBounce pass.
            m_flCreateNextBouncePhantomTimer = Time.time;
        }
    }

    void BounceDownSequence(float movementDir)
    {
        //see if we just running into a collider directly
       if (CheckGroundCollision())
       {
            // The drop counts from the last start height plus any height banked across portal
            // hops. Example: start at 10, land at 2, nothing banked gives 8 units.
            float flHeightFallen = m_flBounceStartHeight - transform.position.y + m_flAccumulatedFallingHeight;//+= needed for examples of respamwning mid air
            // Both values are negative while falling, so Min picks the faster fall. The contact
            // frame may already have reduced the body's own velocity, so the speed stored by Fall
            // is used as well.
            float flCurVelocity = Mathf.Min(m_flLastValidFallVelocityForBounce, m_RigidBody2D.velocity.y);
            m_RigidBody2D.gravityScale = m_flStartingGravityScale;
            // The rebound reverses the fall speed and adds a bonus for height dropped, capped
            // upwards. Example: -20 m/s after 8 units gives 20 + 8 * 1.1 = 28.8 m/s.
            m_RigidBody2D.velocity = new Vector2(m_RigidBody2D.velocity.x, Mathf.Min(-flCurVelocity + (flHeightFallen * m_flBonusVelocityPerUnit), m_flTerminalVelocityBounceUpwards));

            // Rumble lasts as long as the fall did, at most 1.5 s.
            float flCharge = Mathf.Min(Time.time - m_flBounceStartFallingTime, 1.5f); //arbitrary 1.5 is too long to charge at max
            float flBaseForce = 0.45f;
            float flPerUnitForce = 0.02f;
            // Example: an 8 unit drop gives 0.45 + 8 * 0.02 = 0.61. Strength reaches the 1.0 cap
            // at 27.5 units.
            float fRumbleAmount = Mathf.Min(flBaseForce + (flHeightFallen * flPerUnitForce), 1.0f);

            //jump memory
            //stuff requeuing
            m_bHasRequestedDoubleJump = false;
            m_bHasDoubleJumped = false;
            // JUMPING here only restores double jump access. Jump() drops to falling unless the
            // button is held, and the rebound is carried by the velocity set above.
            m_JumpState = PlayerJumpState.JUMPING;
            m_GamepadVibrator.StartNewLeftVibration(fRumbleAmount, flCharge);
            m_GamepadVibrator.StartNewRightVibration(fRumbleAmount, flCharge);

            m_RigidBody2D.freezeRotation = false;

            if(movementDir == 0.0f)
            {
                movementDir += Random.RandomRange(-1.0f, 1.0f);
            }



            float flBounceRotationValue = 400.0f;
            if (movementDir > 0.0f)
            {
                m_RigidBody2D.angularVelocity = -flBounceRotationValue;
            }
            else if (movementDir < 0.0f)
            {
                m_RigidBody2D.angularVelocity = flBounceRotationValue;
            }


            m_BounceState = BounceState.BOUNCE_STATE_SHOOTING_UP;

            m_flCreateNextBouncePhantomTimer = Time.time;
        }
    }

#endregion BounceHelpers


#region MeltingHelpers
    void ManageSurfaceMelting()
    {
        // Trail decals are left while melted or melting, or while regrowth is blocked by a
        // ceiling, but only when grounded and moving sideways.
        if((m_SurfaceMeltState != SurfaceMeltState.SURFACE_MELT_IDLE && m_SurfaceMeltState != SurfaceMeltState.SURFACE_MELT_REGROWTH) || (m_SurfaceMeltState == SurfaceMeltState.SURFACE_MELT_REGROWTH && CanSafelyRegrow() == false))
        {
            if(m_JumpState == PlayerJumpState.GROUNDED && m_RigidBody2D.velocity.x != 0.0f)
            {
                if(Time.time >= m_flNextSurfaceMeltTrailTime)
                {
                    CreateMeltDecal();
                }
            }
        }

        if(m_SurfaceMeltState == SurfaceMeltState.SURFACE_MELT_REGROWTH)
        {
           
            // Short-circuit: growth is attempted only when the ceiling is clear. Idle is reached
            // only once the scale is back at 1.
            if (CanSafelyRegrow() && SurfaceMeltRegrow())
            {
                m_SurfaceMeltState = SurfaceMeltState.SURFACE_MELT_IDLE;
              

                ParticleSystem meltParticles = m_MeltParticlesInstance.GetComponent<ParticleSystem>();
                meltParticles.enableEmission = false;

                // Emission stops first, and the object outlives the system duration so live
                // particles can finish.
                Destroy(m_MeltParticlesInstance, meltParticles.duration);
                m_MeltParticlesInstance = null;

            }
            //Check if we can still regrow
            return;
        }
        //Player should be able to exit melt state while normal sized or changing into it
        if (m_SurfaceMeltState == SurfaceMeltState.SURFACE_MELT_MELTED || m_SurfaceMeltState == SurfaceMeltState.SURFACE_MELT_MELTING)
        {
            // Releasing both W and the trigger starts regrowth and the re-melt delay (0.8 s).
            if (Input.GetKey(KeyCode.W) == false)
            {
                if (m_PlayerGamepad == null || m_PlayerGamepad.rightTrigger.ReadValue() < m_flDeadZone)
                {
                    //Start delay, leave melt state
                    m_flNextSurfaceMeltTime = Time.time + m_flSurfaceMeltDelay;
                    ExitSurfaceMeltState();
                }
            }
        }

        //within melt delay window
        if(Time.time < m_flNextSurfaceMeltTime)
        {
            return;
        }

        //Keep the current state going if required, or find out if you can start it.
        if (Input.GetKey(KeyCode.W) || (m_PlayerGamepad != null && m_PlayerGamepad.rightTrigger.ReadValue() >= m_flDeadZone))
        {
            //start by making the player small
            if(m_SurfaceMeltState == SurfaceMeltState.SURFACE_MELT_IDLE && m_JumpState == PlayerJumpState.GROUNDED)
            {
                // A melt can start only from idle and while grounded.
                StartSurfaceMelt();

                m_flNextSurfaceMeltTrailTime = Time.time;
            }
            else if(m_SurfaceMeltState == SurfaceMeltState.SURFACE_MELT_MELTING)
            {
                //make a gloop best before its done
                if(Time.time >= m_flNextSurfaceMeltTrailTime)
                {
                    CreateMeltDecal();
                }

                //manage melting
                if(UpdateSurfaceMelt())
                {
                    //full melt state
                    m_SurfaceMeltState = SurfaceMeltState.SURFACE_MELT_MELTED;
                }
            }
        }
    }

    void StartSurfaceMelt()
    {
        m_SurfaceMeltState = SurfaceMeltState.SURFACE_MELT_MELTING;

        if (m_MeltParticlesInstance == null)
        {
            //make a particle for the bottom, always, but just turn it on and offfor the case where you transition from big - > small - > big and so on
            m_MeltParticlesInstance = Instantiate(m_MeltParticlesTemplate);
            m_MeltParticlesInstance.GetComponent<ParticleSystem>().startColor = m_SpriteRenderer.color;

            //calculate actual position
            //current game has the normal sprite at 1.1.1 scale, so apply - 0.5(half) of y(1.0) away from orgin
            m_MeltParticlesInstance.transform.position = transform.position - new Vector3(0.0f, (transform.localScale.y / 2.0f), 0.0f);//ex( 0 - h/2)
            //attach to the player
            m_MeltParticlesInstance.transform.parent = transform;
        }
        
    }
    bool UpdateSurfaceMelt()
    {
        // Example: at rate 1.4 and 60 fps, about 0.023 per frame. Going from 1.0 to 0.25 takes
        // 0.75 / 1.4 ≈ 0.54 s.
        float flMeltAmount = m_flChangeSizeRate * Time.deltaTime;
        //check if we overshot the size cap of 0.25
        if (transform.localScale.y - flMeltAmount < 0.25f)
        {
            // Shrinks only to the 0.25 floor: amount = scale - 0.25.
            flMeltAmount = (0.25f - transform.localScale.y) * -1.0f;
        }

        transform.localScale -= new Vector3(0.0f, flMeltAmount, 0.0f);
        // Moving down by half the shrink keeps the bottom edge on the ground.
        transform.localPosition -= new Vector3(0.0f, flMeltAmount / 2.0f, 0.0f);//reposition

        if (transform.localScale.y <= 0.25f)
        {
            //cap it to the goal
            float flOvershootAmount = 0.25f - transform.localScale.y;

            // x and z are forced to 1 when the floor is reached.
            transform.localScale = new Vector3(1.0f, 0.25f, 1.0f);
            transform.position += new Vector3(0.0f, flOvershootAmount / 2.0f, 0.0f);//ensure flush




            return true;
        }

        //we are well away from overshooting

        return false;
    }


    bool CanSafelyRegrow()
    {
        //take raycast one frame into the future, yikes
        float flMeltAmount = m_flChangeSizeRate * Time.deltaTime;
        // Looks up from the centre to the top edge plus half the next growth step. Any collider
        // there blocks regrowth this frame.
        if(Physics2D.Raycast(transform.position, new Vector2(0.0f, 1.0f), (transform.localScale.y / 2.0f) + (flMeltAmount/2.0f)).collider)
        {
            return false;
        }
        return true;
    }
    bool SurfaceMeltRegrow()
    {
        float flMeltAmount = m_flChangeSizeRate * Time.deltaTime;
        //check if we overshot the size cap of 1.0
        if (transform.localScale.y + flMeltAmount > 1.0f)
        {
            // Grows only to the 1.0 cap.
            flMeltAmount = 1.0f - transform.localScale.y;
        }

        transform.localScale += new Vector3(0.0f, flMeltAmount, 0.0f);
        // Moving up by half the growth keeps the bottom edge on the ground.
        transform.localPosition += new Vector3(0.0f, flMeltAmount/2.0f, 0.0f);//reposition

        if (transform.localScale.y >= 1.0f)
        {
            //cap it to the goal
            float flOvershootAmount = transform.localScale.y - 1.0f;

            transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            transform.position -= new Vector3(0.0f, flOvershootAmount / 2.0f, 0.0f);//ensure flush


            return true;
        }

        //we are well away from overshooting

        return false;
    }


    void ExitSurfaceMeltState()
    {
        m_SurfaceMeltState = SurfaceMeltState.SURFACE_MELT_REGROWTH;
    }
    
    void CreateMeltDecal()
    {
        // Decal at the feet, pushed half a width towards the sideways velocity. Zero velocity goes
        // to the left side.
        Vector3 vecSpawnPoint = transform.position - new Vector3(0.0f, transform.localScale.y / 2.0f, 0.0f);
        //Check if we are moving, displace that a bit extra in the direction of the movement
        if(m_RigidBody2D.velocity.x > 0.0f)
        {
            vecSpawnPoint += new Vector3(transform.localScale.x / 2.0f, 0.0f, 0.0f);
        }
        else
        {
            vecSpawnPoint -= new Vector3(transform.localScale.x / 2.0f, 0.0f, 0.0f);
        }

        DecalManager.m_DecalManager.CreateNewDecal(vecSpawnPoint, Random.Range(0.35f, 0.42f), true, DecalTypes.DECAL_MELT_TRAIL, m_SpriteRenderer.color, null, 3.0f, 8.0f, true);

        // The next trail decal comes 0.05 to 0.15 s later.
        m_flNextSurfaceMeltTrailTime = Time.time + Random.Range(0.05f, 0.15f);
    }

#endregion MeltingHelpers

#region TeleportingHelpers
    void CreatePortal()
    {
        if (m_BounceState == BounceState.BOUNCE_STATE_CHARGING)
        {
            return;
        }

        float flRumbleSmallAmount = 0.05f;
        float flRumbleMaxAmount = 0.2f;
        float flRumbleFinalPulse = 0.42f;
        

        //start
        if(Input.GetKeyDown(KeyCode.F) || (m_PlayerGamepad != null && m_PlayerGamepad.xButton.wasPressedThisFrame))
        {
            // Pressing starts a 0.75 s hold to create a portal.
            m_flTimeToNextPortalCreation = m_flPortalCreationDuration;
            m_PortalUsageState = PortalUsageState.PORTAL_CREATING;
            m_GamepadVibrator.StartNewLeftVibration(flRumbleSmallAmount, Time.deltaTime);
            m_GamepadVibrator.StartNewRightVibration(flRumbleSmallAmount, Time.deltaTime);
        }
        //hold
        else if(Input.GetKey(KeyCode.F) || (m_PlayerGamepad != null && m_PlayerGamepad.xButton.isPressed))
        {
            if(m_PortalUsageState == PortalUsageState.PORTAL_CREATING)
            {
                m_flTimeToNextPortalCreation -= Time.deltaTime;
                if(m_flTimeToNextPortalCreation <= 0.0f)
                {
                    //destroy previous or make new
                    if(m_ActivePortal != null)
                    {
                        Destroy(m_ActivePortal);
                    }

                    // Only one portal exists; the old one is destroyed first.
                    m_ActivePortal = Instantiate(m_PortalPrefab);
                    m_ActivePortal.transform.position = transform.position;
                    // Idle again, so further holding does not create another portal until a new
                    // press.
                    m_PortalUsageState = PortalUsageState.PORTAL_IDLE;

                    //do final rumble
                    m_GamepadVibrator.StartNewLeftVibration(flRumbleFinalPulse, 0.125f);
                    m_GamepadVibrator.StartNewRightVibration(flRumbleFinalPulse, 0.125f);

                    //Create the exit particle effect for the portal
                    GameObject portalExitEffect = Instantiate(m_TeleportExitEffectPrefab);
                    portalExitEffect.transform.position = m_ActivePortal.transform.position;
                }
                //still charging, keep rumble going
                else
                {
                    // Example: 0.3 s remaining of 0.75 gives charge 0.6 and rumble 0.05 + 0.2 *
                    // 0.6 = 0.17, on the left motor only.
                    float flChargePercentage = 1.0f - (m_flTimeToNextPortalCreation / m_flPortalCreationDuration);

                    float flRumble = flRumbleSmallAmount + (flRumbleMaxAmount * flChargePercentage);
                    m_GamepadVibrator.StartNewLeftVibration(flRumble, Time.deltaTime);

                    Vector3 vecPhantomSpawnPoint = transform.position + new Vector3(Random.Range(-0.15f, 0.15f), Random.Range(-0.15f, 0.15f), 0.0f);
                    CreatePhantom(vecPhantomSpawnPoint, 0.5f, Time.deltaTime * 4.0f, true, 1.0f, 1.25f, Time.deltaTime * 4.0f);
                }
            }
        }
        else if(Input.GetKeyUp(KeyCode.F) || (m_PlayerGamepad != null && m_PlayerGamepad.xButton.wasReleasedThisFrame))
        {
            // Releasing early cancels creation without making a portal.
            if(m_PortalUsageState == PortalUsageState.PORTAL_CREATING)
            {
                m_PortalUsageState = PortalUsageState.PORTAL_IDLE;
            }
        }
    }

    void TeleportToPortal()
    {
        if(m_BounceState == BounceState.BOUNCE_STATE_CHARGING || m_JumpState == PlayerJumpState.DOUBLE_JUMPING_CHARGING)
        {
            return;
        }

        if(Input.GetKeyUp(KeyCode.F) || (m_PlayerGamepad != null && m_PlayerGamepad.xButton.wasReleasedThisFrame))
        {
            //check if portal has existed for above the threshold time
            if(m_flPortalCreationDuration - m_flTimeToNextPortalCreation > 0.22f)
            {
                // A release counts as a tap only if it comes within 0.22 s of the press, measured
                // as 0.75 minus the remaining charge time. After a finished portal the remaining
                // time is at or below 0, so that release never teleports. Before any press it is
                // 0, so nothing happens either.
                return;
            }

            m_PortalUsageState = PortalUsageState.PORTAL_IDLE;
            if(m_ActivePortal != null)
            {
                //Create first particle effect at our current position
                GameObject portalEnterEffect = Instantiate(m_TeleportEffectPrefab);
                portalEnterEffect.transform.position = transform.position;

                //Create second particle effect at the new postion
                GameObject portalExitEffect = Instantiate(m_TeleportExitEffectPrefab);
                portalExitEffect.transform.position = m_ActivePortal.transform.position;


                //record how far we are falling
                if(m_BounceState == BounceState.BOUNCE_STATE_SHOOTING_DOWN)
                {
                    // Height fallen so far is banked before the jump, and 1480 restarts the
                    // measurement at the portal. Example: start 10, enter at 4 (6 banked), exit at
                    // 12, land at 2 gives 12 - 2 + 6 = 16.
                    m_flAccumulatedFallingHeight += m_flBounceStartHeight - transform.position.y;
                }

                //Teleport PLAYA
                transform.position = m_ActivePortal.transform.position;

                if (m_BounceState == BounceState.BOUNCE_STATE_SHOOTING_DOWN)
                {
                    m_flBounceStartHeight = transform.position.y;
                }

                //final rumble
                m_GamepadVibrator.StartNewLeftVibration(0.55f, 0.2f);
                m_GamepadVibrator.StartNewRightVibration(0.55f, 0.2f);
            }
        }
    }
#endregion TeleportingHelpers

    void ManageInteract()
    {
        if(Input.GetKeyDown(KeyCode.E) || (m_PlayerGamepad != null && m_PlayerGamepad.yButton.wasPressedThisFrame))
        {
            
        }
    }


    /// <summary>
    /// Runs only after any timed flash has expired. The first matching state wins: portal charge,
    /// active bounce, tunneling setup, used double jump, double jump charge, otherwise the idle
    /// colour.
    /// </summary>
    void ManageSpriteColor()
    {
        //check if valid time here so we dont overwrite other attack colors
        if(Time.time >= m_flReturnToIdleColorTime)
        {
            //either set to double jump color OR return to idle color
            if(m_PortalUsageState == PortalUsageState.PORTAL_CREATING)
            {
                m_SpriteRenderer.color = Color.magenta;
                return;
            }
            // An interrupted bounce falls through to the later checks.
            if(m_BounceState != BounceState.BOUNCE_STATE_IDLE && m_BounceState != BounceState.BOUNCE_STATE_SHOOTING_UP_INTERUPTED)
            {
                m_SpriteRenderer.color = new Color(1.0f, 165.0f / 255.0f, 0.0f);
                return;
            }
            if(m_TunnelingState == TunnelingState.TUNNELING_SETUP)
            {
                m_SpriteRenderer.color = new Color(65.0f / 255.0f, 105.0f / 255.0f, 225.0f / 255.0f);
                return;
            }
            if(m_bHasDoubleJumped)
            {
                m_SpriteRenderer.color = new Color(127.0f / 255.0f, 1.0f, 0.0f);
                return;
            }
            if (m_JumpState == PlayerJumpState.DOUBLE_JUMPING_CHARGING)
            {
                m_SpriteRenderer.color = new Color(152.0f / 255.0f, 251.0f / 255.0f, 152.0f / 255.0f);
                return;
            }

            m_SpriteRenderer.color = m_IdleColor;
        }
        
    }

#region VFX
    /// <summary>
    /// Copies the player's sprite, colour, scale and rotation with the given alpha. A parented
    /// phantom follows the player. Every phantom is tracked so ClearAllPhantoms can remove it.
    /// </summary>
    void CreatePhantom(Vector3 vecPosition, float flStartingAlpha, float flPhantomLifetime, bool bParentToPlayer = false, float flPulseScaleStart = 1.0f, float flPulseScaleEnd = 1.0f, float flPulseTime = 0.0f)
    {
        GameObject thePhantom = Instantiate(m_PhantomPrefab);
        thePhantom.transform.position = vecPosition;
        //Copy scale
        thePhantom.transform.localScale = transform.localScale;
        //Copy rotation
        thePhantom.transform.eulerAngles = transform.eulerAngles;

        if(bParentToPlayer)
        {
            thePhantom.transform.parent = transform;
        }

        SpriteRenderer phantomSpriteRenderer = thePhantom.GetComponent<SpriteRenderer>();
        phantomSpriteRenderer.sprite = m_SpriteRenderer.sprite;
        phantomSpriteRenderer.color = m_SpriteRenderer.color;
        phantomSpriteRenderer.color = new Color(phantomSpriteRenderer.color.r, phantomSpriteRenderer.color.g, phantomSpriteRenderer.color.b, flStartingAlpha);
        //Set its life time, anything but going forever
        PhantomPlayer phantomLogic = thePhantom.GetComponent<PhantomPlayer>();
        phantomLogic.SetLifeTime(flPhantomLifetime);
        phantomLogic.SetScaleInfo(flPulseScaleStart, flPulseScaleEnd, flPulseTime);

        m_ActivePhantoms.Add(thePhantom);
    }
    List<GameObject> m_ActivePhantoms = new List<GameObject>();

    void PrunePhantomList()
    {
        for(int i = 0; i < m_ActivePhantoms.Count; i++)
        {
            if(m_ActivePhantoms[i] == null)
            {
                // Destroyed Unity objects compare equal to null. Stepping i back after RemoveAt
                // avoids skipping the shifted entry.
                m_ActivePhantoms.RemoveAt(i);
                i--;
            }
        }
    }
    void ClearAllPhantoms()
    {
        // Destroy only takes effect at the end of the frame, so a destroyed phantom does not
        // compare equal to null yet. Pruning first and removing each entry right after Destroy
        // keeps the list from holding objects that are about to vanish.
        PrunePhantomList();
        for (int i = 0; i < m_ActivePhantoms.Count; i++)
        {
            if (m_ActivePhantoms[i] != null)
            {
                Destroy(m_ActivePhantoms[i]);
                // Removal happens right after Destroy because the object is still non-null until
                // the frame ends.
                m_ActivePhantoms.RemoveAt(i);
                i--;
            }
        }
    }
#endregion VFX
}
