/*
 * Backs a page that adds, edits or deletes one dependent of the signed-in user. The constructor
 * fills fixed gender and relationship choice lists. If the model passed in has an Id, it loads
 * that dependent's values and, when employer settings allow updates, binds Save to Edit and Delete
 * to a confirmed Delete; otherwise Save runs Add. Every save or delete goes through
 * ValidateAndRunCommandOnDependent, which shows the first failing check as an alert or else builds
 * a DependentDTO and hands it to a service call through HandleCommand. On success the service
 * reply is broadcast through MessagingCenter and the page is usually popped.
 */
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Helpers;
using EvroRa.Resources;
using EvroRa.Services;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    public class DependentViewModel : AppViewModel
    {
        private readonly IAccountService accountService;
        private readonly IDependentsService dependentsService;
        /// <summary>
        /// Id of an existing dependent, copied into every DTO built by GetModelAsDependent; null in
        /// add mode.
        /// </summary>
        private string _id;
        private string _firstName;
        private string _lastName;
        private ObservableCollection<string> _genderList;
        /// <summary>
        /// Index into GenderList; 0 is the placeholder entry, which validation rejects.
        /// </summary>
        private int _selectedIndexGender;
        private string _selectedGender;
        private bool _accessibilitySetFocus;
        private DateTime? _dateOfBirth;
        private string _birthDate;
        private ObservableCollection<string> _relationshipStatusList;
        private int _selectedIndex;
        private string _selectedRelationshipStatus;

        /// <summary>
        /// Earliest date the birth date picker offers: today's month and day in 1901 (February 28
        /// when today is February 29), taken once when the view model is built.
        /// </summary>
        public readonly DateTime MinimumDate = DateTime.Today.AddYears(1901 - DateTime.Today.Year);

        protected override PageName PageName => PageName.Dependent;

        public string FirstName
        {
            get { return _firstName; }
            set { SetProperty(ref _firstName, value, nameof(FirstName)); }
        }

        public string LastName
        {
            get { return _lastName; }
            set { SetProperty(ref _lastName, value, nameof(LastName)); }
        }

        public ObservableCollection<string> GenderList
        {
            get { return _genderList; }
            set { SetProperty(ref _genderList, value, nameof(GenderList)); }
        }

        public int SelectedIndexGender
        {
            get { return _selectedIndexGender; }
            set
            {
                SetProperty(ref _selectedIndexGender, value, nameof(SelectedIndexGender));
                // Keeps SelectedGender in step with the picker after the index is stored; an index
                // of -1 or one past the end makes ElementAt throw ArgumentOutOfRangeException.
                SelectedGender = _genderList.ElementAt(_selectedIndexGender);
            }
        }

        public string SelectedGender
        {
            get { return _selectedGender; }
            set { SetProperty(ref _selectedGender, value, nameof(SelectedGender)); }
        }

        /// <summary>
        /// Filled from the model's SSN when editing; GetModelAsDependent and validation read only
        /// UnmaskedSocialSecurityNumber.
        /// </summary>
        private string _socialSecurityNumber = "";
        public string SocialSecurityNumber
        {
            get { return _socialSecurityNumber; }
            set { SetProperty(ref _socialSecurityNumber, value, nameof(SocialSecurityNumber)); }
        }

        /// <summary>
        /// Starts as "" so the Replace call in GetModelAsDependent has a string to work on when
        /// nothing was entered.
        /// </summary>
        private string _unmaskedSecurityNumber = "";

        public string UnmaskedSocialSecurityNumber
        {
            get { return _unmaskedSecurityNumber; }
            set { SetProperty(ref _unmaskedSecurityNumber, value, nameof(UnmaskedSocialSecurityNumber)); }
        }

        public bool AccessibilitySetFocus
        {
            get { return _accessibilitySetFocus; }
            set { SetProperty(ref _accessibilitySetFocus, value, nameof(AccessibilitySetFocus)); }
        }

        public DateTime? DateOfBirth
        {
            get { return _dateOfBirth; }
            set
            {
                SetProperty(ref _dateOfBirth, value, nameof(DateOfBirth));
                // Mirrors the date as month/day/four-digit-year text, for example 3 July 2010
                // becomes "07/03/2010" under en-US. The '/' is replaced by the current culture's
                // date separator, and a null date gives null text.
                BirthDate = _dateOfBirth?.ToString("MM/dd/yyyy");
            }
        }

        public string BirthDate
        {
            get { return _birthDate; }
            set { SetProperty(ref _birthDate, value, nameof(BirthDate)); }
        }

        public ObservableCollection<string> RelationshipStatusList
        {
            get { return _relationshipStatusList; }
            set { SetProperty(ref _relationshipStatusList, value, nameof(RelationshipStatusList)); }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                SetProperty(ref _selectedIndex, value, nameof(SelectedIndex));
                // Same index-to-text sync as SelectedIndexGender, with the same range rule.
                SelectedRelationshipStatus = _relationshipStatusList.ElementAt(_selectedIndex);
            }
        }

        public string SelectedRelationshipStatus
        {
            get { return _selectedRelationshipStatus; }
            set { SetProperty(ref _selectedRelationshipStatus, value, nameof(SelectedRelationshipStatus)); }
        }

        /// <summary>
        /// The constructor assigns DeleteCommand only for an existing dependent when CanEdit is
        /// true.
        /// </summary>
        public bool CanDelete => DeleteCommand != null;

        public bool CanEdit { get; private set; }

        public bool ReadOnly { get; private set; }

        public DependentViewModel(IAccountService accountService, IDependentsService dependentsService, DependentDTO model)
        {
            this.accountService = accountService;
            this.dependentsService = dependentsService;

            // ReadOnly is kept as the inverse of CanEdit so views can bind to either.
            CanEdit = !accountService.EmployerSettings.DisableDependentUpdates;

            ReadOnly = !CanEdit;

            // Order matters: entry 0 is the placeholder that validation treats as no choice, and
            // stored values are mapped back to an index by matching these localized strings.
            GenderList = new ObservableCollection<string>();

            GenderList.Add(Strings.GenderDefault);
            GenderList.Add(Strings.GenderMale);
            GenderList.Add(Strings.GenderFemale);
            GenderList.Add(Strings.GenderNeutral);

            RelationshipStatusList = new ObservableCollection<string>();
            RelationshipStatusList.Add(Strings.RelationshipStatusDefault);
            RelationshipStatusList.Add(Strings.RelationshipStatusSpouse);
            RelationshipStatusList.Add(Strings.RelationshipStatusChild);
            RelationshipStatusList.Add(Strings.RelationshipStatusOther);
            RelationshipStatusList.Add(Strings.RelationshipStatusParent);
            RelationshipStatusList.Add(Strings.RelationshipStatusGrandchild);

            CancelCommand = new RelayCommand(async () => { await Cancel(); });

            // A null model or a model without an Id puts the page in add mode.
            if (model != null && model.Id != null)
            {
                _id = model.Id;

                FirstName = model.FirstName;
                LastName = model.LastName;
                // The index setter below overwrites this with the matched list entry. A gender
                // that is null or not in the list gives IndexOf -1, which becomes 0, so
                // SelectedGender ends as the placeholder text and validation later asks for a
                // gender.
                SelectedGender = model.Gender;
                var tmpGenderIndex = model.Gender == null ? 0 : GenderList.IndexOf(model.Gender);
                SelectedIndexGender = tmpGenderIndex < 0 ? 0 : tmpGenderIndex;
                SocialSecurityNumber = model.SSN;

                var tmpDateTime = DateTime.MinValue;

                // Parses with en-US rules, for example "07/03/2010" becomes 3 July 2010. If
                // parsing fails, DateOfBirth stays null and validation asks for a date.
                CultureInfo provider = CultureInfo.CreateSpecificCulture("en-US");
                if (DateTime.TryParse(model.DateOfBirth, provider, DateTimeStyles.None, out tmpDateTime))
                {
                    DateOfBirth = tmpDateTime;
                }
                SelectedRelationshipStatus = model.Relationship;
                var tmpRelationIndex = model.Relationship == null ? 0 : RelationshipStatusList.IndexOf(model.Relationship);
                SelectedIndex = tmpRelationIndex < 0 ? 0 : tmpRelationIndex;

                // With updates disabled, neither SaveCommand nor DeleteCommand is assigned and
                // both stay null.
                if (CanEdit)
                {
                    SaveCommand = new RelayCommand(async () => { await Edit(); });
                    // Deletion runs only if the user accepts the confirmation alert.
                    DeleteCommand = new RelayCommand(async () =>
                    {
                        var deleteDependentResult = await DisplayAlert(message: Strings.DeleteDependent, acceptText: Strings.ConfirmMinus, cancelText: Strings.CancelMinus);
                        if (deleteDependentResult)
                        {
                            await Delete();
                        }
                    });
                }
            }
            else
            {
                SaveCommand = new RelayCommand(async () => { await Add(); });
            }
        }
        

        public RelayCommand CancelCommand { get; private set; }
        /// <summary>
        /// CanRun is cleared while the pop is awaited and set again afterwards.
        /// </summary>
        protected async Task Cancel()
        {
            CancelCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.CancelAddDependent, PageName);
            await Navigation.PopAsync();
            CancelCommand.CanRun = true;
        }

        public RelayCommand SaveCommand { get; private set; }
        /// <summary>
        /// The page is popped only when HandleCommand reports the add as handled.
        /// </summary>
        protected async Task Add()
        {
            AnalyticsHelper.Track(UserTapped.AddDependent, PageName);
            await ValidateAndRunCommandOnDependent(SaveCommand, async (dependent) =>
            {
                var result = await AddDependent(dependent);
                if (result)
                {
                    await Navigation.PopAsync();
                }
            });
        }

        /// <summary>
        /// After a successful edit, the page pops only if the user picks Done; Dismiss leaves them
        /// on the page.
        /// </summary>
        protected async Task Edit()
        {
            AnalyticsHelper.Track(UserTapped.EditDependent, PageName);
            await ValidateAndRunCommandOnDependent(SaveCommand, async (dependent) =>
            {
                var result = await EditDependent(dependent);
                if (result)
                {
                    var alertResult = await DisplayAlert(message: $"{FirstName} {LastName} {Strings.EditedSuccessfully}", acceptText: Strings.Done, cancelText: Strings.Dismiss);
                    if (alertResult)
                    {
                        await Navigation.PopAsync();
                    }
                }
            });
        }

        public RelayCommand DeleteCommand { get; set; }
        /// <summary>
        /// After a successful delete, a notice is shown and the page is then popped.
        /// </summary>
        protected async Task Delete()
        {
            AnalyticsHelper.Track(UserTapped.DeleteDependent, PageName);
            await ValidateAndRunCommandOnDependent(DeleteCommand, async (dependent) =>
            {
                var result = await DeleteDependent(dependent);
                if (result)
                {
                    await DisplayAlert($"{FirstName} {LastName} {Strings.DeletedSuccessfully}");
                    await Navigation.PopAsync();
                }
            });
        }

        /// <summary>
        /// Shows the main loader around the service call and passes status and error to
        /// HandleServiceResponseAsync. If that reports not handled, it returns false and sends no
        /// message. Otherwise it broadcasts response.Response under onSuccessMessageKey and returns
        /// true.
        /// </summary>
        private async Task<bool> HandleCommand<ServiceDataType>(Func<Task<ServiceResponse<ServiceDataType>>> command, string onSuccessMessageKey)
        {
            ShowMainLoader = true;
            var response = await command();
            var handled = await HandleServiceResponseAsync(response.Status, response.Error);
            ShowMainLoader = false;
            if (!handled)
            {
                return false;
            }
            // MessagingCenter delivers this only to subscribers registered with sender type
            // AppViewModel, argument type ServiceDataType and the same key string.
            MessagingCenter.Send<AppViewModel, ServiceDataType>(this, onSuccessMessageKey, response.Response);
            return true;
        }
        
        /// <summary>
        /// Checks run in a fixed order: names, gender, SSN (only if one was entered), date of
        /// birth, relationship. Only the first failure is shown, and commandImplementation runs
        /// only when all pass, which also guarantees non-empty names for the Trim calls in
        /// GetModelAsDependent.
        /// </summary>
        private async Task ValidateAndRunCommandOnDependent(RelayCommand command, Func<DependentDTO, Task> commandImplementation)
        {
            if (String.IsNullOrEmpty(FirstName) || String.IsNullOrEmpty(LastName))
            {
                await DisplayAlert(Strings.Error, Strings.FirstNameAndLastNameRequired, Strings.Ok);
            }
            else if (String.IsNullOrEmpty(SelectedGender) || SelectedIndexGender == -1 || SelectedIndexGender == 0)
            {
                await DisplayAlert(Strings.Error, Strings.GenderRequired, Strings.Ok);
            }
            else if (!String.IsNullOrEmpty(UnmaskedSocialSecurityNumber) && !AppHelper.IsSsnValid(UnmaskedSocialSecurityNumber))
            {
                await DisplayAlert(Strings.Error, Strings.SecurityNumberIsInvalid, Strings.Ok);

            }
            else if (String.IsNullOrEmpty(DateOfBirth?.ToString(CultureInfo.InvariantCulture)))
            {
                await DisplayAlert(Strings.Error, Strings.DateOfBirthRequired, Strings.Ok);
            }
            else if (String.IsNullOrEmpty(SelectedRelationshipStatus) || SelectedIndex == -1 || SelectedIndex == 0)
            {
                await DisplayAlert(Strings.Error, Strings.RelationshipRequired, Strings.Ok);
            }
            else
            {
                await commandImplementation(GetModelAsDependent());
            }
        }

        /// <summary>
        /// Add, edit and delete each wrap the DTO with the selected employer's employee id and the
        /// current session id, and use message keys "addDependent", "editDependent" and
        /// "deleteDependent".
        /// </summary>
        public async Task<bool> AddDependent(DependentDTO dependent)
        {
            var addDependentCommand = 
                new AddDependentCommand 
                {
                dependent = dependent,
                employeeId = accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = accountService.CurrentUser.SessionID }; 

             return await HandleCommand(
                async () =>
                {
                    return await dependentsService.AddDependent(addDependentCommand);
                }, "addDependent");
        }

        public async Task<bool> EditDependent(DependentDTO dependent)
        {
            var editDependentCommand = 
                new EditDependentCommand {
                    dependent = dependent,
                    employeeId = accountService.CurrentUser.SelectedEmployer.EmployeeID,
                    sessionId = accountService.CurrentUser.SessionID 
                };

            return await HandleCommand(
                async () =>
                {
                    return await dependentsService.EditDependent(editDependentCommand);
                }, "editDependent");
        }

        public async Task<bool> DeleteDependent(DependentDTO dependent)
        {
            var deleteDependentCommand = new DeleteDependentCommand
            {
                dependent = dependent,
                employeeId = accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = accountService.CurrentUser.SessionID
            };

           return await HandleCommand(
                async () =>
                {
                    return await dependentsService.DeleteDependent(deleteDependentCommand);
                }, "deleteDependent");
        }

        /// <summary>
        /// Trims the names, formats the date like BirthDate, and strips dashes from the unmasked
        /// SSN, for example "111-22-3333" becomes "111223333".
        /// </summary>
        public DependentDTO GetModelAsDependent()
        {
            var dependent = new DependentDTO
            {
                Id = _id,
                FirstName = FirstName.Trim(),
                LastName = LastName.Trim(),
                Gender = SelectedGender,
                DateOfBirth = _dateOfBirth?.ToString("MM/dd/yyyy"),
                SSN = UnmaskedSocialSecurityNumber.Replace("-", ""),
                Relationship = SelectedRelationshipStatus
            };
            return dependent;
        }

        /// <summary>
        /// Shorthand alert with no title and an OK button.
        /// </summary>
        private async Task DisplayAlert(string message)
        {
            await DisplayAlert(null, message, Strings.Ok);
        }
    }
}
