/*
 * Lets only one instance run: a named mutex decides whether the process continues or shuts down. A
 * continuing instance sets the log format and derives an application id from OS version and user
 * name onto the SharedObject singleton. While a protected marker value is absent or different, it
 * deletes stored login, session and setting values once and writes the marker. Unhandled
 * dispatcher exceptions are written to a timestamped file, shown, and end the process.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using QuareLin;

using BELBELIO.Common;
using BELBELIO.Net;
using Newtonsoft.Json;
using DeviceId;
using System.Security.Principal;

namespace QuareLin
{
    /// <summary>
    /// App.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class App : Application
    {
        private const string Guid = "7B09D08D-B4F4-4EFE-9912-5B1D5275ACD0";

        /// <summary>
        /// A named mutex is seen across processes, so a second copy of the app cannot take
        /// ownership while the first one holds it.
        /// </summary>
        private static readonly Mutex Mutex = new Mutex(true, "{" + Guid + "}");

        public App()
        {
            // A zero timeout returns at once: the owning process re-acquires the mutex, and a
            // later process gets false and shuts down.
            if (!Mutex.WaitOne(TimeSpan.Zero, true))
            {
                Application.Current.Shutdown();
                return;
            }

            Logging.LogFormat = " ${time} ${logLevel}  ${logMessage}";

            BELBELIO.Common.ShellAPI.RefreshTrayArea();

            var deviceId = new DeviceIdBuilder()
                .AddOsVersion()
                .AddUserName()
                .ToString();

            Logging.logMessage("device id = " + deviceId,LogLevel.WARN);

            SharedObject sharedObject= BELBELIO.Common.SharedObject.instance;
            // The device id must have at least 32 characters, or Substring throws; the application
            // id is its first 32 and last 16 characters joined by a comma.
            sharedObject.applicationId = string.Format("{0},{1}",deviceId.Substring(0,32),  deviceId.Substring(deviceId.Length - 16) );

            string applicationName = sharedObject.GetProtectedString("APPLICAITON_NAME", "");
            // Runs when the marker is missing or differs; writing the marker at the end keeps the
            // reset from repeating on later starts.
            if(applicationName == null || applicationName.Length == 0 || applicationName != "OnlyQuareLin")
            {
                sharedObject.DeleteValue("LAST_LOGIN_USER_ID");
                sharedObject.DeleteValue("LAST_LOGIN_USER_INFO");
                sharedObject.DeleteValue("SESSION_INFO");
                sharedObject.DeleteValue("SETTING_REPEAT_REQUESTS_SECONDS");

                sharedObject.DeleteValue("SETTING_FAVORITE_IDS");
                sharedObject.DeleteValue("SETTING_DEFAULT_HOME_DIRECTORY");
                sharedObject.DeleteValue("SETTING_USE_DEFAULT_HOME_DIRECTORY");
                sharedObject.DeleteValue("SETTING_USE_FIREWALL");
                sharedObject.DeleteValue("SETTING_CHECK_PASSWORD_ACTIVATE");
                sharedObject.DeleteValue("SETTING_MOVE_TRAY_AFTER_LOGIN");
                sharedObject.DeleteValue("SETTING_SHOW_LOGIN_WINDOW");
                sharedObject.DeleteValue("SETTING_USE_AUTO_LOGIN");
                sharedObject.DeleteValue("SETTING_SAVE_USER_ID");
                sharedObject.DeleteValue("localListDisplayType");

                WindowUtils.setAutoStart(false);
                sharedObject.SetProtectedString("APPLICAITON_NAME", "OnlyQuareLin");

            }
        }

        public static bool IsRunningAsAdministrator()
        {
            // Get current Windows user
            var windowsIdentity = WindowsIdentity.GetCurrent();

            // Get current Windows user principal
            var windowsPrincipal = new WindowsPrincipal(windowsIdentity);

            // Return TRUE if user is in role "Administrator"
            return windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Written to the current working directory; names resolve to the second, so two
            // crashes in one second share a file.
            string filename = $@".\exception_{DateTime.Now.ToString("yyyyMMddHHmmss")}.txt";
            using (System.IO.StreamWriter writer = new System.IO.StreamWriter(filename))
            {
                writer.WriteLine("app.xmal.cs : \n" + e.Exception);
            }

            MessageBox.Show($"실행 중 오류가 발생했습니다.[{filename}]"); 
            e.Handled = true;//stop paranting from grabbing the event
            System.Environment.Exit(0);//and drop through to exit the app 
        }
    }
}
