// Stand-in for the phone's native dialog of Acr.UserDialogs (alert, confirm, action sheet, date
// picker, loading indicator): the dialog stays pending until the phone (stubs/Phone) answers it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    /// <summary>
    /// One dialog the app has opened and the phone must show: its kind, texts and buttons, and the
    /// task the app awaits. It sits in <see cref="UserDialogs.Pending"/> until one of the Answer
    /// methods or <see cref="Cancel"/> is called (or the app's cancellation token fires, or the app
    /// hides its loading indicator).
    /// </summary>
    public sealed class DialogRequest
    {
        /// <summary>Kind of an alert: one button, the app waits until it is closed.</summary>
        public const string AlertKind = "alert";
        /// <summary>Kind of a confirm: OK or Cancel, the app gets true or false.</summary>
        public const string ConfirmKind = "confirm";
        /// <summary>Kind of an action sheet: a list of options, the app gets the text chosen.</summary>
        public const string ActionSheetKind = "actionsheet";
        /// <summary>Kind of a date prompt: a calendar between MinimumDate and MaximumDate.</summary>
        public const string DateKind = "date";
        /// <summary>Kind of a loading indicator: not answered by the user, the app hides it.</summary>
        public const string LoadingKind = "loading";

        readonly TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        readonly List<string> _buttons;

        internal DialogRequest(string kind, string title, string message, string okText, string cancelText,
            string destructiveText = null, IEnumerable<string> buttons = null,
            DateTime? minimumDate = null, DateTime? maximumDate = null, DateTime? selectedDate = null)
        {
            Kind = kind;
            Title = title;
            Message = message;
            OkText = okText;
            CancelText = cancelText;
            DestructiveText = destructiveText;
            _buttons = buttons?.Where(b => b != null).ToList() ?? new List<string>();
            MinimumDate = minimumDate?.Date;
            MaximumDate = maximumDate?.Date;

            var options = new List<string>();
            if (OkText != null) options.Add(OkText);
            options.AddRange(_buttons);
            if (DestructiveText != null) options.Add(DestructiveText);
            if (CancelText != null) options.Add(CancelText);
            Options = options.AsReadOnly();

            var date = (selectedDate ?? DateTime.Today).Date;
            if (MaximumDate.HasValue && date > MaximumDate.Value) date = MaximumDate.Value;
            if (MinimumDate.HasValue && date < MinimumDate.Value) date = MinimumDate.Value;
            SelectedDate = date;
        }

        /// <summary>One of the *Kind constants: alert, confirm, actionsheet, date, loading.</summary>
        public string Kind { get; }

        /// <summary>The dialog's title (may be null or empty).</summary>
        public string Title { get; }

        /// <summary>The dialog's message (may be null).</summary>
        public string Message { get; }

        /// <summary>Every button the phone shows, in order: OK, the sheet's options, destructive, cancel.</summary>
        public IReadOnlyList<string> Options { get; }

        /// <summary>The OK button (alert, confirm, date prompt); null on action sheets and loading.</summary>
        public string OkText { get; }

        /// <summary>The Cancel button (confirm, action sheet, date prompt); null when there is none.</summary>
        public string CancelText { get; }

        /// <summary>The destructive option of an action sheet; null when there is none.</summary>
        public string DestructiveText { get; }

        /// <summary>Earliest date a date prompt accepts.</summary>
        public DateTime? MinimumDate { get; }

        /// <summary>Latest date a date prompt accepts.</summary>
        public DateTime? MaximumDate { get; }

        /// <summary>The date a date prompt shows (and gives back on OK).</summary>
        public DateTime SelectedDate { get; private set; }

        /// <summary>True once answered, cancelled or hidden.</summary>
        public bool IsAnswered => _tcs.Task.IsCompleted;

        /// <summary>After answering: true for OK (or a chosen sheet option), false for Cancel.</summary>
        public bool Ok { get; private set; }

        /// <summary>After answering: the text of the button chosen (null if cancelled without a Cancel button).</summary>
        public string Chosen { get; private set; }

        /// <summary>Completes when the dialog is closed; cancelled when the app's token cancels it.</summary>
        public Task Task => _tcs.Task;

        internal Task<bool> Completion => _tcs.Task;

        /// <summary>
        /// Presses the button with this text (exact match first, then ignoring case and surrounding
        /// spaces). On an action sheet this chooses an option.
        /// </summary>
        /// <exception cref="ArgumentException">No such button on this dialog.</exception>
        public void Answer(string optionText)
        {
            EnsureAnswerable();
            var text = Match(optionText);
            if (text == null)
            {
                throw new ArgumentException($"This {Kind} has no option \"{optionText}\"; its options are: {string.Join(", ", Options)}.", nameof(optionText));
            }

            if (Kind == ActionSheetKind)
            {
                Complete(text != CancelText || _buttons.Contains(text) || text == DestructiveText, text);
            }
            else if (text == OkText)
            {
                Complete(true, text);
            }
            else
            {
                Complete(false, text);
            }
        }

        /// <summary>
        /// Presses OK (true) or Cancel (false). An action sheet takes only false (its cancel): its
        /// options are chosen with <see cref="Answer(string)"/>.
        /// </summary>
        public void Answer(bool ok)
        {
            EnsureAnswerable();
            if (!ok)
            {
                Cancel();
                return;
            }

            if (Kind == ActionSheetKind)
            {
                throw new InvalidOperationException("An action sheet is answered by choosing one of its options: " + string.Join(", ", Options) + ".");
            }

            Complete(true, OkText);
        }

        /// <summary>Picks this date on a date prompt and presses OK.</summary>
        /// <exception cref="ArgumentOutOfRangeException">The date is outside MinimumDate..MaximumDate.</exception>
        public void Answer(DateTime date)
        {
            EnsureAnswerable();
            if (Kind != DateKind)
            {
                throw new InvalidOperationException($"A {Kind} does not take a date.");
            }

            date = date.Date;
            if ((MinimumDate.HasValue && date < MinimumDate.Value) || (MaximumDate.HasValue && date > MaximumDate.Value))
            {
                throw new ArgumentOutOfRangeException(nameof(date), date,
                    $"The date must be between {MinimumDate?.ToString("yyyy-MM-dd") ?? "any"} and {MaximumDate?.ToString("yyyy-MM-dd") ?? "any"}.");
            }

            SelectedDate = date;
            Complete(true, OkText);
        }

        /// <summary>
        /// Closes the dialog the way the back button or its Cancel button does: an alert just
        /// closes, a confirm gives false, an action sheet gives its cancel text, a date prompt is
        /// not OK.
        /// </summary>
        public void Cancel()
        {
            EnsureAnswerable();
            Complete(false, Kind == AlertKind ? OkText : CancelText);
        }

        /// <inheritdoc />
        public override string ToString()
            => $"{Kind}: {Title} {Message} [{string.Join(" | ", Options)}]";

        /// <summary>Closes the dialog from the app's side (HideLoading).</summary>
        internal void Close()
        {
            UserDialogs.Remove(this);
            _tcs.TrySetResult(false);
        }

        /// <summary>The app's cancellation token fired: the dialog closes and the awaited task is cancelled.</summary>
        internal void Abort(CancellationToken token)
        {
            UserDialogs.Remove(this);
            _tcs.TrySetCanceled(token);
        }

        void EnsureAnswerable()
        {
            if (IsAnswered)
            {
                throw new InvalidOperationException($"This {Kind} is already closed.");
            }

            if (Kind == LoadingKind)
            {
                throw new InvalidOperationException("A loading indicator is not answered: the app hides it when its work is done.");
            }
        }

        string Match(string text)
        {
            if (text == null) return null;
            var exact = Options.FirstOrDefault(o => string.Equals(o, text, StringComparison.Ordinal));
            return exact ?? Options.FirstOrDefault(o => string.Equals(o?.Trim(), text.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        void Complete(bool ok, string chosen)
        {
            Ok = ok;
            Chosen = chosen;
            UserDialogs.Remove(this);
            if (!_tcs.TrySetResult(ok))
            {
                throw new InvalidOperationException($"This {Kind} is already closed.");
            }
        }
    }
}
