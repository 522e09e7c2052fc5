/*
 * Represents one participant, human or bot, as a networked object. It adds itself to
 * GameInfo.Players and becomes a child of the GameInfo on Awake, then leaves the list on destroy.
 * The owner streams the linked Player's X/Z position, look direction and shoot flag on each
 * serialize write, plus name, bot flag and wins while FullUpdateNeeded is set. Remote copies store
 * these values and push them into the Player's NetFollower every frame. RPCs pass deaths, shots
 * and power-up actions on to the linked Player, and the colour comes from the view ID.
 */
using Photon.Pun;
using UnityEngine;

public class PlayerInfo : MonoBehaviourPun, IPunObservable
{
    [HideInInspector]
    public int Wins = 0;

    [HideInInspector]
    public PlayerStateCode State = PlayerStateCode.Dead;
    [HideInInspector]
    public float PositionX;
    [HideInInspector]
    public float PositionZ;
    [HideInInspector]
    public float LookX;
    [HideInInspector]
    public float LookZ;
    [HideInInspector]
    public bool InputShoot;
    [HideInInspector]
    public Color Color;

    public bool Bot { get; protected set; }

    public enum PlayerStateCode : byte
    {
        Dead = 0,
        Play = 1,
        EndCut = 2,
        Destoryed = 3
    }

    public string Name { get; protected set; }

    [HideInInspector]
    public GameInfo GameInfo;

    protected GameManager GameManager;

    [HideInInspector]
    public Player Player;
    /// <summary>
    /// Set on registration and whenever name or bot flag change; while true, every serialize write
    /// also carries name, bot flag and wins.
    /// </summary>
    public bool FullUpdateNeeded;

    public void Awake()
    {
        this.GameManager = FindObjectOfType<GameManager>();
        this.GameInfo = FindObjectOfType<GameInfo>();
        // Requires a GameInfo in the scene before this object wakes, because parenting and list
        // registration both go through it.
        transform.parent = this.GameInfo.transform;
        this.GameInfo.Players.Add(this);
        Color = GetColor();

        this.GameManager.UpdateUI();
        FullUpdateNeeded = true;
    }

    public void OnDestroy()
    {
        FullUpdateNeeded = true;
        this.GameInfo.Players.Remove(this);
    }

    public void SetBot(bool bot)
    {
        Bot = bot;
        FullUpdateNeeded = true;
    }

    public void SetName(string name)
    {
        Name = name;
        FullUpdateNeeded = true;
    }

    public void Dead(bool byExplosion)
    {
        photonView.RPC("RpcDead", RpcTarget.All, byExplosion);
    }

    [PunRPC]
    public void RpcDead(bool byExplosion)
    {
        // Only a player still in Play can die, so repeated RpcDead calls, or calls outside a
        // round, have no effect after the first.
        if (State != PlayerStateCode.Play) return;
        State = PlayerStateCode.Dead;
        this.GameManager.OnPlayerIsDead(this.Player, byExplosion);
    }

    [PunRPC]
    public void Shoot()
    {
        // Assumes a linked Player, unlike the power-up handlers below that check for null.
        this.Player.ShootAmin();
    }

    [PunRPC]
    public void PowerUpFreezeMe()
    {
        this.Player.PowerUp.Freeze();
    }

    [PunRPC]
    public void PowerUpFrostShoot(float dirx, float dirz)
    {
        this.Player.PowerUp.ShootFrost(new Vector3(dirx, 0f, dirz));
    }

    [PunRPC]
    public void PowerUpDisposeGun()
    {
        if (this.Player != null)
            this.Player.PowerUp.DisposeGun();
    }

    [PunRPC]
    public void RpcPowerUp(PowerUp.Type type)
    {
        if (this.Player != null)
        {
            this.Player.PowerUp.ActivatePowerUp(type);
        }
    }

    void Update()
    {
        // Only remote copies steer their Player from the received values; the owner is the side
        // that writes them.
        if (this.Player != null && !photonView.IsMine)
        {
            var follower = Player.GetComponent<NetFollower>();
            if (follower != null)
            {
                follower.Goto.x = PositionX;
                follower.Goto.z = PositionZ;

                follower.RotateTo.x = LookX;
                follower.RotateTo.z = LookZ;
            }
        }
    }

    public Color GetColor()
    {
        // ViewID modulo 7 picks one of seven colours; for example, view 1001 gives 1001 % 7 = 0,
        // which is white.
        var index = (photonView.ViewID % 7);
        var result = Color.black;

        switch (index)
        {
            case 0:
                result = Color.white;
                break;
            case 1:
                result = Color.yellow;
                break;
            case 2:
                result = Color.green;
                break;
            case 3:
                result = Color.magenta;
                break;
            case 4:
                result = new Color(60f / 255f, 150f / 255f, 255f / 255f);
                break;
            case 5:
                result = new Color(255f / 255f, 183f / 255f, 58f / 255f);
                break;
            case 6:
                result = Color.cyan;
                break;
        }

        return result;
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Without a linked Player neither side touches the stream, so both ends must have one for
        // the values to line up.
        if (this.Player == null) return;

        if (stream.IsWriting)
        {
            stream.SendNext(FullUpdateNeeded);
            // The leading flag tells the reader whether the three optional fields follow, which
            // keeps both sides reading the values in the same order.
            if (FullUpdateNeeded == true)
            {
                stream.SendNext(Name);
                stream.SendNext(Bot);
                stream.SendNext(Wins);
            }
            stream.SendNext(Player.transform.position.x);
            stream.SendNext(Player.transform.position.z);
            stream.SendNext(this.Player.Input.LookX);
            stream.SendNext(this.Player.Input.LookZ);
            stream.SendNext(InputShoot);
        }
        else
        {
            bool isFull = (bool)stream.ReceiveNext();
            if (isFull)
            {
                Name = (string)stream.ReceiveNext();
                Bot = (bool)stream.ReceiveNext();
                Wins = (int)stream.ReceiveNext();
                // The UI is refreshed only when name, bot flag or wins may have changed.
                this.GameManager.UpdateUI();
            }

            PositionX = (float)stream.ReceiveNext();
            PositionZ = (float)stream.ReceiveNext();
            LookX = (float)stream.ReceiveNext();
            LookZ = (float)stream.ReceiveNext();
            InputShoot = (bool)stream.ReceiveNext();
        }
    }

    public override string ToString()
    {
        return photonView.ViewID + " - " + Name + " " + Color.ToString();
    }
}
