using Microsoft.Win32;

namespace quaravel.WeChat.Core.Util.RegIO
{
    /// <summary>
    /// Values under the program's key of the current user's registry.
    /// </summary>
    public static class RegUnit
    {
        private const string KeyPath = @"Software\WeChatEmulatorClient";

        public static void SaveSetting(string key, string value)
        {
            using (var registryKey = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                registryKey.SetValue(key, value);
            }
        }

        /// <summary>
        /// The value, or null when there is none.
        /// </summary>
        public static string GetSetting(string key)
        {
            using (var registryKey = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                return registryKey?.GetValue(key) as string;
            }
        }
    }
}
