/*
 * Keeps each power-up's seconds left in TimeLeft and counts them down every physics step, calling
 * Expire when one runs out and updating the HUD bars only for the player whose input is local.
 * ActivatePowerUp and Freeze start effects. Guns fire from FixedUpdate through Shoot, which sends
 * RPCs to all clients through the player's PlayerInfo photonView. The gravity gun's first shot
 * grabs a nearby ball, FixedUpdate holds that ball in front of the player, and the next shot
 * throws it.
 */
using Photon.Pun;
using UnityEngine;

/// <summary>
/// Power-up effects of one player. Effects start on every client through PlayerInfo's RPCs and run
/// for a fixed time; guns fire on the client owning the player.
/// </summary>
public class PowerUpPlayerLogic : MonoBehaviour
{
    /// <summary>
    /// Every power-up lasts Duration seconds, and the bars show TimeLeft divided by it.
    /// </summary>
    public const float Duration = 10f;
    public const float FrozenDuration = 3f;
    public const float GunReach = 15f;
    public const float GunAngle = 30f;
    public const float HoldDistance = 2.5f;
    public const float GravityShootForce = 30f;

    [HideInInspector]
    public Ball GravBall;

    public bool HasGun { get; protected set; }

    public bool IsProtected
    {
        get { return TimeLeft[(int)PowerUp.Type.Shield] > 0; }
    }

    public bool IsFrozen
    {
        get { return FrozenLeft > 0; }
    }

    protected Player Player;
    protected GUIManager GUIManager;
    protected PowerUp.Type GunType;
    /// <summary>
    /// Seconds left per PowerUp.Type.
    /// </summary>
    protected float[] TimeLeft = new float[5];
    /// <summary>
    /// FrozenLeft can end slightly below zero; IsFrozen is already false then.
    /// </summary>
    protected float FrozenLeft;

    private void Awake()
    {
        Player = GetComponent<Player>();
        GUIManager = FindObjectOfType<GUIManager>();
    }

    protected bool IsMine
    {
        get { return Player.PlayerInfo != null && Player.PlayerInfo.photonView.IsMine; }
    }

    private void FixedUpdate()
    {
        if (FrozenLeft > 0)
        {
            FrozenLeft -= Time.fixedDeltaTime;
        }

        for (int i = 0; i < TimeLeft.Length; i++)
        {
            // Slots at zero or below are skipped, so Expire runs only on the step where a positive
            // time crosses zero: 0.01 left minus a 0.02 step gives -0.01, which expires once.
            if (TimeLeft[i] <= 0) continue;
            TimeLeft[i] -= Time.fixedDeltaTime;
            if (TimeLeft[i] <= 0)
            {
                Expire((PowerUp.Type)i);
            }
            else if (Player.InputByMe)
            {
                // With 7.5 s left out of 10, the bar is set to 0.75.
                Bar((PowerUp.Type)i).SetProcess(TimeLeft[i] / Duration);
            }
        }

        // Holding a ball and shooting happen only on the client that owns this player, and only
        // while a gun is held.
        if (!HasGun || !IsMine)
        {
            return;
        }

        if (GravBall != null)
        {
            GravBall.Touch();
            GravBall.Rigidbody.useGravity = false;
            GravBall.Rigidbody.velocity = Vector3.zero;
            GravBall.Rigidbody.angularVelocity = Vector3.zero;
            // The held ball's velocities are zeroed and it is placed one unit up and 2.5 units
            // ahead each step, so physics cannot carry it off.
            GravBall.Rigidbody.position = transform.position + Vector3.up + transform.forward * HoldDistance;
        }

        if (Player.Input.Shot && !IsFrozen)
        {
            Shoot();
        }
    }

    protected void Shoot()
    {
        // The frost gun sends only the x and z of the facing and is used up after one shot.
        if (GunType == PowerUp.Type.FrostGun)
        {
            Player.PlayerInfo.photonView.RPC("PowerUpFrostShoot", RpcTarget.All, transform.forward.x, transform.forward.z);
            SendDisposeGun();
        }
        else if (GravBall != null)
        {
            GravBall.Shoot(transform.forward * GravityShootForce);
            SendDisposeGun();
        }
        else
        {
            // Takes the first close ball that is in reach, not Grabbed, and not held by anyone's
            // gravity gun; when none qualifies, nothing happens and the gun is kept.
            foreach (Ball ball in Player.GameManager.Balls.FindClose(transform.position))
            {
                if (InReach(ball.transform.position, transform.forward) && !ball.Grabbed && (ball.GrabbedBy == null || ball.GrabbedBy.GravBall != ball))
                {
                    GravBall = ball;
                    ball.GrabbedBy = this;
                    break;
                }
            }
        }
    }

    protected bool InReach(Vector3 position, Vector3 direction)
    {
        Vector3 to = position - transform.position;
        // Height is dropped, so both reach and angle are measured flat; angles under 30° on either
        // side form a 60° cone.
        to.y = 0;
        return to.magnitude <= GunReach && Mathf.Abs(Vector3.SignedAngle(direction, to, Vector3.up)) < GunAngle;
    }

    /// <summary>
    /// Runs on every client; only the owner looks for a player to hit.
    /// </summary>
    public void ShootFrost(Vector3 direction)
    {
        if (!IsMine)
        {
            return;
        }

        foreach (Player other in Player.GameManager.Players.FindClose(transform.position))
        {
            // Only other players in the Play state can be hit, and only the first one in reach is
            // frozen.
            if (other != Player && other.PlayerInfo != null && other.PlayerInfo.State == PlayerInfo.PlayerStateCode.Play && InReach(other.transform.position, direction))
            {
                other.PlayerInfo.photonView.RPC("PowerUpFreezeMe", RpcTarget.All);
                break;
            }
        }
    }

    public void Freeze()
    {
        FrozenLeft = FrozenDuration;
    }

    public void ActivatePowerUp(PowerUp.Type type)
    {
        // A new gun replaces the old one: DisposeGun lets go of any held ball and clears both gun
        // timers before the new type is set.
        if (type == PowerUp.Type.GravityGun || type == PowerUp.Type.FrostGun)
        {
            DisposeGun();
            HasGun = true;
            GunType = type;
        }

        // Picking up the same power-up again restarts it at the full 10 s.
        TimeLeft[(int)type] = Duration;
        switch (type)
        {
            case PowerUp.Type.Run:
                Player.CurrentSpeed = Player.FastSpeed;
                break;
            case PowerUp.Type.Wall:
                if (Player.Goal != null) Player.Goal.Wall = true;
                break;
        }

        if (Player.InputByMe)
        {
            Bar(type).gameObject.SetActive(true);
            Bar(type).SetProcess(1f);
            GUIManager.Crosshair.SetActive(HasGun);
        }
    }

    /// <summary>
    /// Runs on every client. A timed-out gun is dropped everywhere by the owner's PowerUpDisposeGun.
    /// </summary>
    protected void Expire(PowerUp.Type type)
    {
        switch (type)
        {
            case PowerUp.Type.Run:
                Player.CurrentSpeed = Player.SlowSpeed;
                break;
            case PowerUp.Type.Wall:
                if (Player.Goal != null) Player.Goal.Wall = false;
                break;
            case PowerUp.Type.GravityGun:
            case PowerUp.Type.FrostGun:
                // Only the owner sends the dispose RPC. The return skips hiding the bar here,
                // since DisposeGun hides both gun bars.
                if (HasGun && GunType == type && IsMine) SendDisposeGun();
                return;
        }

        if (Player.InputByMe)
        {
            Bar(type).gameObject.SetActive(false);
        }
    }

    protected void SendDisposeGun()
    {
        // Cleared here too, so the gun can't fire again before the RPC arrives.
        HasGun = false;
        Player.PlayerInfo.photonView.RPC("PowerUpDisposeGun", RpcTarget.All);
    }

    /// <summary>
    /// Lets go of a held ball and ends both guns.
    /// </summary>
    public void DisposeGun()
    {
        LetGo();
        HasGun = false;
        // Both gun timers are zeroed, so neither gun expires later on its own.
        TimeLeft[(int)PowerUp.Type.GravityGun] = 0;
        TimeLeft[(int)PowerUp.Type.FrostGun] = 0;

        if (Player.InputByMe)
        {
            GUIManager.Crosshair.SetActive(false);
            GUIManager.PowerUpGravityGun.gameObject.SetActive(false);
            GUIManager.PowerUpFrostGun.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A holder switched off (out of the round) lets its ball go.
    /// </summary>
    private void OnDisable()
    {
        LetGo();
    }

    protected void LetGo()
    {
        if (GravBall != null)
        {
            GravBall.Rigidbody.useGravity = true;
            // Gravity is turned back on and GrabbedBy cleared, so another gravity gun can grab the
            // ball again.
            GravBall.GrabbedBy = null;
        }
        GravBall = null;
    }

    /// <summary>
    /// Ends every effect at once, on a new level.
    /// </summary>
    public void ResetPlayer()
    {
        // DisposeGun runs first, so any held ball is let go before the timers and speed are reset.
        DisposeGun();
        FrozenLeft = 0;
        for (int i = 0; i < TimeLeft.Length; i++)
        {
            TimeLeft[i] = 0;
            if (Player.InputByMe) Bar((PowerUp.Type)i).gameObject.SetActive(false);
        }
        Player.CurrentSpeed = Player.SlowSpeed;
        if (Player.Goal != null) Player.Goal.Wall = false;
    }

    protected PowerUpUI Bar(PowerUp.Type type)
    {
        switch (type)
        {
            case PowerUp.Type.Run: return GUIManager.PowerUpRun;
            case PowerUp.Type.Wall: return GUIManager.PowerUpWall;
            case PowerUp.Type.Shield: return GUIManager.PowerUpShield;
            case PowerUp.Type.GravityGun: return GUIManager.PowerUpGravityGun;
            // Every other value, FrostGun included, falls through to the frost gun bar.
            default: return GUIManager.PowerUpFrostGun;
        }
    }
}
