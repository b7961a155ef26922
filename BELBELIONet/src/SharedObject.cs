using System;
using System.Security.Cryptography;
using System.Text;
using BELBELIO.Net;
using Microsoft.Win32;

namespace BELBELIO.Common
{
    /// <summary>
    /// The program's state: the session and user of this run in memory, and the per-user settings
    /// under HKEY_CURRENT_USER\Software\OnlyQuareLin, protected strings encrypted for the current user.
    /// </summary>
    public class SharedObject
    {
        /// <summary>
        /// One instance per process. Every window reads the same session and settings through it.
        /// </summary>
        public static readonly SharedObject instance = new SharedObject();

        const string keyPath = @"Software\OnlyQuareLin";

        public Session CurrentSession { get; set; }
        public LoginInfo CurrentUser { get; set; }
        public string applicationId { get; set; }
        public bool needCheckUpdate { get; set; }
        public bool nowDownloading { get; set; }

        public bool GetBool(string key, bool defaultValue)
        {
            bool value;
            // Stored as bool.ToString text, such as "True". A missing or unparsable value gives
            // defaultValue.
            return bool.TryParse(GetString(key, null), out value) ? value : defaultValue;
        }

        public void SetBool(string key, bool value)
        {
            SetString(key, value.ToString());
        }

        public string GetString(string key, string defaultValue)
        {
            using (var regKey = Registry.CurrentUser.OpenSubKey(keyPath))
            {
                // A missing key, or a value of a non-string registry type, gives defaultValue.
                return regKey?.GetValue(key) as string ?? defaultValue;
            }
        }

        public void SetString(string key, string value)
        {
            // CreateSubKey opens the key when it already exists, so the first write needs no
            // separate setup.
            using (var regKey = Registry.CurrentUser.CreateSubKey(keyPath))
            {
                // Null is stored as an empty string, so a later read returns "" and not the
                // default.
                regKey.SetValue(key, value ?? "");
            }
        }

        public string GetProtectedString(string key, string defaultValue)
        {
            string stored = GetString(key, null);
            if (stored == null)
                return defaultValue;

            try
            {
                // Only the same Windows user can decrypt. A value copied from another account
                // falls back to defaultValue.
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (Exception e) when (e is CryptographicException || e is FormatException)
            {
                return defaultValue;
            }
        }

        public void SetProtectedString(string key, string value)
        {
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(value ?? ""), null, DataProtectionScope.CurrentUser);
            SetString(key, Convert.ToBase64String(data));
        }

        public void DeleteValue(string key)
        {
            // Opened writable. A missing key or a missing value is ignored.
            using (var regKey = Registry.CurrentUser.OpenSubKey(keyPath, true))
            {
                regKey?.DeleteValue(key, false);
            }
        }
    }
}
