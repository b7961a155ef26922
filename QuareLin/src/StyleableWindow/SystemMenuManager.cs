/*
 * Shows a window's system menu at a given point and runs the chosen command. TrackPopupMenuEx
 * returns the selection instead of sending it, and the command is then posted to the window as
 * WM_SYSCOMMAND.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace QuareLin.StyleableWindow
{
    public static class SystemMenuManager
    {
        public static void ShowMenu(Window targetWindow, Point menuLocation)
        {
            // TPM_RETURNCMD makes TrackPopupMenuEx return the chosen command id instead of
            // notifying the window itself.
            const uint TPM_RETURNCMD = 0x100;
            const uint TPM_LEFTBUTTON = 0x0;
            const uint WM_SYSCOMMAND = 0x112;

            if (targetWindow == null)
            {
                throw new ArgumentNullException("TargetWindow is null.");
            }

            int x, y;
            try
            {
                // Convert.ToInt32 rounds to the nearest integer. Values outside the Int32 range
                // fall back to the origin (0, 0).
                x = Convert.ToInt32(menuLocation.X);
                y = Convert.ToInt32(menuLocation.Y);
            }
            catch (OverflowException)
            {
                x = 0;
                y = 0;
            }

            IntPtr windowHandle = new WindowInteropHelper(targetWindow).Handle;
            IntPtr systemMenu = NativeMethods.GetSystemMenu(windowHandle, false);
            int command = NativeMethods.TrackPopupMenuEx(systemMenu, TPM_LEFTBUTTON | TPM_RETURNCMD, x, y, windowHandle, IntPtr.Zero);
            // A result of 0 means the menu was dismissed without a selection.
            if (command == 0)
            {
                return;
            }

            NativeMethods.PostMessage(windowHandle, WM_SYSCOMMAND, new IntPtr(command), IntPtr.Zero);
        }
    }
}
