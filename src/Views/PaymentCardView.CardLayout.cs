/*
 * Builds the payment card's visual tree in code, binding each label's text, each button's command
 * and several visibility flags by path to a PaymentCard. No binding names a source, so every path
 * resolves against the BindingContext that the child views inherit from this view; until that
 * context is a PaymentCard, the paths find nothing to show. The layout stacks a status row with
 * removal, the card detail lines, and a row of card actions.
 */
using Xamarin.Forms;

using EvroRa.Models;

namespace EvroRa.Views
{
    public partial class PaymentCardView : ContentView
    {
        #region layout

        /// <summary>
        /// Assigns Content outright, so a second call replaces the whole tree and its bindings with
        /// new ones.
        /// </summary>
        private void InitializeLayout()
        {
            var statusBadge = new Label();
            // Binds the CardStatus value itself, while the next label follows the DisplayName path
            // inside it.
            statusBadge.SetBinding(Label.TextProperty, nameof(PaymentCard.CardStatus));

            var statusLabel = new Label();
            statusLabel.SetBinding(Label.TextProperty, "CardStatus.DisplayName");

            var removeButton = new Button { Text = "Remove" };
            removeButton.SetBinding(IsVisibleProperty, nameof(PaymentCard.CanDelete));
            removeButton.SetBinding(Button.CommandProperty, nameof(PaymentCard.RemoveCardCommand));
            // The path "." passes the bound PaymentCard itself as the command parameter, so the
            // command receives the card this view shows.
            removeButton.SetBinding(Button.CommandParameterProperty, ".");

            var nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty, nameof(PaymentCard.CardNameAndStatus));

            var numberLabel = new Label();
            numberLabel.SetBinding(Label.TextProperty, nameof(PaymentCard.CardNumber));

            var expiryLabel = new Label();
            expiryLabel.SetBinding(Label.TextProperty, nameof(PaymentCard.CardExpiry));

            var mailDateLabel = new Label();
            mailDateLabel.SetBinding(Label.TextProperty, nameof(PaymentCard.MailDate));

            var pinDateLabel = new Label();
            pinDateLabel.SetBinding(Label.TextProperty, nameof(PaymentCard.PinGenerationDate));

            var actionsSeparator = new BoxView { HeightRequest = 1 };
            // Shares CanDoCardActions with actionsLayout, so the separator and the action row
            // appear and hide together.
            actionsSeparator.SetBinding(IsVisibleProperty, nameof(PaymentCard.CanDoCardActions));

            var replaceButton = new Button { Text = "Replace" };
            replaceButton.SetBinding(IsVisibleProperty, nameof(PaymentCard.CanReplace));
            replaceButton.SetBinding(Button.CommandProperty, nameof(PaymentCard.ReplaceCardCommand));
            replaceButton.SetBinding(Button.CommandParameterProperty, ".");

            var reportButton = new Button { Text = "Report missing" };
            reportButton.SetBinding(IsVisibleProperty, nameof(PaymentCard.CanReportMissing));
            reportButton.SetBinding(Button.CommandProperty, nameof(PaymentCard.ReportCardCommand));
            reportButton.SetBinding(Button.CommandParameterProperty, ".");

            var activateButton = new Button { Text = "Activate" };
            activateButton.SetBinding(Button.CommandProperty, nameof(PaymentCard.ActivateCommand));
            activateButton.SetBinding(IsVisibleProperty, nameof(PaymentCard.CanActivate));

            var actionsLayout = new StackLayout
            {
                Children = { replaceButton, reportButton, activateButton }
            };
            // A hidden parent hides its children, so each button here shows only when its own flag
            // and CanDoCardActions are both true; for example, CanReplace true with
            // CanDoCardActions false keeps Replace hidden.
            actionsLayout.SetBinding(IsVisibleProperty, nameof(PaymentCard.CanDoCardActions));

            Content = new StackLayout
            {
                Children =
                {
                    new StackLayout
                    {
                        // Puts the status badge, status text and Remove button side by side in one
                        // row above the stacked detail lines.
                        Orientation = StackOrientation.Horizontal,
                        Children = { statusBadge, statusLabel, removeButton }
                    },
                    nameLabel,
                    numberLabel,
                    expiryLabel,
                    mailDateLabel,
                    pinDateLabel,
                    actionsSeparator,
                    actionsLayout
                }
            };
        }

        #endregion
    }
}
