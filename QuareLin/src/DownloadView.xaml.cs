/*
 * Keeps at most one download window open through a static reference and feeds download requests
 * into it. Each call to OpenDownloadView creates and shows the window only when none is open. It
 * then refreshes the view model's reload callback and window link and queues the given items, so
 * later calls add to the open window. Closing runs the view model's static handler, and after
 * close the owner is reactivated and the reference cleared.
 */
using QuareLin.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace QuareLin
{
    /// <summary>
    /// DownloadView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class DownloadView : BaseWindow
    {
        /// <summary>
        /// Shared by every caller; null means no download window is open.
        /// </summary>
        public static DownloadView view;
        public DownloadView()
        {
            InitializeComponent();
            DownloadViewModel vm = new DownloadViewModel();
            this.DataContext = vm;

            // Closing goes to a static handler on the view model, so it receives the window only
            // as the event sender.
            Closing += new CancelEventHandler(DownloadViewModel.OnClosingWindow);
            Closed += new EventHandler(OnWindowClosed);
        }
        public void OnWindowClosed(object sender, EventArgs e)
        {
            Owner.Activate();
            DataContext = null;
            // Clearing the static reference lets the next open create a new window; a close
            // request may already have cleared it, or a newer window may hold it.
            if (view == this)
                view = null;
        }
        public static void OpenDownloadView(Window parent, LocalDirectoryItem targetDirectory, RemoteItem item, Action<bool> action = null)
        {
            List<BELBELIOItem> items = new List<BELBELIOItem>();
            items.Add(item);
            OpenDownloadView(parent, targetDirectory, items, action);
        }

        public static void OpenDownloadView(Window parent, LocalDirectoryItem targetDirectory, List<BELBELIOItem> items, Action<bool> action = null)
        {
            bool isNew = false;
            if (DownloadView.view == null)
            {
                DownloadView.view = new DownloadView();
                DownloadView.view.Owner = parent;
                DownloadView.view.Show();
                isNew = true;
            }
            DownloadViewModel vm = ((DownloadViewModel)DownloadView.view.DataContext);
            vm.reloadHandler = action;
            vm.view = DownloadView.view;
            if (isNew)
            {
                // Subscribed only for a new window, so repeated opens of the same window do not
                // stack close handlers.
                vm.OnRequestClose += (view, e) => {
                    Application.Current.Dispatcher.InvokeIfRequired(() => {
                        try
                        {
                            (view as BaseWindow).Close();
                        }
                        catch (Exception)
                        {
                        }
                    });
                    DownloadView.view = null;
                };
            }
            vm.addDownloadFiles(targetDirectory, items);
        }
    }
}
