// Stand-in for Photon PUN's game server: an in-process server holding rooms, players and views; no real networking.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public static class PhotonServer
    {
        public static bool Reachable { get; set; } = true;

        internal static readonly List<Room> Rooms = new List<Room>();
        internal static readonly Dictionary<int, PhotonView> Views = new Dictionary<int, PhotonView>();
        private static readonly Dictionary<int, int> viewCounters = new Dictionary<int, int>();
        private static readonly List<Action> nextFrame = new List<Action>();
        private static readonly Dictionary<int, (Player sender, double time, object[] values)> received = new Dictionary<int, (Player, double, object[])>();
        private static readonly Dictionary<int, object[]> sent = new Dictionary<int, object[]>();
        private static float nextSend;

        internal static Player LocalPlayer = new Player(-1);
        internal static Room CurrentRoom;
        internal static bool Offline;
        internal static bool Connected;
        internal static ClientState State = ClientState.PeerCreated;

        static PhotonServer()
        {
            EngineHost.FrameStarted += RunNextFrame;
            EngineHost.FrameStarted += Serialize;
        }

        // A room opened by a remote player (actor 1), its master, for JoinRandomRoom to find; the
        // scene is the level that the master has loaded for the room, if any.
        public static Room HostRoom(Hashtable customProperties, byte maxPlayers, string scene = null)
        {
            var room = new Room { Name = Guid.NewGuid().ToString(), MaxPlayers = maxPlayers, CustomProperties = Copy(customProperties), Scene = scene };
            room.PropertiesListedInLobby = room.CustomProperties.Keys.OfType<string>().ToArray();
            var host = new Player(room.NextActorNumber++);
            room.Players[host.ActorNumber] = host;
            room.MasterClientId = host.ActorNumber;
            Rooms.Add(room);
            return room;
        }

        // A new remote actor joins the current room.
        public static Player Join()
        {
            var player = new Player(CurrentRoom.NextActorNumber++);
            CurrentRoom.Players[player.ActorNumber] = player;
            Raise(c => c.OnPlayerEnteredRoom(player));
            return player;
        }

        public static GameObject InstantiateAs(Player player, string prefabName, Vector3 position, Quaternion rotation)
        {
            return Spawn(player, prefabName, position, rotation);
        }

        // A remote player calls an RPC on a view, to all or to this client: it runs on this client's copy.
        public static void RPC(int viewId, string methodName, params object[] parameters)
        {
            Views[viewId].Execute(methodName, parameters);
        }

        // A remote player streams the values of a view that it owns (room objects: the master); the
        // view reads the last ones once, at the next send.
        public static void Send(Player actor, int viewId, params object[] values)
        {
            received[viewId] = (actor, PhotonNetwork.Time, values);
        }

        // What this client last streamed for one of its views.
        public static object[] Sent(int viewId)
        {
            return sent[viewId];
        }

        // The player leaves the current room; then the objects it created are destroyed and the ones
        // it was given go back to their creator (the room, for room objects).
        public static void Leave(Player player)
        {
            Room room = CurrentRoom;
            room.Players.Remove(player.ActorNumber);
            if (room.MasterClientId == player.ActorNumber && room.Players.Count > 0) room.MasterClientId = room.Players.Keys.Min();
            if (room.Players.Count == 0) Rooms.Remove(room);
            Raise(c => c.OnPlayerLeftRoom(player));
            foreach (var view in Views.Values.ToArray())
            {
                if (view == null) continue;
                if (view.CreatorActorNr == player.ActorNumber)
                {
                    Views.Remove(view.ViewID);
                    UnityEngine.Object.Destroy(view.gameObject);
                }
                else if (view.Owner == player)
                {
                    Player creator;
                    room.Players.TryGetValue(view.CreatorActorNr, out creator);
                    view.Owner = view.CreatorActorNr == 0 ? null : creator;
                }
            }
        }

        public static void Reset()
        {
            Reachable = true;
            Rooms.Clear();
            Views.Clear();
            viewCounters.Clear();
            nextFrame.Clear();
            received.Clear();
            sent.Clear();
            nextSend = 0f;
            LocalPlayer = new Player(-1);
            CurrentRoom = null;
            Offline = false;
            Connected = false;
            State = ClientState.PeerCreated;
        }

        internal static void Raise(Action<MonoBehaviourPunCallbacks> callback)
        {
            foreach (var target in UnityEngine.Object.FindObjectsOfType<MonoBehaviourPunCallbacks>())
            {
                if (target == null || !target.isActiveAndEnabled) continue;
                try { callback(target); }
                catch (Exception e) { Log(e); }
            }
        }

        // As in Unity, a script's exception is logged and the caller goes on.
        internal static void Log(Exception e)
        {
            EngineHost.Exceptions.Add(e);
            Console.Error.WriteLine(e);
        }

        internal static void NextFrame(Action action)
        {
            nextFrame.Add(action);
        }

        // PUN's send ticks, 10 a second in a room online: each view that is mine writes its
        // observed components; each other view reads what its remote sent, if anything is new.
        private static void Serialize()
        {
            if (CurrentRoom == null || Offline || UnityEngine.Time.time < nextSend) return;
            nextSend = UnityEngine.Time.time + 0.1f;
            foreach (var view in Views.Values.ToArray())
            {
                if (view == null) continue;
                bool mine = view.IsMine;
                var update = (sender: LocalPlayer, time: PhotonNetwork.Time, values: (object[])null);
                if (!mine && !received.Remove(view.ViewID, out update)) continue;
                var stream = new PhotonStream(mine, update.values);
                var info = new PhotonMessageInfo(update.sender, update.time);
                foreach (var observed in view.GetComponents<IPunObservable>())
                {
                    try { observed.OnPhotonSerializeView(stream, info); }
                    catch (Exception e) { Log(e); }
                }
                if (mine) sent[view.ViewID] = stream.ToArray();
            }
        }

        private static void RunNextFrame()
        {
            if (nextFrame.Count == 0) return;
            var actions = nextFrame.ToArray();
            nextFrame.Clear();
            foreach (var action in actions) action();
        }

        internal static Hashtable Copy(Hashtable properties)
        {
            var copy = new Hashtable();
            if (properties != null)
            {
                foreach (var entry in properties) copy[entry.Key] = entry.Value;
            }
            return copy;
        }

        internal static Room FindRandomRoom(Hashtable expected, byte expectedMaxPlayers)
        {
            return Rooms.Find(room => room.IsOpen
                && (room.MaxPlayers == 0 || room.PlayerCount < room.MaxPlayers)
                && (expectedMaxPlayers == 0 || room.MaxPlayers == expectedMaxPlayers)
                && (expected == null || expected.All(e => e.Key is string key
                    && room.PropertiesListedInLobby.Contains(key)
                    && Equals(room.CustomProperties[key], e.Value))));
        }

        internal static void Enter(Room room)
        {
            LocalPlayer.ActorNumber = room.NextActorNumber++;
            room.Players[LocalPlayer.ActorNumber] = LocalPlayer;
            if (room.Players.Count == 1) room.MasterClientId = LocalPlayer.ActorNumber;
            CurrentRoom = room;
            State = ClientState.Joined;
            viewCounters.Clear();
            Raise(c => c.OnJoinedRoom());
            // As in PUN, a client that syncs scenes loads the level that the room's master loaded.
            if (PhotonNetwork.AutomaticallySyncScene && room.Scene != null && room.Scene != EngineHost.ActiveScene)
                UnityEngine.SceneManagement.SceneManager.LoadScene(room.Scene);
        }

        // Leaves the current room without callbacks: the networked objects are destroyed and the
        // ViewID counters start over.
        internal static void ClearRoom()
        {
            Room room = CurrentRoom;
            room.Players.Remove(LocalPlayer.ActorNumber);
            if (room.Players.Count == 0) Rooms.Remove(room);
            else if (room.MasterClientId == LocalPlayer.ActorNumber) room.MasterClientId = room.Players.Keys.Min();
            foreach (var view in Views.Values)
            {
                if (view != null) UnityEngine.Object.Destroy(view.gameObject);
            }
            Views.Clear();
            viewCounters.Clear();
            received.Clear();
            LocalPlayer.ActorNumber = -1;
            CurrentRoom = null;
            State = Connected ? ClientState.ConnectedToMasterServer : ClientState.PeerCreated;
        }

        // ViewIDs as PUN gives them: actor * 1000 + n for a player's objects, 1, 2, 3, ... for room objects.
        internal static GameObject Spawn(Player owner, string prefabName, Vector3 position, Quaternion rotation)
        {
            int actor = owner == null ? 0 : owner.ActorNumber;
            int n;
            viewCounters.TryGetValue(actor, out n);
            viewCounters[actor] = ++n;

            GameObject go = PhotonNetwork.PrefabPool.Instantiate(prefabName, position, rotation);
            var view = go.GetComponent<PhotonView>();
            view.ViewID = actor * 1000 + n;
            view.CreatorActorNr = actor;
            view.Owner = owner;
            Views[view.ViewID] = view;
            go.SetActive(true);
            return go;
        }
    }
}
