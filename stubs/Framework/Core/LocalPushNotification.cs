// Stand-in for the device's local notifications: scheduling and cancelling are printed as [device] lines.
using System;

namespace Core
{
    public static class LocalPushNotification
    {
        public static void SendLocalPushNotification(long timeInMilliSeconds, string title, string message, string sound)
        {
            Console.WriteLine("[device] notification scheduled in " + timeInMilliSeconds + " ms: " + title + " - " + message);
        }

        public static void CancelAllLocalNotifications()
        {
            Console.WriteLine("[device] notifications cancelled");
        }
    }
}
