using System;
using UnityEngine;

namespace IceEngine.Utils
{
    public static class NetUtil
    {
        /// <summary>
        /// Calls back at once with whether the network is reachable. The timeout goes unused: the
        /// reachability flag needs no wait.
        /// </summary>
        public static void checkConnection(Action<bool> callback, float timeout)
        {
            bool reachable = Application.internetReachability != NetworkReachability.NotReachable;
            if (callback != null)
                callback(reachable);
        }
    }
}
