// Stand-in for Photon PUN (its Hashtable and the utility-scripts namespace), used with the in-process server; no real networking.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        // A missing key reads as null, as in Photon.
        public new object this[object key]
        {
            get { object value; TryGetValue(key, out value); return value; }
            set { base[key] = value; }
        }
    }
}

namespace Photon.Pun.UtilityScripts
{
    // src imports this namespace but uses nothing from it.
    public static class PunUtilityScripts
    {
    }
}
