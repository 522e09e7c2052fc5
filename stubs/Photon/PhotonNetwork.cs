// Stand-in for Photon PUN (the PhotonNetwork client calls and the prefab pool), against an in-process server; no real networking.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        public static string NickName { get; set; } = "";
        public static string GameVersion { get; set; }
        public static bool AutomaticallySyncScene { get; set; }
        public static DefaultPool PrefabPool { get; set; } = new DefaultPool();

        /// <summary>
        /// Time in this stub is the local Unity clock, unlike PUN, where it is the server's
        /// timestamp shared by all clients in the room.
        /// </summary>
        public static double Time => UnityEngine.Time.time;
        public static Player LocalPlayer => PhotonServer.LocalPlayer;
        public static Room CurrentRoom => PhotonServer.CurrentRoom;
        public static bool InRoom => CurrentRoom != null;
        public static bool IsConnected => OfflineMode || PhotonServer.Connected;
        public static bool IsMasterClient => OfflineMode || (InRoom && CurrentRoom.MasterClientId == LocalPlayer.ActorNumber);

        public static ClientState NetworkClientState
        {
            get
            {
                if (OfflineMode) return InRoom ? ClientState.Joined : ClientState.ConnectedToMasterServer;
                return PhotonServer.State;
            }
        }

        public static bool OfflineMode
        {
            get { return PhotonServer.Offline; }
            set
            {
                if (value == PhotonServer.Offline) return;
                bool wasInRoom = InRoom;
                if (wasInRoom) PhotonServer.ClearRoom();
                PhotonServer.Connected = false;
                PhotonServer.State = ClientState.PeerCreated;
                PhotonServer.Offline = value;
                if (value) PhotonServer.Raise(c => c.OnConnectedToMaster());
                else if (wasInRoom) PhotonServer.Raise(c => c.OnLeftRoom());
            }
        }

        public static void ConnectUsingSettings()
        {
            PhotonServer.State = ClientState.ConnectingToMasterServer;
            PhotonServer.NextFrame(() =>
            {
                if (OfflineMode || PhotonServer.State != ClientState.ConnectingToMasterServer) return;
                if (PhotonServer.Reachable)
                {
                    PhotonServer.Connected = true;
                    PhotonServer.State = ClientState.ConnectedToMasterServer;
                    PhotonServer.Raise(c => c.OnConnectedToMaster());
                }
                else
                {
                    PhotonServer.State = ClientState.Disconnected;
                    PhotonServer.Raise(c => c.OnDisconnected(DisconnectCause.ExceptionOnConnect));
                }
            });
        }

        public static void JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
        {
            if (OfflineMode)
            {
                PhotonServer.Enter(new Room { Name = "offline room" });
                return;
            }
            Room room = PhotonServer.FindRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers);
            if (room == null) PhotonServer.Raise(c => c.OnJoinRandomFailed(32760, "No match found"));
            else PhotonServer.Enter(room);
        }

        public static void CreateRoom(string roomName, RoomOptions roomOptions)
        {
            if (roomName != null && !OfflineMode && PhotonServer.Rooms.Exists(r => r.Name == roomName))
            {
                PhotonServer.Raise(c => c.OnCreateRoomFailed(32766, "A game with the specified id already exist."));
                return;
            }
            var room = new Room { Name = roomName ?? (OfflineMode ? "offline room" : System.Guid.NewGuid().ToString()) };
            if (roomOptions != null)
            {
                room.MaxPlayers = roomOptions.MaxPlayers;
                room.CustomProperties = PhotonServer.Copy(roomOptions.CustomRoomProperties);
                if (roomOptions.CustomRoomPropertiesForLobby != null) room.PropertiesListedInLobby = roomOptions.CustomRoomPropertiesForLobby;
            }
            if (!OfflineMode) PhotonServer.Rooms.Add(room);
            PhotonServer.Enter(room);
        }

        /// <summary>
        /// becomeInactive is ignored in this stub; in PUN it keeps the player inactive in the room
        /// so it can rejoin while the room's player time-to-live lasts.
        /// </summary>
        public static void LeaveRoom(bool becomeInactive = true)
        {
            if (!InRoom) return;
            PhotonServer.ClearRoom();
            PhotonServer.Raise(c => c.OnLeftRoom());
        }

        public static void Disconnect()
        {
            if (!IsConnected && PhotonServer.State != ClientState.ConnectingToMasterServer) return;
            if (InRoom)
            {
                PhotonServer.ClearRoom();
                PhotonServer.Raise(c => c.OnLeftRoom());
            }
            PhotonServer.Offline = false;
            PhotonServer.Connected = false;
            PhotonServer.State = ClientState.Disconnected;
            PhotonServer.Raise(c => c.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
        }

        // With AutomaticallySyncScene, the master's level becomes the room's, for the clients that join.
        public static void LoadLevel(string levelName)
        {
            if (AutomaticallySyncScene && InRoom && IsMasterClient) CurrentRoom.Scene = levelName;
            UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);
        }

        /// <summary>
        /// group and data are ignored in this stub, unlike PUN, where data reaches every copy as
        /// the view's InstantiationData.
        /// </summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            return PhotonServer.Spawn(LocalPlayer, prefabName, position, rotation);
        }

        public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            return PhotonServer.Spawn(null, prefabName, position, rotation);
        }

        public static void Destroy(GameObject targetGo)
        {
            var view = targetGo.GetComponent<PhotonView>();
            if (view != null) PhotonServer.Views.Remove(view.ViewID);
            Object.Destroy(targetGo);
        }
    }

    public class DefaultPool
    {
        public readonly Dictionary<string, GameObject> ResourceCache = new Dictionary<string, GameObject>();

        // As in PUN, the clone comes back inactive; the caller activates it once its view is set up.
        public GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation)
        {
            GameObject prefab = ResourceCache[prefabId];
            bool wasActive = prefab.activeSelf;
            if (wasActive) prefab.SetActive(false);
            GameObject clone = Object.Instantiate(prefab, position, rotation);
            if (wasActive) prefab.SetActive(true);
            return clone;
        }
    }
}
