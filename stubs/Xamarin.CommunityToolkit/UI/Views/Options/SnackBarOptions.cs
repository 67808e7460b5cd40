// Stand-in for Xamarin.CommunityToolkit's snackbar options (SnackBarOptions, MessageOptions): what
// a snackbar says, how it looks and how long it stays.
using System;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    /// <summary>The text of a snackbar.</summary>
    public class MessageOptions
    {
        /// <summary>The text shown.</summary>
        public string Message { get; set; }

        /// <summary>The text colour.</summary>
        public Color Foreground { get; set; } = Color.Default;
    }

    /// <summary>A snackbar: its message, look and duration.</summary>
    public class SnackBarOptions
    {
        /// <summary>The message and its colour.</summary>
        public MessageOptions MessageOptions { get; set; } = new MessageOptions();

        /// <summary>The corners' radius.</summary>
        public CornerRadius CornerRadius { get; set; }

        /// <summary>How long the snackbar stays (default 3 s).</summary>
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(3);

        /// <summary>The background colour.</summary>
        public Color BackgroundColor { get; set; } = Color.Default;
    }
}
