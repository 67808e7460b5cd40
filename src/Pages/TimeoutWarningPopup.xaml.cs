/*
 * Shows a popup with a title, a message and an mm:ss countdown that ticks once a second on a timer
 * thread. Label updates and the final logout are passed to the main thread. When the count reaches
 * zero or a button is pressed, the timer stops, all popups close and the optional callback gets
 * true for logout or false for staying logged in.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Timers;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeoutWarningPopup : PopupPage
    {
        private readonly Action<bool> _callback;
        private string _title;
        private string _message;
        private TimeSpan _countDownTime;
        private Timer _timer;
        
        public TimeoutWarningPopup(string title, string message, TimeSpan countDownTime, Action<bool> callback = null)
        {
            _countDownTime = countDownTime;
            _title = title;
            _message = message;
            _callback = callback;
            InitializeComponent();
        }

        protected override void OnParentSet()
        {
            titleLabel.Text = _title;
            messageLabel.Text = _message;
            // OnParentSet runs both when the popup is attached and when it is removed, so the old
            // timer is disposed first. The new timer only starts while Parent is set.
            _timer?.Dispose();
            _timer = new System.Timers.Timer { Interval = 1000 };
            _timer.Elapsed += OnTimedEvent;
            if (Parent != null)
            {
                _timer.Enabled = true;
                _timer.Start();
            }
            // The format drops hours, so a 1h05m countdown shows 05:00.
            timerLabel.Text = _countDownTime.ToString(@"mm\:ss");

            base.OnParentSet();
        }

        void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            // Example: from 00:10 the first tick shows 00:09. When the count hits zero, the logout
            // path runs instead of a label update.
            _countDownTime = _countDownTime.Subtract(TimeSpan.FromSeconds(1));

            if(_countDownTime.TotalSeconds <= 0)
            {
                ((Timer)sender).Stop();
                // A timeout counts as a logout, so the callback receives true.
                Device.BeginInvokeOnMainThread(() => LogoutButton_Clicked(this, null));
                return;
            }
            
            Device.BeginInvokeOnMainThread(() =>
            {
                timerLabel.Text = _countDownTime.ToString(@"mm\:ss");
            });
        }

        async void StayLoginButton_Clicked(object sender, EventArgs e)
        {
            _timer.Stop();
            // Errors from closing popups are swallowed so the callback still runs.
            try
            {
                await Navigation.PopAllPopupAsync();
            }
            catch
            { }
            _callback?.Invoke(false);
        }

        async void LogoutButton_Clicked(object sender, EventArgs e)
        {
            _timer.Stop();
            try
            {
                await Navigation.PopAllPopupAsync();
            }
            catch
            { }
            _callback?.Invoke(true);
        }
    }
}
