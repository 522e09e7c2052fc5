/*
 * Wraps the Photon PUN connection in a singleton that lives across scenes. ConnectToMaster and
 * then ConnectToRoom each store a callback that fires once, with a success flag and a message,
 * from the matching Photon callback and is then cleared. Joining a room first tries a random room
 * whose "gm" property matches the game mode, and on failure creates one. A disconnect fails both
 * pending callbacks.
 */
using System;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

public class NetworkConnectionManager : MonoBehaviourPunCallbacks {
    protected bool TriesToConnectToMaster;
    protected bool TriesToConnectToRoom;
    protected Action<bool, string> _connectedToMaster;
    protected Action<bool, string> _connectedToRoom;
    protected int GameMode;
    public static NetworkConnectionManager Instance;
    private const int MaxPlayers = 12;

    private void Awake()
    {
        // Any later instance destroys its own object, so only the first one survives.
        if (Instance == null)
        {
            Instance = this;
        } else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        DontDestroyOnLoad(this);
        TriesToConnectToMaster = false;
        TriesToConnectToRoom = false;
    }

    private void Update() {
    }

    public void ConnectToMaster(bool offline, Action<bool, string> callback)
    {
        _connectedToMaster = callback;
        PhotonNetwork.NickName = SaveGame.Instance.PlayerName;
        PhotonNetwork.AutomaticallySyncScene = true;
        PhotonNetwork.GameVersion = "v1";
        // In offline mode no connection call is made, which relies on PUN raising
        // OnConnectedToMaster when offline mode is switched on.
        PhotonNetwork.OfflineMode = offline;
        TriesToConnectToMaster = true;
        if (!offline)
        {
            PhotonNetwork.ConnectUsingSettings();
        }
    }

    public void ConnectToRoom(int gameMode, Action<bool, string> callback)
    {
        _connectedToRoom = callback;
        GameMode = gameMode;
        // When not connected, the callback is stored but no room is joined, and it fires only if a
        // later disconnect reports failure.
        if (!PhotonNetwork.IsConnected)
        {
            return;
        }
        TriesToConnectToRoom = true;
        Hashtable customProperties = new Hashtable();
        // The "gm" entry filters random joins to rooms with the same game mode.
        customProperties.Add("gm", GameMode);
        PhotonNetwork.JoinRandomRoom(customProperties, MaxPlayers);
    }

    // C A L L B A C K S 
    public override void OnConnectedToMaster()
    {
        base.OnConnectedToMaster();
        TriesToConnectToMaster = false;
        Debug.Log("Connected to Master!");
        if (_connectedToMaster != null)
        {
            _connectedToMaster(true, "ok");
            // The callback is cleared so that a later connect or disconnect does not call it a
            // second time.
            _connectedToMaster = null;
        }
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        base.OnDisconnected(cause);
        // A disconnect fails whichever request is still waiting, master or room.
        TriesToConnectToMaster = false;
        TriesToConnectToRoom = false;
        Debug.Log(cause);
        if (_connectedToMaster != null)
        {
            _connectedToMaster(false, cause.ToString());
            _connectedToMaster = null;
        }

        if (_connectedToRoom != null)
        {
            _connectedToRoom(false, cause.ToString());
            _connectedToRoom = null;
        }
    }

    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        base.OnJoinRandomFailed(returnCode, message);
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.MaxPlayers = MaxPlayers;

        // Listing "gm" among the lobby properties is what lets other clients' JoinRandomRoom
        // filter match this room.
        roomOptions.CustomRoomPropertiesForLobby = new string[] { "gm"};
        roomOptions.CustomRoomProperties = new Hashtable { { "gm", GameMode } };

        // A null name lets the server pick one. If the room is created, OnJoinedRoom reports
        // success, and if not, OnCreateRoomFailed reports the failure.
        PhotonNetwork.CreateRoom(null, roomOptions);
    }

    public override void OnCreateRoomFailed(short returnCode, string message)
    {
        base.OnCreateRoomFailed(returnCode, message);
        Debug.Log(message);
        TriesToConnectToRoom = false;
        if (_connectedToRoom != null)
        {
            _connectedToRoom(false, message);
            _connectedToRoom = null;
        }
    }

    public override void OnJoinedRoom()
    {
        base.OnJoinedRoom();
        TriesToConnectToRoom = false;
        Debug.Log("Master: " + PhotonNetwork.IsMasterClient + " | Players In Room: " + PhotonNetwork.CurrentRoom.PlayerCount + " | RoomName: " + PhotonNetwork.CurrentRoom.Name);

        if (_connectedToRoom != null)
        {
            _connectedToRoom(true, "ok");
            _connectedToRoom = null;
        }
    }

    /// <summary>
    /// Returns true for any disconnecting, leaving or disconnected client state.
    /// </summary>
    public static bool IsLeaving() { 
        return PhotonNetwork.NetworkClientState == ClientState.Disconnecting ||
               PhotonNetwork.NetworkClientState == ClientState.DisconnectingFromGameServer ||
               PhotonNetwork.NetworkClientState == ClientState.DisconnectingFromMasterServer ||
               PhotonNetwork.NetworkClientState == ClientState.Leaving ||
               PhotonNetwork.NetworkClientState == ClientState.Disconnected ||
               PhotonNetwork.NetworkClientState == ClientState.DisconnectingFromNameServer;
               
    }
}
