/*
 * Moves and animates a character from its Input values, which another component fills in.
 * FixedUpdate clamps run and look to length 1 and sets horizontal velocity. It also faces the look
 * direction, tilts the armature, and kicks balls in ShootRange when grounded and locally owned.
 * Then it drives the loop sound and animator. MoveAway parks the player off the field, and
 * ResetPlayer clears its state for reuse.
 */
using UnityEngine;
using Photon.Pun;

public class Player : MonoBehaviour
{

    [HideInInspector]
    public InputStr Input;
    [HideInInspector]
    public PowerUpPlayerLogic PowerUp;

    public const float SlowSpeed = 10f;
    public const float FastSpeed = 20f;

    public const float JumpForce = 7f;

    public const float ShootForce = 20f;
    public const float ShootForceUp = 9f;

    public bool DEBUG;

    public PlayerInfo PlayerInfo;
    public bool InputByMe;

    [HideInInspector]
    public Rigidbody Rigidbody;
    [HideInInspector]
    public bool Bot;

    protected ShootRange ShootRange;
    protected GroundTrigger GroundTrigger;
    [HideInInspector]
    public Animator Animator;
    protected Amature Amature;
    [HideInInspector]
    public GameManager GameManager;
    [HideInInspector]
    public float CurrentSpeed;
    [HideInInspector]
    public Quaternion LookRotation;
    protected Vector3 AmatureEuler;
    [HideInInspector]
    public Goal Goal;
    [HideInInspector]
    public AudioSource[] LoopSounds;
    protected float TiltStrengh = 12;

    [HideInInspector]
    public bool MoveAway;
    protected int MoveAwayY;
    protected static int MoveAwayYNext;

    public bool Grounded { get; protected set; }

    // Use this for initialization
    void Awake()
    {
        Rigidbody = GetComponent<Rigidbody>();
        ShootRange = GetComponentInChildren<ShootRange>();

        GroundTrigger = GetComponentInChildren<GroundTrigger>();
        Animator = GetComponent<Animator>();
        Amature = GetComponentInChildren<Amature>();
        GameManager = FindObjectOfType<GameManager>();
        AmatureEuler = Amature.transform.localRotation.eulerAngles;

        CurrentSpeed = SlowSpeed;

        // Only a player with a Controller component counts as taking input locally.
        InputByMe = GetComponent<Controller>() != null;

        PowerUp = GetComponent<PowerUpPlayerLogic>();
        LoopSounds = transform.Find("LoopSound").GetComponents<AudioSource>();

        // The static counter gives each player a parking height of its own, 5, 10, 15 and so on,
        // in Awake order.
        MoveAwayYNext += 5;
        MoveAwayY = MoveAwayYNext;
    }

    private void Start()
    {
        Animator.SetBool("HasGun", false);
        Animator.SetBool("Fall", false);
        Animator.SetLayerWeight(1, 0f);
    }

    // Update is called once per frame
    void Update()
    {
        if (DEBUG)
        {         
            Cursor.lockState = CursorLockMode.Locked;            
        }
    }

    private void FixedUpdate()
    {
        // While MoveAway is set, the player is held at (1000, MoveAwayY, 0) every step and nothing
        // else runs.
        if(MoveAway)
        {
            Rigidbody.velocity = Vector3.zero;
            Rigidbody.position = new Vector3(1000, MoveAwayY, 0);
            return;
        }

        // A frozen, dead or end-cut player is stopped and skips input, kicking, sound and
        // animation.
        if (PowerUp.IsFrozen || PlayerInfo.State == PlayerInfo.PlayerStateCode.Dead || PlayerInfo.State == PlayerInfo.PlayerStateCode.EndCut)
        {
            Rigidbody.velocity = Vector3.zero;
            return;
        }


        #region Input

        Vector3 Run = new Vector3(Input.RunX, 0, Input.RunZ);
        if (Run.magnitude > 1.0f)
        {
            Run.Normalize();
        }

        Vector3 Look = new Vector3(Input.LookX, 0, Input.LookZ);
        if (Look.magnitude > 1.0f)
        {
            Look.Normalize();
        }
        #endregion

        #region Grounded
        Grounded = GroundTrigger.TouchingGround.Count > 0;
        Debug.DrawLine(transform.position + Vector3.up, transform.position + Vector3.up + Vector3.down * 1.05f);

        #endregion

        #region Walk
        //Set Velocity
        Rigidbody.velocity = new Vector3(Run.x * CurrentSpeed, Rigidbody.velocity.y, Run.z * CurrentSpeed);

        //Rotate to Look, but only over 0.01 -> 
        if (Look.magnitude > 0.01f)
        {
            LookRotation = Quaternion.AngleAxis(Vector3.SignedAngle(Vector3.forward, Look, Vector3.up), Vector3.up);
        }

        //Set Rotation
        transform.rotation = LookRotation;

        //Tilt
        Amature.transform.localRotation = Quaternion.Euler(AmatureEuler + Vector3.right * Run.magnitude * TiltStrengh);
        #endregion

        #region Kick Ball
        //Check if Balls are in ShootRange
        if (Input.Kick && Grounded && PlayerInfo.photonView.IsMine)
        {
            // Call on all Players
            PlayerInfo.photonView.RPC("Shoot", RpcTarget.All);

            foreach (Ball ball in ShootRange.TouchingBalls)
            {
                //Calculate Direction of Force
                Vector3 direction = (ball.transform.position - transform.position);
                direction.y = 0;
                Vector3 lookDirection = (transform.rotation * Vector3.forward);

                //Use Lerp to calculate force!
                direction = Vector3.Lerp(direction.normalized, lookDirection.normalized, 0.8f);

                direction = direction.normalized * ShootForce;
                direction.y = ShootForceUp;
                ball.Shoot(direction);

                ball.MakeSound();
                ball.ShowTrail();
            }
        }
        #endregion

        #region Play Sound
        // Player Sound:
        if (Rigidbody.velocity.magnitude > 1 && !LoopSounds[0].isPlaying)
        {
            LoopSounds[0].Play();
        }

        if (Rigidbody.velocity.magnitude < 1 && LoopSounds[0].isPlaying)
        {
            LoopSounds[0].Stop();
        }

        #endregion

        #region Animator

        if (Animator != null)
        {
            float backAndForth = 1.0f;

            // Running more than 91 degrees away from the facing direction counts as moving
            // backward, which flips the sign of Speed and Direction.
            if (Mathf.Abs(Vector3.SignedAngle(Run, Look, Vector3.up)) > 91f)
            {
                backAndForth = -backAndForth;
            }

            // The y part of the cross product is the sideways share of running relative to
            // looking, which drives the strafe blend.
            Animator.SetFloat("Direction", backAndForth * -1f * Vector3.Cross(Run, Look).y);
            Animator.SetBool("Shoot", !Grounded);
            Animator.SetFloat("Speed", backAndForth * Rigidbody.velocity.magnitude / CurrentSpeed);
        }

        #endregion
    }

    /// <summary>
    /// Gives an upward velocity of JumpForce, 7, and leaves horizontal speed as it is.
    /// </summary>
    public void ShootAmin()
    {
        Rigidbody.velocity = new Vector3(Rigidbody.velocity.x, JumpForce, Rigidbody.velocity.z);
    }

    internal void FallAnimationStart()
    {
        Animator.SetBool("Fall", true);
    }

    public void PartyAnimationStart()
    {
        Animator.SetBool("Fall", false);
        Animator.SetBool("Shoot", false);
        Animator.SetBool("Party",true);
        PowerUp.DisposeGun();
    }

    internal void SetColor(Color color)
    {
        foreach(SkinnedMeshRenderer renderer in GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            foreach(Material material in renderer.materials)
            {
                // Only materials whose name contains this text are recoloured. renderer.materials
                // returns instances for each renderer, so shared materials stay unchanged.
                if(material.name.Contains("rikot"))
                {
                    material.color = color;
                }
            }
        }
    }

    internal void Set(Vector3 position, Quaternion rotation)
    {
        transform.position = position;
        transform.rotation = rotation;
        // LookRotation is set as well, otherwise the next FixedUpdate without look input would
        // turn the player back to its previous facing.
        LookRotation = rotation;
    }

    public void OnCollisionEnter(Collision collision)
    {
        // Only the owning client reports ball touches.
        if (PlayerInfo != null && PlayerInfo.photonView.IsMine)
        {
            Ball ball = collision.collider.GetComponent<Ball>();

            if (ball != null)
            {
                ball.Touch();
            }
        }
    }

    /// <summary>
    /// Emptying the trigger lists leaves the player ungrounded with no kickable balls until the
    /// triggers fire again.
    /// </summary>
    public void ResetPlayer()
    {
        MoveAway = false;
        Animator.SetBool("Fall", false);

        if(ShootRange != null)
        {
            ShootRange.TouchingBalls.Clear();
        }

        if(GroundTrigger != null)
        {
            GroundTrigger.TouchingGround.Clear();
        }

        if(GetComponent<Controller>() != null)
        {
            GetComponent<Controller>().ResetController();
        }

        PowerUp.ResetPlayer();
    }

    /// <summary>
    /// Values written by controllers, strategies and NetFollower. Run and look lengths above 1 are
    /// clamped in FixedUpdate, and Kick only acts when grounded.
    /// </summary>
    public struct InputStr
    {
        public float LookX;
        public float LookZ;

        public float RunX;
        public float RunZ;

        public bool Kick;
        public bool Shot;
    }
}
