/*
 * Backup user authentication window. Its view model holds the entered auth number, a notUseSMSAuth
 * flag with change notification, and three commands for requesting a number, checking it and
 * cancelling. The window builds its view model as DataContext right after InitializeComponent, and
 * the view model creates all commands in its constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BELBELIO.Common;
using BELBELIO.Net;

namespace QuareLin {
    /// <summary>
    /// BackupUserAuthView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BackupUserAuthView : BaseWindow {
        public BackupUserAuthView() {
            InitializeComponent();
            this.DataContext = new BackupUserAuthViewViewModel();
        }

      
    }

    class BackupUserAuthViewViewModel : ViewModelBase {

        public bool _notUseSMSAuth = false;
        public RelayCommand requestAuthNumberCommand { get; set; }
        public RelayCommand CheckCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }

        public bool notUseSMSAuth {
            get {
                return _notUseSMSAuth;
            }
            set {
                _notUseSMSAuth = value;
                // Only notUseSMSAuth raises PropertyChanged. txtAuthNumber is a plain
                // auto-property, so code that assigns it will not refresh a bound control.
                this.NotifyPropertyChanged("notUseSMSAuth");

            }
        }

        public String txtAuthNumber { get; set; }

        public BackupUserAuthViewViewModel() {
            CheckCommand = new RelayCommand(DoAuthNumberCheck);
            CancelCommand = new RelayCommand(DoCancel);
            requestAuthNumberCommand = new RelayCommand(DoRequestAuthNumber);
        }

        private void DoAuthNumberCheck(object obj) {
           
        }

        private void DoCancel(object obj) {
          
        }

        private void DoRequestAuthNumber(object obj) {
            
        }

    }

}
