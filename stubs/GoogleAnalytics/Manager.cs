// Stand-in for the Google Analytics plug-in: an event hit is reported as a line.
using System;

namespace SA.Analytics.Google
{
    public static class Manager
    {
        public static class Client
        {
            public static void SendEventHit(string category, string action, string label = null, int value = -1, bool interactionHit = true)
            {
                Console.WriteLine("[Analytics] event " + category + " / " + action + " / " + label + (value >= 0 ? " = " + value : ""));
            }
        }
    }
}
