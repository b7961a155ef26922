/*
 * Shows a backup progress window that polls for progress on a background task and switches to the
 * completion window once a check reports completion. OpenBackupProgressView starts the polling
 * with the window as the one to close, then shows it.
 */
using BELBELIO.Common;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace QuareLin {
    /// <summary>
    /// BackupProgressView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BackupProgressView : BaseWindow {
      
        public BackupProgressView() {

            InitializeComponent();
            this.DataContext = new BackupProgressViewViewModel();
        }
        
        public static void OpenBackupProgressView() {

            
            var view = new BackupProgressView();
            (view.DataContext as BackupProgressViewViewModel).startCheckProgress(view);

            view.Show();
        }
    }

    internal class BackupProgressViewViewModel {

       
        private System.Timers.Timer checkTimer;

        public int backupProgress { get; set; }

        public BackupProgressViewViewModel() {
          
        }
        
        public void startCheckProgress(Window view) {
         

            // The loop runs on a task thread, so the final window switch goes through the
            // application dispatcher, because WPF windows may only be opened and closed on the UI
            // thread.
            var task = new Task(()=>  {

                var finished = false;

                while (finished == false)
                {
                    CheckProgress((bool completed) => {
                        if (completed)
                        {
                            finished = true;
                        }
                    });

                    // The sleep comes after the check. With CheckProgress reporting true at once,
                    // the loop ends after a single pass, so the completion window opens about one
                    // second after polling starts.
                    Thread.Sleep(1000);
                }

                Application.Current.Dispatcher.InvokeIfRequired(()=> {
                    BackupCompleteView.OpenBackupCompleteView();
                    view.Close();
                });

             
            });

            task.Start();
        }

        private void CheckProgress(Action<bool> callback) {
            callback?.Invoke(true);
        }

    }
}
