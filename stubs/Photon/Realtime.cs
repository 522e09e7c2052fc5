// Stand-in for Photon PUN (realtime types: players, rooms, states), served by an in-process server; no real networking.
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public class Player
    {
        public int ActorNumber { get; internal set; }

        internal Player(int actorNumber)
        {
            ActorNumber = actorNumber;
        }
    }

    public class Room
    {
        public string Name { get; internal set; }
        public byte MaxPlayers { get; set; }
        public bool IsOpen { get; set; } = true;
        public Hashtable CustomProperties { get; internal set; } = new Hashtable();
        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();
        public int PlayerCount => Players.Count;
        public int MasterClientId { get; internal set; }

        internal string[] PropertiesListedInLobby = new string[0];
        internal string Scene;
        internal int NextActorNumber = 1;
    }

    public class RoomOptions
    {
        public byte MaxPlayers;
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby;
    }

    public enum DisconnectCause
    {
        ExceptionOnConnect,
        DisconnectByClientLogic
    }

    public enum ClientState
    {
        PeerCreated,
        ConnectingToMasterServer,
        ConnectedToMasterServer,
        Joined,
        Leaving,
        Disconnecting,
        Disconnected,
        DisconnectingFromMasterServer,
        DisconnectingFromGameServer,
        DisconnectingFromNameServer
    }
}
