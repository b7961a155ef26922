using System;
using Microsoft.Win32;

namespace BELBELIO.Common
{
    /// <summary>
    /// The running Windows version, compared by build number. Environment.OSVersion reports an
    /// older version to programs without a compatibility manifest, so the build is read from the
    /// registry (CurrentBuildNumber) instead.
    /// </summary>
    public static class OSInfo
    {
        /// <summary>
        /// Windows 10 releases, each valued by its build number.
        /// </summary>
        public enum OS
        {
            RS3 = 16299
        }

        private static readonly Lazy<int> _build = new Lazy<int>(ReadBuild);

        /// <summary>
        /// True when the running Windows is older than the given release. Windows versions before
        /// 10 have lower build numbers, so they count as below every release.
        /// </summary>
        public static bool below(OS os)
        {
            return _build.Value < (int)os;
        }

        private static int ReadBuild()
        {
            try
            {
                RegistryView view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
                using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (RegistryKey key = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                {
                    int build;
                    if (key != null && int.TryParse(key.GetValue("CurrentBuildNumber") as string, out build))
                    {
                        return build;
                    }
                }
            }
            catch (Exception)
            {
            }

            return Environment.OSVersion.Version.Build;
        }
    }
}
