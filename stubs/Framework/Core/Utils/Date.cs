// Stand-in for the framework's Date: epoch milliseconds on the game's simulated clock.
using System;
using System.Diagnostics;
using UnityEngine;

namespace Core.Utils
{
    public static class Date
    {
        private static readonly long s_startMills = new DateTimeOffset(Process.GetCurrentProcess().StartTime).ToUnixTimeMilliseconds();

        /// <summary>
        /// The wall clock when the process started plus the simulated time since, so it follows game time.
        /// </summary>
        public static long GetEpochTimeMills()
        {
            return s_startMills + (long)(Time.realtimeSinceStartup * 1000);
        }
    }
}
