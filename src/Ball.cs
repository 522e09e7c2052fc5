/*
 * Synchronizes a physics ball over Photon. The owning client simulates the Rigidbody and streams
 * its position, velocity, spin and grabbed flag through OnPhotonSerializeView. Other clients pull
 * their copy toward a target that is pushed forward by the measured lag. On the master client,
 * Update hands ownership to the closest player every half second. RpcTouch and RpcShootImpluse
 * delay that check, so a client that touches or shoots the ball keeps it for a while. The ball
 * adds itself to GameManager.Balls in Awake and removes itself when disabled or destroyed.
 */
using System;

using UnityEngine;

using Photon.Pun;
using Photon.Realtime;

using Random = UnityEngine.Random;

public class Ball : MonoBehaviourPun, IPunObservable
{
    /// <summary>
    /// Shared between serialization and FixedUpdate. Lag is the last measured transmit delay in
    /// seconds, and TargetPosition is the point a copy this client does not own is pulled toward.
    /// </summary>
    public struct NetDataStr
    {
        public float Lag;
        public Vector3 TargetPosition;
    }

    [HideInInspector]
    public int Follower;

    [HideInInspector]
    public Rigidbody Rigidbody;
    
    protected GameManager GameManager;
    protected AudioSource AudioBall;
    public GameObject Debug;
    protected bool DebugShow;
    public AudioClip CollisionSound;
    protected TrailRenderer Trail;

    [HideInInspector]
    public NetDataStr NetData;


    /// <summary>
    /// Seconds until the master's next closest-player check; it is reset to one of the three
    /// intervals below.
    /// </summary>
    protected float OwnerShipCheckTimeLeft;
    protected const float OwnerShipCheckInterval = 0.5f;
    protected const float OwnerShipTouchInterval = 1.2f;
    protected const float OwnerShipImpulseInterval = 2f;
    /// <summary>
    /// Seconds before Touch may broadcast RpcTouch again.
    /// </summary>
    protected float RPCCoolDown;

    [HideInInspector]
    public PowerUpPlayerLogic GrabbedBy;
    [HideInInspector]
    public bool Grabbed;

    protected Bomb Bomb;

    /// <summary>
    /// Assumes a GameManager exists in the scene and that a TrailRenderer is attached, because both
    /// are used without checks. Parenting under the GameManager transform groups every ball there.
    /// </summary>
    public void Awake()
    {
        AudioBall = GetComponent<AudioSource>();
        Bomb = GetComponent<Bomb>();
        Trail = GetComponent<TrailRenderer>();
        Trail.enabled = false;

        GameManager = GameObject.FindObjectOfType<GameManager>();
        GameManager.Balls.Add(this);
        transform.parent = GameManager.transform;
        Rigidbody = GetComponent<Rigidbody>();
        Debug.gameObject.SetActive(false);
    }

    private void FixedUpdate()
    {
        if(photonView.IsMine)
        {
            // The owner alone respawns a ball that has fallen below y = -1.
            if (transform.position.y < -1)
            {
                ResetBall();
            }
        }

        if (DebugShow)
            Debug.gameObject.SetActive(photonView.IsMine);

        // The owner keeps the target at its own position, so losing ownership later starts from
        // the current spot. A copy this client does not own moves toward the target by at most
        // fixedDeltaTime units per step (0.02 units with a 0.02 s step), on top of normal physics.
        if (photonView.IsMine)
        {
            NetData.TargetPosition = Rigidbody.position;
        }
        else
        {
            // Lag compensation.
            Rigidbody.position = Vector3.MoveTowards(Rigidbody.position, NetData.TargetPosition, Time.fixedDeltaTime);
        }

        // ShowTrail sets the time to 1 s, so the trail switches itself off about a second later.
        Trail.time -= Time.fixedDeltaTime;
        if (Trail.time < 0 && Trail.enabled)
            Trail.enabled = false;
    }

    private void Update()
    {
        if (RPCCoolDown > 0)
        {
            RPCCoolDown -= Time.deltaTime;
        }

        // Only the master reassigns ownership, and it does so once per interval.
        if( PhotonNetwork.IsMasterClient )
        {
            OwnerShipCheckTimeLeft -= Time.deltaTime;
            if (OwnerShipCheckTimeLeft < 0)
            {
                OwnerShipCheckTimeLeft = OwnerShipCheckInterval;
                // The transfer is skipped when there is no closest player or that player has no
                // PlayerInfo.
                var p = GameManager.Players.FindClosest(transform.position);
                if( p != null && p.PlayerInfo != null )
                {
                    var owner = p.PlayerInfo.photonView.Owner;   
                    TransferOwnerShip(owner);
                }
            }
        }

    }

    /// <summary>
    /// The lambda removes every entry equal to this ball, duplicates included.
    /// </summary>
    public void OnDestroy()
    {
        GameManager.Balls.RemoveAll(b => b == this);
    }

    /// <summary>
    /// Clear drops old points so the trail starts at the current position. The time of 1 s pairs
    /// with the countdown in FixedUpdate.
    /// </summary>
    public void ShowTrail()
    {
        Trail.enabled = true;
        Trail.Clear();
        Trail.time = 1f;
    }

    /// <summary>
    /// The RPC is limited to one every 0.5 s, but ownership is claimed on every call. RpcTouch
    /// postpones the master's closest-player check to 1.2 s on all clients.
    /// </summary>
    public void Touch()
    {
        if (RPCCoolDown <= 0)
        {
            RPCCoolDown = 0.5f;
            photonView.RPC("RpcTouch", RpcTarget.All);
        }

        TransferOwnerShip(PhotonNetwork.LocalPlayer);
    }

    /// <summary>
    /// Sends the sender's current position to every client, this one included, so all of them apply
    /// the impulse from the same point. The direction vector becomes the velocity as is.
    /// </summary>
    public void Shoot(Vector3 direction)
    {
        TransferOwnerShip(PhotonNetwork.LocalPlayer);

        photonView.RPC("RpcShootImpluse", RpcTarget.All, transform.position, direction);
    }

    /// <summary>
    /// Does nothing in offline mode, for a null player, or when the ball already belongs to that
    /// player.
    /// </summary>
    public void TransferOwnerShip( Photon.Realtime.Player newOwner)
    {
        if (!PhotonNetwork.OfflineMode)
        {
            if (newOwner != null)
            {
                if (photonView.Owner != newOwner)
                {
                    photonView.TransferOwnership(newOwner);
                }
            }
        }
    }

    [PunRPC]
    void RpcTouch()
    {
        OwnerShipCheckTimeLeft = OwnerShipTouchInterval;
    }

    /// <summary>
    /// Each receiver moves the ball ahead by the lag last measured in OnPhotonSerializeView. For
    /// example, direction (10,0,0) with 0.1 s lag places it 1 unit past the sent position.
    /// Resetting the target stops lag compensation from pulling the ball back. The 2 s interval
    /// keeps the shooter as owner longer than a touch does.
    /// </summary>
    [PunRPC]
    void RpcShootImpluse( Vector3 position, Vector3 direction)
    {
        Rigidbody.position = position + direction * NetData.Lag;
        Rigidbody.velocity = direction;
        Rigidbody.angularVelocity = Vector3.forward*100;
        NetData.TargetPosition = Rigidbody.position;
        
        OwnerShipCheckTimeLeft = OwnerShipImpulseInterval;
    }

    /// <summary>
    /// Runs the coroutine on the Bomb component; it is a no-op for balls without one.
    /// </summary>
    [PunRPC]
    void RpcExplode(float newTimeToExplode)
    {
        if (Bomb != null)
        {
            Bomb.StartCoroutine(Bomb.Explode(newTimeToExplode));
        }
    }
    /// <summary>
    /// Returns early if Awake has not run yet. On the master, Touch takes ownership and delays the
    /// closest-player check. The new spot is 1–10 units high, with a horizontal offset inside a
    /// disc of 0.8 × Radius; Scale zeroes the sphere's y. For example, Radius 20 keeps x and z
    /// within 16 units.
    /// </summary>
    public void ResetBall()
    {
        if (GameManager == null)
            return;

        if (PhotonNetwork.IsMasterClient)
        {
            Touch();
        }

        Follower = 0;
        Trail.enabled = false;
        Rigidbody.position = Vector3.up * Random.Range(1f, 10f) + Vector3.Scale(Random.insideUnitSphere, new Vector3(1f, 0, 1f) * GameManager.LevelGenerator.Radius * 0.8f);
        Rigidbody.velocity = Vector3.zero;
        Rigidbody.angularVelocity = Vector3.zero;
    }

    internal void MakeSound()
    {
        AudioBall.PlayOneShot(CollisionSound);
    }

    public void OnDisable()
    {
        GameManager.Balls.RemoveAll(b => b == this);
    }

    /// <summary>
    /// Reads must match the write order exactly: three position floats, three velocity floats,
    /// three angular velocity floats, then the grabbed flag.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Measure the networking lag 
        NetData.Lag = Mathf.Abs((float)(PhotonNetwork.Time - info.timestamp));
        if (stream.IsWriting)
        {
            // We own this ball: send the others our data
            stream.SendNext(Rigidbody.position.x);
            stream.SendNext(Rigidbody.position.y);
            stream.SendNext(Rigidbody.position.z);
            stream.SendNext(Rigidbody.velocity.x);
            stream.SendNext(Rigidbody.velocity.y);
            stream.SendNext(Rigidbody.velocity.z);
            stream.SendNext(Rigidbody.angularVelocity.x);
            stream.SendNext(Rigidbody.angularVelocity.y);
            stream.SendNext(Rigidbody.angularVelocity.z);

            // Grabbed is true only while the grabbing player's GravBall still points at this ball.
            Grabbed = GrabbedBy != null && GrabbedBy.GravBall == this;
            stream.SendNext(Grabbed);
        }
        else
        {
            // The received position becomes the target rather than being applied directly.
            NetData.TargetPosition.x = (float)stream.ReceiveNext();
            NetData.TargetPosition.y = (float)stream.ReceiveNext();
            NetData.TargetPosition.z = (float)stream.ReceiveNext();

            float X, Y, Z;
            X = (float)stream.ReceiveNext();
            Y = (float)stream.ReceiveNext();
            Z = (float)stream.ReceiveNext();
            Rigidbody.velocity = new Vector3(X, Y, Z);

            // velTarget keeps the received speed but aims at the target. When it lies within 30°
            // of the received velocity, the two are blended halfway, so a 20° gap shrinks to about
            // 10°. Larger gaps leave the velocity unchanged.
            var velTarget = (NetData.TargetPosition - Rigidbody.position).normalized * Rigidbody.velocity.magnitude;

            if (Math.Abs(Vector3.SignedAngle(Rigidbody.velocity, velTarget, Vector3.up)) < 30)
            {
                Rigidbody.velocity = Vector3.Lerp(Rigidbody.velocity, velTarget, 0.5f);
            }
            X = (float)stream.ReceiveNext();
            Y = (float)stream.ReceiveNext();
            Z = (float)stream.ReceiveNext();
            Rigidbody.angularVelocity = new Vector3(X, Y, Z);

            // Gravity is re-enabled on every packet. A grabbed ball is frozen at the received
            // position with gravity off.
            Rigidbody.useGravity = true;
            Grabbed = (bool)stream.ReceiveNext();
            if( Grabbed)
            {
                Rigidbody.useGravity = false;
                Rigidbody.position = NetData.TargetPosition;
                Rigidbody.velocity = Vector3.zero;
                Rigidbody.angularVelocity = Vector3.zero;
            }

            // Extrapolates by lag × velocity: velocity (5,0,0) with 0.1 s lag moves the target 0.5
            // units ahead. A grabbed ball has zero velocity, so its target stays put.
            NetData.TargetPosition.x += NetData.Lag * Rigidbody.velocity.x;
            NetData.TargetPosition.y += NetData.Lag * Rigidbody.velocity.y;
            NetData.TargetPosition.z += NetData.Lag * Rigidbody.velocity.z;
        }
    }
}
