// Stand-in for ZXing.Net.Mobile's scanner page (ZXing.Mobile): the camera screen that reads a
// barcode. While it is shown it is a pending request that the phone (stubs/Phone) answers with a
// scanned code (`scan CODE`), which raises OnScanResult.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZXing.Mobile
{
    /// <summary>
    /// The camera screen that reads a barcode. It is pending in <see cref="Pending"/> from the
    /// moment it is put on screen (given a parent by a push) until the phone scans a code
    /// (<see cref="Answer(string)"/>) or closes it (<see cref="Cancel"/> or back).
    /// </summary>
    public class ScannerPage : ContentPage
    {
        /// <summary>The kind of this request.</summary>
        public const string ScanKind = "scan";

        static readonly object Gate = new object();
        static readonly List<ScannerPage> PendingList = new List<ScannerPage>();

        readonly TaskCompletionSource<string> _tcs = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>A scanner screen.</summary>
        public ScannerPage()
        {
            Title = "Scan";
            Message = "Point the camera at a barcode.";
            Content = new Label
            {
                Text = Message,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
        }

        /// <summary>Raised with the text of the code read.</summary>
        public event EventHandler<string> OnScanResult;

        /// <summary>Scanner screens shown now, oldest first.</summary>
        public static IReadOnlyList<ScannerPage> Pending
        {
            get { lock (Gate) return PendingList.ToArray(); }
        }

        /// <summary>The scanner the phone's camera is serving, or null.</summary>
        public static ScannerPage Current => Pending.LastOrDefault();

        /// <summary>Raised (on the caller's thread) when a scanner screen is put on screen.</summary>
        public static event EventHandler<ScannerPage> RequestAdded;

        /// <summary>Always "scan".</summary>
        public string Kind => ScanKind;

        /// <summary>What the screen tells the user.</summary>
        public string Message { get; }

        /// <summary>No buttons: the camera waits for a code.</summary>
        public IReadOnlyList<string> Options { get; } = new string[0];

        /// <summary>True once a code was scanned or the scanner closed.</summary>
        public bool IsAnswered => _tcs.Task.IsCompleted;

        /// <summary>Completes with the code scanned, or null when the scanner closed without one.</summary>
        public Task<string> Task => _tcs.Task;

        /// <summary>The camera reads this code: raises <see cref="OnScanResult"/> with it.</summary>
        public void Answer(string code)
        {
            if (code == null) throw new ArgumentNullException(nameof(code));
            Close();
            _tcs.TrySetResult(code);
            OnScanResult?.Invoke(this, code);
        }

        /// <summary>The user leaves the scanner without a code: it is closed like the back button does.</summary>
        public void Cancel()
        {
            Close();
            _tcs.TrySetResult(null);

            var navigation = Navigation;
            if (navigation.ModalStack.LastOrDefault() == this)
            {
                navigation.PopModalAsync();
            }
            else if (navigation.NavigationStack.LastOrDefault() == this)
            {
                navigation.PopAsync();
            }
        }

        /// <inheritdoc />
        public override string ToString() => $"{Kind}: {Title} {Message}";

        /// <inheritdoc />
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent != null)
            {
                if (IsAnswered)
                {
                    return;
                }

                lock (Gate)
                {
                    if (PendingList.Contains(this))
                    {
                        return;
                    }

                    PendingList.Add(this);
                }

                RequestAdded?.Invoke(null, this);
            }
            else if (!IsAnswered)
            {
                // Taken off the screen without a code (back): the camera stops.
                lock (Gate) PendingList.Remove(this);
                _tcs.TrySetResult(null);
            }
        }

        void Close()
        {
            if (IsAnswered)
            {
                throw new InvalidOperationException("This scanner is already closed.");
            }

            lock (Gate) PendingList.Remove(this);
        }
    }
}
