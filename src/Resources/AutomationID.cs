/*
 * Holds a fixed catalogue of string identifiers as public static readonly fields of one static
 * class, so other code can refer to a shared name instead of repeating a literal. Almost every
 * value is the same text as its field name: AutomationID.SaveButton yields "SaveButton". Two
 * fields stored elsewhere break that pattern and are noted where they appear. The regions only
 * fold the source in an editor and change nothing at run time. No state here changes: the static
 * initializer assigns each field once, and strings cannot be altered.
 */
namespace EvroRa.Resources
{
	/// <summary>
	/// Static readonly rather than const, so callers read each value at run time instead of
	/// compiling a copy into their own assembly. The cost is that these fields cannot serve as
	/// switch case labels or attribute arguments, because those need compile-time constants.
	/// </summary>
	public static class AutomationID
	{
		#region Common
		/// <summary>
		/// Values in this group carry no screen prefix. If one identifier is placed on controls of
		/// several screens, a lookup by the string alone cannot tell those controls apart.
		/// </summary>
		public static readonly string SaveButton = "SaveButton";
		public static readonly string ConfirmButton = "ConfirmButton";
		public static readonly string AddButton = "AddButton";
		public static readonly string ContinueButton = "ContinueButton";
		public static readonly string DoneButton = "DoneButton";
		public static readonly string SubmitButton = "SubmitButton";
		public static readonly string ApplyButton = "ApplyButton";
		public static readonly string AcceptButton = "AcceptButton";
		/// <summary>
		/// SignInRegisterButton is a separate value from SignInButton and RegisterButton in the
		/// Login region. Matching on one string never matches the other two.
		/// </summary>
		public static readonly string SignInRegisterButton = "SignInRegisterButton";
		public static readonly string CancelButton = "CancelButton";
		public static readonly string DeleteButton = "DeleteButton";
		public static readonly string CloseButton = "CloseButton";
		public static readonly string LoadMoreButton = "LoadMoreButton";
		public static readonly string FilterButton = "FilterButton";
		public static readonly string SearchButton = "SearchButton";
		public static readonly string SearchTextBox = "SearchTextBox";
		public static readonly string NextButton = "NextButton";
		public static readonly string PreviousButton = "PreviousButton";
		public static readonly string BackButton = "BackButton";

		/// <summary>
		/// Each value keeps the exact case of its field name, for example "ConfirmYesButton". A
		/// case-sensitive comparison against "confirmyesbutton" would not match.
		/// </summary>
		public static readonly string ConfirmPopUpMessage = "ConfirmPopUpMessage";
		public static readonly string ConfirmYesButton = "ConfirmYesButton";
		public static readonly string ConfirmNoButton = "ConfirmNoButton";
		public static readonly string ConfirmCancelButton = "ConfirmCancelButton";
		public static readonly string StatusPopUpTitle = "StatusPopUpTitle";
		public static readonly string StatusPopUpMessage = "StatusPopUpMessage";
		public static readonly string StatusOkButton = "StatusOkButton";
		public static readonly string PageTitle = "PageTitle";
		public static readonly string PageMessage = "PageMessage";
		#endregion
		#region FeedBack
		/// <summary>
		/// This is the first of two regions labelled FeedBack. The second holds only CallButton
		/// further down, and the split has no effect on any value.
		/// </summary>
		public static readonly string SendUsFeedBackButton = "SendUsFeedBackButton";
		public static readonly string FeedBackMessage1Text = "FeedBackMessage1Text";
		public static readonly string FeedBackMessage2Text = "FeedBackMessage2Text";
		public static readonly string CallFeedBackLink = "CallFeedBackLink";
		public static readonly string FeedBackCategoryDropDown = "FeedBackCategoryDropDown";
		public static readonly string CommentsTextBox = "CommentsTextBox";
		#endregion
		#region Login
		/// <summary>
		/// Every value in this region ends in a control-type suffix (TextBox, Button or Link) that
		/// is part of the string itself. "UserNameTextBox" therefore stays distinct from
		/// "UserNameText" in the SecuritySettings region.
		/// </summary>
		public static readonly string UserNameTextBox = "UserNameTextBox";
		public static readonly string PasswordTextBox = "PasswordTextBox";
		public static readonly string SignInButton = "SignInButton";
		public static readonly string RegisterButton = "RegisterButton";
		public static readonly string ForgotUserNameLink = "ForgotUserNameLink";
		public static readonly string ForgotPasswordLink = "ForgotPasswordLink";
		public static readonly string SecurityQuestionTextBox = "SecurityQuestionTextBox";
		public static readonly string MenuButton = "MenuButton";
		#endregion
		#region ClaimSubmission
		/// <summary>
		/// Several stems here reappear in the ClaimStatus region with a different suffix, such as
		/// DescriptionTextBox here and DescriptionText there. Because the suffix is stored in the
		/// value, the two strings never collide.
		/// </summary>
		public static readonly string AccountsList = "AccountsList";
		public static readonly string PayProviderButton = "PayProviderButton";
		public static readonly string ReimburseMyselfButton = "ReimburseMyselfButton";
		/// <summary>
		/// ClaimDate has no control-type suffix. Its value is exactly "ClaimDate", and
		/// "ClaimDateText" below is a separate field.
		/// </summary>
		public static readonly string ClaimDate = "ClaimDate";
		public static readonly string ProviderTextBox = "ProviderTextBox";
		public static readonly string ProviderEmailAddress = "ProviderEmailAddress";
		public static readonly string ClaimAmountTextBox = "ClaimAmountTextBox";
		public static readonly string ServiceForDropDown = "ServiceForDropDown";
		public static readonly string ServiceCategoryDropDown = "ServiceCategoryDropDown";
		public static readonly string ServiceTypeDropDown = "ServiceTypeDropDown";
		public static readonly string DescriptionTextBox = "DescriptionTextBox";
		public static readonly string AccountInvoiceNoTextBox = "AccountInvoiceNoTextBox";
		public static readonly string MemoTextBox = "MemoTextBox";
		public static readonly string ItemList = "ItemList";
		public static readonly string ItemListName = "ItemListName";
		public static readonly string DependantsList = "DependantsList";
		public static readonly string ServiceCategoryList = "ServiceCategoryList";
		public static readonly string ServiceTypeList = "ServiceTypeList";

		#endregion
		#region ClaimStatus
		/// <summary>
		/// Every field in this region stores its own name, with the suffix Text or List, so each is
		/// distinct from its input-side counterpart in ClaimSubmission.
		/// </summary>
		public static readonly string ClaimDateText = "ClaimDateText";
		public static readonly string ClaimStatusText = "ClaimStatusText";
		public static readonly string DrarorexClaimStatusText = "DrarorexClaimStatusText";
		public static readonly string ClaimSubmittedDateText = "ClaimSubmittedDateText";
		public static readonly string ClaimIdText = "ClaimIdText";
		public static readonly string VendorText = "VendorText";
		public static readonly string ProviderText = "ProviderText";
		public static readonly string VendorProviderHeaderText = "VendorProviderHeaderText";
		public static readonly string VendorProviderText = "VendorProviderText";
		public static readonly string ClaimAmountText = "ClaimAmountText";
		public static readonly string ClaimPaidAmountText = "ClaimPaidAmountText";
		public static readonly string ClaimNotPaidAmountText = "ClaimNotPaidAmountText";
		public static readonly string ClaimNameList = "ClaimNameList";
		public static readonly string ServiceForText = "ServiceForText";
		public static readonly string ServiceCategoryText = "ServiceCategoryText";
		public static readonly string ServiceTypeText = "ServiceTypeText";
		public static readonly string DescriptionText = "DescriptionText";
		public static readonly string AccountInvoiceNoText = "AccountInvoiceNoText";
		public static readonly string MemoText = "MemoText";
		#endregion
		#region FeatureFlags
		/// <summary>
		/// Nothing in these fields refers to the FeatureFlagManager or the Features values it
		/// checks. Despite the region label, these are plain identifiers like the rest.
		/// </summary>
		public static readonly string PrivacyPolicyLink = "PrivacyPolicyLink";
		public static readonly string TermsOfUseLink = "TermsOfUseLink";
		public static readonly string HomeButton = "HomeButton";
		public static readonly string ClaimNoLink = "ClaimNoLink";
        #endregion

        /// <summary>
        /// These seven fields sit between regions and belong to none. That affects only editor
        /// folding, not the values.
        /// </summary>
        public static readonly string AddDocumentButton = "AddDocumentButton";
        public static readonly string TakePhotoButton = "TakePhotoButton";
        public static readonly string PickPhotoButton = "PickPhotoButton";
        public static readonly string DocumentsButton = "DocumentsButton";
        public static readonly string DocumentCountText = "DocumentCountText";
        public static readonly string DocumentList = "DocumentList";
        public static readonly string DocumentName = "DocumentName";

        #region PAMyCard - eCertify
        /// <summary>
        /// The capital E in the two ECertify values is part of the string. A lookup has to
        /// reproduce that casing.
        /// </summary>
        public static readonly string ViewDocumentsButton = "ViewDocumentsButton";
        public static readonly string ECertifySummaryText = "ECertifySummaryText";
        public static readonly string ECertifyButton = "ECertifyButton";
        #endregion

        #region SecuritySettings
        /// <summary>
        /// Address fields mostly follow the name-equals-value pattern, but see ZipCodeTextBox
        /// below.
        /// </summary>
        public static readonly string PayeeNameTextBox = "PayeeNameTextBox";
        public static readonly string AddressLine1TextBox = "AddressLine1TextBox";
        public static readonly string AddressLine2TextBox = "AddressLine2TextBox";
        public static readonly string CityTextBox = "CityTextBox";
        public static readonly string StateDropDown = "StateDropDown";
        /// <summary>
        /// The stored value is "ZipCode", without the TextBox suffix in the field name. Anything
        /// matching on the string has to use "ZipCode", and changing the value changes what every
        /// user of this field receives.
        /// </summary>
        public static readonly string ZipCodeTextBox = "ZipCode";

        public static readonly string FirstNameTextBox = "FirstNameTextBox";
        public static readonly string LastNameTextBox = "LastNameTextBox";
        public static readonly string GenderDropDown = "GenderDropDown";
        public static readonly string GenderOptions = "GenderOptions";
        public static readonly string DateOfBirthTextBox = "DateOfBirthTextBox";
        /// <summary>
        /// Only the identifier is stored here. No personal value such as a number or a date passes
        /// through this class.
        /// </summary>
        public static readonly string SSNTextBox = "SSNTextBox";
        public static readonly string SignersNameTextBox = "SignersNameTextBox";
        public static readonly string RelationShipDropDown = "RelationShipDropDown";
        public static readonly string RelationShipOptions = "RelationShipOptions";
        public static readonly string NameText = "NameText";
        public static readonly string MobileNumberText = "MobileNumberText";
        public static readonly string EmailAddressText = "EmailAddressText";
        public static readonly string EditButton = "EditButton";
        public static readonly string MobileNumberTextBox = "MobileNumberTextBox";
        public static readonly string EmailAddressTextBox = "EmailAddressTextBox";
        public static readonly string SaveChangesButton = "SaveChangesButton";

        public static readonly string UpdateSecuritySettingsButton = "UpdateSecuritySettingsButton";
        public static readonly string UserNameText = "UserNameText";
        public static readonly string EditPasswordButton = "EditPasswordButton";
        public static readonly string EditEmailButton = "EditEmailButton";
        public static readonly string AccountVerificationText = "AccountVerificationText";
        public static readonly string SecurityQuestion1Text = "SecurityQuestion1Text";
        public static readonly string SecurityQuestion2Text = "SecurityQuestion2Text";
        public static readonly string SecurityQuestion3Text = "SecurityQuestion3Text";
        public static readonly string EditVerificationMethodButton = "EditVerificationMethodButton";

        public static readonly string CurrentPasswordTextBox = "CurrentPasswordTextBox";
        public static readonly string NewPasswordTextBox = "NewPasswordTextBox";
        /// <summary>
        /// ConfirmPasswordText ends in Text even though it sits among TextBox fields. The stored
        /// value follows the field name exactly.
        /// </summary>
        public static readonly string ConfirmPasswordText = "ConfirmPasswordText";
        public static readonly string ConfirmationTypeDropDown = "ConfirmationTypeDropDown";
        /// <summary>
        /// Question1 to Question3 each come as a DropDown and TextBox pair with matching numbers.
        /// They are separate from the SecurityQuestion1Text to SecurityQuestion3Text fields above.
        /// </summary>
        public static readonly string Question1DropDown = "Question1DropDown";
        public static readonly string Question1TextBox = "Question1TextBox";
        public static readonly string Question2DropDown = "Question2DropDown";
        public static readonly string Question2TextBox = "Question2TextBox";
        public static readonly string Question3DropDown = "Question3DropDown";
        public static readonly string Question3TextBox = "Question3TextBox";
        public static readonly string DeleteAccountButton = "DeleteAccountButton";
        #endregion

        #region Receipts
        /// <summary>
        /// The underscore in ReceiptA_ZLink is part of both the field name and its value.
        /// </summary>
        public static readonly string ReceiptA_ZLink = "ReceiptA_ZLink";
        public static readonly string ReceiptDateAddedLink = "ReceiptDateAddedLink";
        public static readonly string ReceiptDateCategoryLink = "ReceiptDateCategoryLink";
        public static readonly string ReceiptDateClaimsLink = "ReceiptDateClaimsLink";
        public static readonly string ReceiptListViewButton = "ReceiptListViewButton";
        public static readonly string ReceiptGridViewButton = "ReceiptGridViewButton";

        /// <summary>
        /// These receipt values all begin with "Receipt", which keeps them distinct from similar
        /// stems such as DocumentList and DocumentName above.
        /// </summary>
        public static readonly string ReceiptList = "ReceiptList";
        public static readonly string ReceiptNameText = "ReceiptNameText";
        public static readonly string ReceiptDateTimeText = "ReceiptDateTimeText";
        public static readonly string ReceiptDetailsText = "ReceiptDetailsText";
        public static readonly string ReceiptFileTypeText = "ReceiptFileTypeText";
        public static readonly string ReceiptFileText = "ReceiptFileText";
        public static readonly string ReceiptCategoryText = "ReceiptCategoryText";

        public static readonly string AttachToClaimButton = "AttachToClaimButton";
        public static readonly string ScanButton = "ScanButton";
        #endregion

        #region Eligibility
        public static readonly string EligibilityList = "EligibilityList";
        public static readonly string AccountsOnCardText = "AccountsOnCardText";
        public static readonly string AddCardholderButton = "AddCardholderButton";
        #endregion

        #region My Cards
        public static readonly string CardList = "CardList";
        public static readonly string CardStatusText = "CardStatusText";
        public static readonly string CardNameText = "CardNameText";
        public static readonly string CardNumberText = "CardNumberText";
        public static readonly string CardExpirationDateText = "CardExpirationDateText";
        public static readonly string CardMailingDateText = "CardMailingDateText";
        public static readonly string PINGenerationDateText = "PINGenerationDateText";
        public static readonly string ReplaceCardLink = "ReplaceCardLink";
        public static readonly string ReportCardMissingLink = "ReportCardMissingLink";
        public static readonly string ReplaceCardDetailsText = "ReplaceCardDetailsText";
        public static readonly string ReplaceCardCostText = "ReplaceCardCostText";
        /// <summary>
        /// CardReportNoLink stores "CardRportNoLink", which differs from the field name. Any lookup
        /// by string must use the stored spelling.
        /// </summary>
        public static readonly string CardReportNoLink = "CardRportNoLink";
        public static readonly string CustomerServicePhoneNoLink = "CustomerServicePhoneNoLink";
        public static readonly string ActivateCardButton = "ActivateCardButton";
        #endregion

        #region FeedBack
        /// <summary>
        /// This second FeedBack region adds CallButton. It is a separate string from
        /// CallFeedBackLink in the first FeedBack region.
        /// </summary>
        public static readonly string CallButton = "CallButton";
        #endregion

        #region Activity
        public static readonly string FromDateLink = "FromDateLink";
        public static readonly string ToDateLink = "ToDateLink";
        public static readonly string AccountDropDown = "AccountDropDown";
        /// <summary>
        /// SetFocusToDate is the only value in this region without a control-type suffix. It is
        /// still a plain string like the others.
        /// </summary>
        public static readonly string SetFocusToDate = "SetFocusToDate";
        #endregion
    }
}
