/*
 * Lists the outcomes a rating pop-up can return, including None.
 */
namespace EvroRa.Pages
{
    public enum RatingPopUpResult
    {
        None,
        OpenFeedback,
        OpenAppStore,
        DontShowAgain
    }
}
