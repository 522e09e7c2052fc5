// Stand-in for the Steam client API: Steam isn't running unless a test starts it with SteamStandIn.Start.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    /// <summary>
    /// Test switch: Start makes SteamAPI.Init succeed with this user and player count; Stop undoes it.
    /// </summary>
    public static class SteamStandIn
    {
        internal static bool Running;
        internal static bool Initialized;
        internal static string UserName;
        internal static int PlayersOnline;
        internal static ulong LastCall;
        internal static Dictionary<ulong, object> Answers = new Dictionary<ulong, object>();
        internal static Dictionary<ulong, Action<object>> Waiting = new Dictionary<ulong, Action<object>>();

        public static void Start(string userName, int playersOnline)
        {
            Running = true;
            UserName = userName;
            PlayersOnline = playersOnline;
        }

        public static void Stop()
        {
            Running = false;
            Initialized = false;
            Answers.Clear();
            Waiting.Clear();
        }
    }

    public struct SteamAPICall_t
    {
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0);
        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value)
        {
            m_SteamAPICall = value;
        }
    }

    public struct NumberOfCurrentPlayers_t
    {
        public byte m_bSuccess;
        public int m_cPlayers;
    }

    public static class SteamAPI
    {
        public static bool Init()
        {
            SteamStandIn.Initialized = SteamStandIn.Running;
            return SteamStandIn.Initialized;
        }

        public static void Shutdown()
        {
            SteamStandIn.Initialized = false;
        }

        /// <summary>
        /// Delivers the answers whose CallResult is set.
        /// </summary>
        public static void RunCallbacks()
        {
            if (!SteamStandIn.Initialized) return;
            foreach (var call in new List<ulong>(SteamStandIn.Answers.Keys))
            {
                Action<object> deliver;
                if (SteamStandIn.Waiting.TryGetValue(call, out deliver))
                {
                    object answer = SteamStandIn.Answers[call];
                    SteamStandIn.Answers.Remove(call);
                    SteamStandIn.Waiting.Remove(call);
                    deliver(answer);
                }
            }
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return SteamStandIn.Initialized ? SteamStandIn.UserName : string.Empty;
        }
    }

    public static class SteamUserStats
    {
        public static SteamAPICall_t GetNumberOfCurrentPlayers()
        {
            if (!SteamStandIn.Initialized) return SteamAPICall_t.Invalid;
            var call = new SteamAPICall_t(++SteamStandIn.LastCall);
            SteamStandIn.Answers[call.m_SteamAPICall] = new NumberOfCurrentPlayers_t { m_bSuccess = 1, m_cPlayers = SteamStandIn.PlayersOnline };
            return call;
        }
    }

    public class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        protected APIDispatchDelegate Func;

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            return new CallResult<T> { Func = func };
        }

        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null) Func = func;
            APIDispatchDelegate target = Func;
            SteamStandIn.Waiting[hAPICall.m_SteamAPICall] = answer => target((T)answer, false);
        }
    }
}
