using System.Threading.Tasks;

namespace EvroRa.ViewModel.Shared
{
    /// <summary>
    /// The dialogs of the page a view model is shown on.
    /// </summary>
    public interface IPage
    {
        /// <summary>
        /// Shows an action sheet; returns the text of the chosen button.
        /// </summary>
        Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons);

        /// <summary>
        /// Shows an alert with a single button.
        /// </summary>
        Task DisplayAlert(string title, string message, string cancel);

        /// <summary>
        /// Shows an alert with two buttons; returns true when accept was chosen.
        /// </summary>
        Task<bool> DisplayAlert(string title, string message, string accept, string cancel);
    }
}
