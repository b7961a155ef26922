/*
 * Opens the settings dialog modally, passing the chosen tab and an optional login view model to
 * its view model before showing it.
 */
using System.Windows.Controls;
using System.Windows;

namespace QuareLin
{
    /// <summary>
    /// SettingWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SettingWindow : BaseWindow
    {
        public SettingWindow()
        {
            InitializeComponent();
            DataContext = new SettingWindowViewModel();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            
        }
        public static void OpenSettingWindow(LoginWindowViewModel loginModel = null,int selectedTab = 0)
        {
            SettingWindow settingWindow = new SettingWindow();
            var vm = (SettingWindowViewModel)settingWindow.DataContext;
            vm.SelectedTab = selectedTab;
            vm.loginModel = loginModel;
            // ShowDialog blocks until the window closes, so the view model has to be set up before
            // this call.
            settingWindow.ShowDialog();
        }
    }
}
