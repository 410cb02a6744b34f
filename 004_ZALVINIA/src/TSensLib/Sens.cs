/*
 * System Event Notification Service: whether this machine has a live network connection.
 */
using System.Runtime.InteropServices;

namespace TSensLib
{
    public static class Sens
    {
        [DllImport("sensapi.dll", SetLastError = true)]
        private static extern bool IsNetworkAlive(out int lpdwFlags);

        public static bool NetworkIsConnected
        {
            get
            {
                int nFlags = 0;
                return IsNetworkAlive(out nFlags);
            }
        }
    }
}
