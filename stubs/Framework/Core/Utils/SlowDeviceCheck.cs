// Stand-in for the framework's SlowDeviceCheck: a one-time check, run only when the bootstrap enables it; this host is never slow.
namespace Core.Utils
{
    public static class SlowDeviceCheck
    {
        private const string CHECK_DONE = "slow_device_check_done";

        private static bool s_enabled;

        internal static void Enable()
        {
            s_enabled = true;
        }

        public static bool IsCheckNeeded()
        {
            return s_enabled && !SaveDataManager.GetBool(CHECK_DONE);
        }

        public static void StartCheck()
        {
            SaveDataManager.SetBool(CHECK_DONE, true);
        }
    }
}
