// Stand-in for the framework's DeviceSettingsManager and the device's permission dialog, printed as a [device] line.
using System;
using Core.Utils;

namespace Core
{
    public class DeviceSettingsManager : MonoSingleton<DeviceSettingsManager>
    {
        private readonly DeviceSettings m_settings = new DeviceSettings();

        public DeviceSettings Settings
        {
            get { return m_settings; }
        }
    }

    public class DeviceSettings
    {
        private bool m_hasStoragePermission;

        public bool HasStoragePermission()
        {
            return m_hasStoragePermission;
        }

        /// <summary>
        /// The player grants the permission on the dialog.
        /// </summary>
        public void RequestStoragePermision(string title, string body, string okButton)
        {
            Console.WriteLine("[device] permission dialog: " + title + " | " + body + " | " + okButton);
            m_hasStoragePermission = true;
        }
    }
}
