// Stand-in for the AutoUpdater.NET library (namespace AutoUpdaterDotNET), which is not served
// here. It is written from QuareLin's calls only (LoginWindow.xaml.cs) and has just the members
// those calls use.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace AutoUpdaterDotNET
{
    /// <summary>
    /// Unit of AutoUpdater.RemindLaterAt.
    /// </summary>
    public enum RemindLaterFormat
    {
        Minutes
    }

    /// <summary>
    /// What the update check found. The parse handler fills CurrentVersion, ChangelogURL,
    /// Mandatory and DownloadURL; IsUpdateAvailable is set by AutoUpdater from CurrentVersion.
    /// </summary>
    public class UpdateInfoEventArgs : EventArgs
    {
        /// <summary>
        /// True when CurrentVersion is newer than the running program's version.
        /// </summary>
        public bool IsUpdateAvailable { get; internal set; }

        public bool Mandatory { get; set; }

        /// <summary>
        /// The newest version on the server, such as "1.2.3.4".
        /// </summary>
        public string CurrentVersion { get; set; }

        public string ChangelogURL { get; set; }

        public string DownloadURL { get; set; }
    }

    /// <summary>
    /// Hands the fetched text to the parse handler, which sets UpdateInfo from it.
    /// </summary>
    public class ParseUpdateInfoEventArgs : EventArgs
    {
        public ParseUpdateInfoEventArgs(string remoteData)
        {
            RemoteData = remoteData;
        }

        public string RemoteData { get; }

        public UpdateInfoEventArgs UpdateInfo { get; set; }
    }

    public static class AutoUpdater
    {
        /// <summary>
        /// The remind-later settings are kept as given. The update question is asked by the
        /// CheckForUpdateEvent handler, which reports no "remind later" answer back, so nothing
        /// here schedules a later check.
        /// </summary>
        public static bool LetUserSelectRemindLater { get; set; }

        public static RemindLaterFormat RemindLaterTimeSpan { get; set; } = RemindLaterFormat.Minutes;

        public static int RemindLaterAt { get; set; }

        /// <summary>
        /// When true, a failed check or download is written to the trace listeners.
        /// </summary>
        public static bool ReportErrors { get; set; }

        /// <summary>
        /// Raised once per Start with the result, or with null when the check failed (fetch,
        /// parse or version error).
        /// </summary>
        public static event Action<UpdateInfoEventArgs> CheckForUpdateEvent;

        /// <summary>
        /// Raised with the fetched text before CheckForUpdateEvent. The handler must set UpdateInfo.
        /// </summary>
        public static event Action<ParseUpdateInfoEventArgs> ParseUpdateInfoEvent;

        /// <summary>
        /// The result of the last successful check; DownloadUpdate downloads its DownloadURL.
        /// </summary>
        private static UpdateInfoEventArgs _lastUpdateInfo;

        /// <summary>
        /// Returns at once. The url is fetched on a worker thread; both events are then raised on
        /// the caller's SynchronizationContext (the UI thread in a WPF program), or on the worker
        /// thread when the caller has none.
        /// </summary>
        public static void Start(string appCastUrl)
        {
            SynchronizationContext context = SynchronizationContext.Current;

            Task.Run(() =>
            {
                string remoteData = null;
                Exception fetchError = null;
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        client.Encoding = Encoding.UTF8;
                        client.Headers[HttpRequestHeader.CacheControl] = "no-cache";
                        remoteData = client.DownloadString(appCastUrl);
                    }
                }
                catch (Exception e)
                {
                    fetchError = e;
                }

                if (context != null)
                {
                    context.Post(state => Complete(remoteData, fetchError), null);
                }
                else
                {
                    Complete(remoteData, fetchError);
                }
            });
        }

        private static void Complete(string remoteData, Exception fetchError)
        {
            UpdateInfoEventArgs result = null;
            if (fetchError != null)
            {
                Report("Update check failed: " + fetchError.Message);
            }
            else
            {
                try
                {
                    result = Parse(remoteData);
                }
                catch (Exception e)
                {
                    Report("Update information could not be read: " + e.Message);
                }
            }

            _lastUpdateInfo = result;
            CheckForUpdateEvent?.Invoke(result);
        }

        private static UpdateInfoEventArgs Parse(string remoteData)
        {
            ParseUpdateInfoEventArgs parseArgs = new ParseUpdateInfoEventArgs(remoteData);
            ParseUpdateInfoEvent?.Invoke(parseArgs);

            UpdateInfoEventArgs info = parseArgs.UpdateInfo;
            if (info == null)
            {
                throw new InvalidDataException("No update information was parsed.");
            }

            Version remote;
            if (!Version.TryParse((info.CurrentVersion ?? "").Trim(), out remote))
            {
                throw new InvalidDataException("Invalid version: " + info.CurrentVersion);
            }

            info.IsUpdateAvailable = Normalize(remote) > Normalize(InstalledVersion());
            return info;
        }

        /// <summary>
        /// The version of the running program (its entry assembly).
        /// </summary>
        private static Version InstalledVersion()
        {
            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return assembly.GetName().Version;
        }

        /// <summary>
        /// Fills missing parts with 0, so "1.2" equals "1.2.0.0".
        /// </summary>
        private static Version Normalize(Version v)
        {
            return new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
        }

        /// <summary>
        /// Downloads DownloadURL of the last check to a new temporary folder and starts the file.
        /// Blocks until the download ends. Returns false when there is nothing to download or the
        /// download or start fails.
        /// </summary>
        public static bool DownloadUpdate()
        {
            UpdateInfoEventArgs info = _lastUpdateInfo;
            if (info == null || string.IsNullOrWhiteSpace(info.DownloadURL))
            {
                Report("No update to download.");
                return false;
            }

            try
            {
                Uri uri = new Uri(info.DownloadURL);
                string fileName = Path.GetFileName(Uri.UnescapeDataString(uri.AbsolutePath));
                if (string.IsNullOrWhiteSpace(fileName) || fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    fileName = "update.exe";
                }

                string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Directory.CreateDirectory(folder);
                string filePath = Path.Combine(folder, fileName);

                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(uri, filePath);
                }

                Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
                return true;
            }
            catch (Exception e)
            {
                Report("Update download failed: " + e.Message);
                return false;
            }
        }

        private static void Report(string message)
        {
            if (ReportErrors)
            {
                Trace.TraceError(message);
            }
        }
    }
}
