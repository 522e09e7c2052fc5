/*
 * Holds the match state for a Photon room: the PlayerInfo objects that register themselves, the
 * local player, and a WAIT or STARTED state that is sent to other clients through the observed
 * stream. On Awake it links itself to the GameManager, spawns the local PlayerInfo and, on the
 * master client, the bots. Only the master client moves rounds forward. RestartRound and Shrink
 * send every player's state as a Hashtable keyed by view ID, and the RPC handlers apply that table
 * before calling the GameManager.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
public class GameInfo : MonoBehaviourPun, IPunObservable
{
    public enum ServerState : byte
    {
        WAIT = 0,
        STARTED = 1
    }

    [HideInInspector]
    public ServerState State = ServerState.WAIT;
    [HideInInspector]
    public List<PlayerInfo> Players = new List<PlayerInfo>();

    [HideInInspector]
    public PlayerInfo LocalPlayer;

    protected GameManager GameManager;

    public const int MIN_PLAYER = 5;

    protected string[] FakeNames = new string[] { "Bitmap", "Cabbie", "Cosmo", "Crazy", "Esquire",
        "Gunhawk", "Kitchen", "K-9", "R2D", "C3PO", "Rooster", "Kicker", "Sofa", "DickerHund",
        "Schnuffel", "Streichholz", "Tacklebox" };

    public void Awake()
    {
        this.GameManager = FindObjectOfType<GameManager>();
        this.GameManager.GameInfo = this;
        this.GameManager.UpdateUI();
        LocalPlayer = PhotonNetwork.Instantiate("PlayerInfo", Vector3.zero, Quaternion.identity, 0).GetComponent<PlayerInfo>();
        LocalPlayer.SetName(SaveGame.Instance.PlayerName);

        if (PhotonNetwork.OfflineMode)
        {
            LocalPlayer.Color = Color.white;
        }

        if (PhotonNetwork.IsMasterClient)
        {
            // Bots fill the room up to MIN_PLAYER counting the local player. With Game_BotCount 2
            // the loop runs i = 1..4 and adds four bots, and a larger bot count takes over from
            // that minimum.
            for (int i = 1; i <= Mathf.Max(MIN_PLAYER - 1, MenuManager.Game_BotCount); i++)
            {
                AddBot(i);
            }
        }
    }

    public void AddBot(int id)
    {
        var bot = PhotonNetwork.InstantiateSceneObject("PlayerInfo", Vector3.zero, Quaternion.identity, 0).GetComponent<PlayerInfo>();

        if (MenuManager.Game_SinglePlayer)
        {
            bot.SetName("Computer " + id);
        }
        else
        {
            bot.SetName(FakeNames[Random.Range(0, FakeNames.Length)] + id);
        }

        bot.SetBot(true);
        // Flags every registered player so its next serialize write resends name, bot flag and
        // wins.
        FullNetUpdate();
    }

    public void FullNetUpdate()
    {
        foreach (var player in Players)
        {
            player.FullUpdateNeeded = true;
        }
    }

    public void Update()
    {
        if (!PhotonNetwork.IsMasterClient) return;

        switch (State)
        {
            case ServerState.WAIT:
                // Leaving WAIT needs at least two registered PlayerInfo objects, and bots count
                // toward that.
                if (Players.Count > 1)
                {
                    RestartRound();
                }
                break;
            case ServerState.STARTED:
                if (Players.Count <= 1)
                {
                    State = ServerState.WAIT;
                }
                break;
        }
    }

    protected Hashtable GetStates()
    {
        Hashtable result = new Hashtable();

        foreach (var player in this.Players)
        {
            result.Add(player.photonView.ViewID, player.State);
        }

        return result;
    }

    protected void SetStates(Hashtable states)
    {
        foreach (var player in this.Players)
        {
            // A player missing from the received table stays Destoryed, for example one that
            // registered after the master built the table.
            player.State = PlayerInfo.PlayerStateCode.Destoryed;
            if (states.ContainsKey(player.photonView.ViewID))
                player.State = (PlayerInfo.PlayerStateCode)states[player.photonView.ViewID];
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.IsWriting)
        {
            stream.SendNext(State);
        }
        else
        {
            State = (ServerState)stream.ReceiveNext();
        }
    }

    public void Shrink()
    {
        if (!PhotonNetwork.IsMasterClient) return;

        foreach (var player in this.Players)
        {
            if (player.State == PlayerInfo.PlayerStateCode.Dead)
            {
                player.State = PlayerInfo.PlayerStateCode.Destoryed;
            }
        }

        // Dead players are turned into Destoryed before the snapshot is taken, so every client
        // applies the same removal in this shrink.
        photonView.RPC("RpcShrink", RpcTarget.All, GetStates());
    }

    [PunRPC]
    public void RpcShrink(Hashtable states)
    {
        SetStates(states);
        this.GameManager.OnShrink();
    }

    public void RestartRound()
    {
        if (!PhotonNetwork.IsMasterClient) return;

        // With one player or none left, the round is abandoned: the local player is marked
        // Destoryed and the game is cleaned up instead of started.
        if (Players.Count <= 1)
        {
            State = ServerState.WAIT;
            LocalPlayer.State = PlayerInfo.PlayerStateCode.Destoryed;
            this.GameManager.GameCleanUp();
            return;
        }

        foreach (var player in this.Players)
        {
            player.State = PlayerInfo.PlayerStateCode.Play;
        }

        State = ServerState.STARTED;
        photonView.RPC("RpcRestartRound", RpcTarget.All, GetStates());
    }

    /// <summary>
    /// Sends the current per-player states straight to a newly joined client so it can enter the
    /// running round, and does so only while the state is STARTED.
    /// </summary>
    public void SendRoundState(Photon.Realtime.Player newPlayer)
    {
        if (State == ServerState.STARTED)
        {
            photonView.RPC("RpcRestartRound", newPlayer, GetStates());
        }
    }

    [PunRPC]
    public void RpcRestartRound(Hashtable states)
    {
        SetStates(states);
        this.GameManager.StartGame();
    }
}
