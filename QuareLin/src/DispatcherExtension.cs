/*
 * Runs an action on a dispatcher's thread: at once when already there, otherwise queued at
 * ContextIdle priority without waiting; a null dispatcher does nothing.
 */
using System;

using System.Windows.Threading;

namespace QuareLin
{
    public static class DispatcherExtension
    {
        public static void InvokeIfRequired(this Dispatcher dispatcher, Action action)
        {
            if(dispatcher == null)
            {
                return;
            }

            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action, DispatcherPriority.ContextIdle);
            }
        }
    }
}
