using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace EvroRa.Helpers
{
    /// <summary>
    /// The app's way to the phone's dialogs (UserDialogs.Instance): alerts, confirms, action
    /// sheets, date prompts and the loading indicator.
    /// </summary>
    public static class Dialogs
    {
        /// <summary>
        /// True while the app is on screen. Dialogs and system prompts are only shown then; the
        /// platform sets it false when the app goes to the background and back to true on return.
        /// </summary>
        public static bool IsForeground { get; set; } = true;

        /// <summary>
        /// Shows an alert; completes when it is closed or the token cancels it.
        /// </summary>
        public static Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            return UserDialogs.Instance.AlertAsync(message, title, okText, cancelToken);
        }

        /// <summary>
        /// Asks the user to confirm; true when the OK button is pressed.
        /// </summary>
        public static Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            return UserDialogs.Instance.ConfirmAsync(message, title, okText, cancelText, cancelToken);
        }

        /// <summary>
        /// Offers a list of buttons; gives the text of the one chosen (the cancel text on cancel).
        /// </summary>
        public static Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            return UserDialogs.Instance.ActionSheetAsync(title, cancel, destructive, cancelToken, buttons);
        }

        /// <summary>
        /// Lets the user pick a date within the config's range.
        /// </summary>
        public static Task<DatePromptResult> DatePromptAsync(DatePromptConfig config, CancellationToken? cancelToken = null)
        {
            return UserDialogs.Instance.DatePromptAsync(config, cancelToken);
        }

        public static void ShowLoading()
        {
            UserDialogs.Instance.ShowLoading();
        }

        public static void HideLoading()
        {
            UserDialogs.Instance.HideLoading();
        }
    }
}
