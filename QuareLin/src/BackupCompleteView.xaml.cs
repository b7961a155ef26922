/*
 * Shows a BackupCompleteViewViewModel in a window that closes on its button.
 */
using System.Windows;

namespace QuareLin
{
    public partial class BackupCompleteView : BaseWindow
    {
        public BackupCompleteView()
        {
            InitializeComponent();
            DataContext = new BackupCompleteViewViewModel();
        }

        public static void OpenBackupCompleteView()
        {
            // Shown modeless, so the caller goes on at once.
            new BackupCompleteView().Show();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
