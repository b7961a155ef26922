using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;

namespace BELBELIO.Common
{
    public static class WindowUtils
    {
        const string runKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        const string runName = "OnlyQuareLin";

        /// <summary>
        /// Starts this program when the user signs in to Windows, or stops doing so.
        /// </summary>
        public static void setAutoStart(bool enable)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(runKey))
            {
                if (enable)
                    key.SetValue(runName, "\"" + System.Reflection.Assembly.GetEntryAssembly().Location + "\"");
                else
                    key.DeleteValue(runName, false);
            }
        }

        /// <summary>
        /// Whether a window of type T is open, with the given name unless name is empty.
        /// </summary>
        public static bool IsWindowOpen<T>(string name = "") where T : Window
        {
            return Application.Current.Windows.OfType<T>().Any(w => string.IsNullOrEmpty(name) || w.Name == name);
        }

        public static bool IsOpen(Window window)
        {
            return Application.Current.Windows.OfType<Window>().Contains(window);
        }
    }

    public static class WPFExtensions
    {
        class Win32Window : System.Windows.Forms.IWin32Window
        {
            public System.IntPtr Handle { get; set; }
        }

        public static System.Windows.Forms.IWin32Window GetIWin32Window(this Window window)
        {
            return new Win32Window { Handle = new WindowInteropHelper(window).Handle };
        }
    }
}
