// Stand-in for the Acr.UserDialogs config classes: the default button texts the app sets at
// start (App.InitDialogs) and the date prompt settings FiltersViewModel passes.
using System;

namespace Acr.UserDialogs
{
    /// <summary>Default texts for action sheets.</summary>
    public class ActionSheetConfig
    {
        /// <summary>Cancel button text used when a sheet is shown without one.</summary>
        public static string DefaultCancelText { get; set; } = "Cancel";
    }

    /// <summary>Default texts for alerts.</summary>
    public class AlertConfig
    {
        /// <summary>OK button text used when an alert is shown without one.</summary>
        public static string DefaultOkText { get; set; } = "Ok";
    }

    /// <summary>Default texts for confirm dialogs.</summary>
    public class ConfirmConfig
    {
        /// <summary>OK button text used when a confirm is shown without one.</summary>
        public static string DefaultOkText { get; set; } = "Ok";

        /// <summary>Cancel button text used when a confirm is shown without one.</summary>
        public static string DefaultCancelText { get; set; } = "Cancel";
    }

    /// <summary>A date prompt: its title, the range the user may pick from and its buttons.</summary>
    public class DatePromptConfig
    {
        /// <summary>OK button text used when a prompt is shown without one.</summary>
        public static string DefaultOkText { get; set; } = "Ok";

        /// <summary>Cancel button text used when a prompt is shown without one.</summary>
        public static string DefaultCancelText { get; set; } = "Cancel";

        /// <summary>Title shown above the calendar.</summary>
        public string Title { get; set; }

        /// <summary>The date the calendar opens on; today (kept within the range) when null.</summary>
        public DateTime? SelectedDate { get; set; }

        /// <summary>Earliest date the user may pick.</summary>
        public DateTime? MinimumDate { get; set; }

        /// <summary>Latest date the user may pick.</summary>
        public DateTime? MaximumDate { get; set; }

        /// <summary>OK button text; DefaultOkText at the time the prompt is shown when null.</summary>
        public string OkText { get; set; }

        /// <summary>Cancel button text; DefaultCancelText at the time the prompt is shown when null.</summary>
        public string CancelText { get; set; }
    }

    /// <summary>Default texts for login prompts (set by the app; no login prompt is shown).</summary>
    public class LoginConfig
    {
        public static string DefaultOkText { get; set; } = "Ok";
        public static string DefaultCancelText { get; set; } = "Cancel";
    }

    /// <summary>Default texts for progress dialogs (set by the app).</summary>
    public class ProgressDialogConfig
    {
        public static string DefaultCancelText { get; set; } = "Cancel";
    }

    /// <summary>Default texts for text prompts (set by the app; no text prompt is shown).</summary>
    public class PromptConfig
    {
        public static string DefaultOkText { get; set; } = "Ok";
        public static string DefaultCancelText { get; set; } = "Cancel";
    }

    /// <summary>Default texts for time prompts (set by the app; no time prompt is shown).</summary>
    public class TimePromptConfig
    {
        public static string DefaultOkText { get; set; } = "Ok";
        public static string DefaultCancelText { get; set; } = "Cancel";
    }

    /// <summary>What a date prompt gave back: whether OK was pressed and the date picked.</summary>
    public class DatePromptResult
    {
        public DatePromptResult(bool ok, DateTime selectedDate)
        {
            Ok = ok;
            SelectedDate = selectedDate;
        }

        /// <summary>True when the user pressed OK.</summary>
        public bool Ok { get; }

        /// <summary>The date on the calendar when the prompt closed.</summary>
        public DateTime SelectedDate { get; }
    }
}
