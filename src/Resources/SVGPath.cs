/*
 * Holds the file names of the app's SVG icons as static read-only strings, so code can refer to an
 * icon through a field instead of repeating the name. Each value is a bare file name with no
 * folder path.
 */
namespace EvroRa.Resources
{
    public static class SVGPath
    {
        /// <summary>
        /// Static readonly fields are read at run time, unlike const values, which are copied into
        /// referencing code when it is compiled.
        /// </summary>
        public static readonly string AddIcon = "add.svg";
        public static readonly string SelectedIcon = "selected.svg";
        public static readonly string UnselectedIcon = "unselected.svg";
        /// <summary>
        /// PadLockIcon and LockIcon further down both name lock.svg, so the two fields show the
        /// same image.
        /// </summary>
        public static readonly string PadLockIcon = "lock.svg";
        public static readonly string HomeIcon = "home.svg";
        public static readonly string SearchIcon = "search.svg";
        public static readonly string FilterIcon = "filter.svg";
        public static readonly string BellIcon = "bell.svg";
        public static readonly string FeedbackIcon = "feedback.svg";
        public static readonly string BackIcon = "back.svg";
        public static readonly string CommentIcon = "comment.svg";
        public static readonly string PrivacyStatementIcon = "privacy-statement.svg";
        public static readonly string LogoutIcon = "log-out.svg";
        public static readonly string DirectDepositIcon = "direct-deposit.svg";
        /// <summary>
        /// Field names do not always match their files: this one maps to documents.svg, and several
        /// below, such as HSAContributionIcon and CommuterIcon, use unrelated file names.
        /// </summary>
        public static readonly string MyreceiptFolder = "documents.svg";
        public static readonly string HeartIcon = "heart.svg";
        public static readonly string HSABeneficiariesIcon = "hsa-beneficiaries.svg";
        public static readonly string InvestmentCenterIcon = "investment-center.svg";
        /// <summary>
        /// The field keeps the spelling BardCodeIcon while its file is bar-code.svg, so callers
        /// must use the field name exactly as written.
        /// </summary>
        public static readonly string BardCodeIcon = "bar-code.svg";
        public static readonly string ProviderIcon = "provider.svg";
        public static readonly string TransactionsIcon = "transactions.svg";
        public static readonly string ClaimsIcon = "claim-status.svg";
        public static readonly string CoverageIcon = "coverage.svg";
        public static readonly string HSAContributionIcon = "wallet.svg";
        public static readonly string CommuterIcon = "steering-wheel.svg";
        public static readonly string LeftArrowIcon = "prev.svg";
        public static readonly string RightArrowIcon = "next.svg";
        public static readonly string CheckIcon = "check.svg";
        public static readonly string CancelIcon = "cross.svg";
        public static readonly string LockIcon = "lock.svg";
        public static readonly string LockCircleIcon = "lock-circle.svg";
        public static readonly string CheckCircleIcon = "check-circle.svg";
        public static readonly string ChatIcon = "chat.svg";
        public static readonly string GridIcon = "grid.svg";
        public static readonly string ListIcon = "list.svg";
        public static readonly string ShareIcon = "share.svg";
        public static readonly string EditIcon = "edit.svg";
        public static readonly string TrashIcon = "trash.svg";
        public static readonly string SaveMoneyIcon = "save-money.svg";
        public static readonly string WarningSign = "warning-sign.svg";
        /// <summary>
        /// The only value here that joins words with an underscore; the others use hyphens, so the
        /// name must match the asset exactly.
        /// </summary>
        public static readonly string FolderOpen = "folder_open.svg";

        // action strings
        public static readonly string DecideIcon = "decide.svg";
        /// <summary>
        /// These four, together with DecideIcon above, make up the five action icons.
        /// </summary>
        public static readonly string ManageIcon = "manage.svg";
        public static readonly string OptimizeIcon = "optimize.svg";
        public static readonly string OpenIcon = "open.svg";
        public static readonly string UseIcon = "use.svg";
    }
}
