/*
 * Animates a looping progress value: a dispatcher timer started in the constructor advances Value
 * on each tick, and the window is its own DataContext, so each PropertyChanged notification
 * updates the bound view. The timer is stopped when the window closes, and again in the finalizer
 * if it is still set.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;

namespace QuareLin
{
    /// <summary>
    /// ProgressWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ProgressWindow : BaseWindow, INotifyPropertyChanged
    {
        private Double _Value;        
        DispatcherTimer _Timer;

        public double Value
        {
            get { return _Value; }
            set
            {
                _Value = value;
                OnPropertyChanged("Value");
            }
        }
        public ProgressWindow()
        {
            InitializeComponent();

            _Timer = new DispatcherTimer();
            _Timer.Interval = TimeSpan.FromMilliseconds(33);
            _Timer.Tick += Timer_Tick;
            _Timer.Start();
            // A running timer keeps the window alive through Tick, so it stops when the window closes.
            Closed += (sender, e) => _Timer.Stop();

            DataContext = this;
        }
        ~ProgressWindow()
        {
            if (_Timer != null)
            {
                _Timer.Stop();
                _Timer = null;
            }
        }

        void Timer_Tick(object sender, EventArgs e)
        {
            // Each 33 ms tick adds 1.65, so after 60 ticks Value is about 99 and the 61st tick
            // pushes it past 100, which wraps it to 0; one sweep takes about two seconds.
            var value = Value + 1.65;
            if (value > 100) value = 0;
            Value = value;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
