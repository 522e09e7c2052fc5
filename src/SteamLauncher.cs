using System;
using Steamworks;
using UnityEngine;

/// <summary>
/// Starts Steam's client API once and keeps it running across scenes. The first instance wins.
/// </summary>
public class SteamLauncher : MonoBehaviour
{
    public static SteamLauncher Instance;

    public static bool Initialized { get; protected set; }

    public static string PlayerName { get; protected set; }

    protected static CallResult<NumberOfCurrentPlayers_t> PlayersOnlineCall;

    // Steam starts in Awake, because UIPlayerProfile reads Initialized in its Start.
    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        Initialized = SteamAPI.Init();
        if (Initialized)
        {
            PlayerName = SteamFriends.GetPersonaName();
        }
    }

    private void Update()
    {
        if (Initialized)
        {
            SteamAPI.RunCallbacks();
        }
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(Instance, this) && Initialized)
        {
            SteamAPI.Shutdown();
            Initialized = false;
        }
    }

    /// <summary>
    /// Calls back with the number of current players once Steam answers; 0 on failure.
    /// </summary>
    public static void GetPlayersOnline(Action<int> callback)
    {
        if (!Initialized)
        {
            callback(0);
            return;
        }
        PlayersOnlineCall = CallResult<NumberOfCurrentPlayers_t>.Create((result, ioFailure) =>
        {
            callback(ioFailure || result.m_bSuccess != 1 ? 0 : result.m_cPlayers);
        });
        PlayersOnlineCall.Set(SteamUserStats.GetNumberOfCurrentPlayers());
    }
}
