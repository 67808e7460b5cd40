/*
 * Code-behind for a dependent's details page. When the binding context becomes a
 * DependentViewModel, it sets the title and picker colours from the ReadOnly, CanEdit and
 * CanDelete flags, and it adds a save button when the dependent can be edited. It then handles the
 * model's property changes: it recolours the relation and gender pickers and re-masks the social
 * security number. UpdateSSNView keeps the typed digits in _currentSsnValue and copies them to
 * UnmaskedSocialSecurityNumber. It writes back an asterisk mask with dashes and uses
 * _isAsteriskChange to skip the notification that its own write raises.
 */
using System;
using EvroRa.Analytics;
using EvroRa.Effects;
using EvroRa.Logging;
using EvroRa.Resources;
using EvroRa.ViewModel;
using Xamarin.Forms;

namespace EvroRa.Pages
{
    public partial class DependentPage : BaseContentPage
    {
        DependentViewModel viewModel;
        /// <summary>
        /// Set just before UpdateSSNView writes the mask back after digits were added. The
        /// PropertyChanged call that this write raises then returns at once instead of reading the
        /// asterisks as new input.
        /// </summary>
        bool _isAsteriskChange;
        readonly System.Text.RegularExpressions.Regex _pattern = new System.Text.RegularExpressions.Regex("[-]");
        /// <summary>
        /// The last masked string written back; a later notification carrying this same value is
        /// ignored.
        /// </summary>
        string _oldSsnValue = "";
        /// <summary>
        /// The real digits typed so far, kept in the same dashed layout as the mask.
        /// </summary>
        string _currentSsnValue = string.Empty;

        public DependentPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
        }

        /// <summary>
        /// Reads SaveCommand from viewModel, so it must run only after the binding context has been
        /// cast and checked.
        /// </summary>
        protected void addSaveToolbarItem()
        {
            var saveButton = new ToolbarItem()
            {
                Text = Strings.Save,
                Order = ToolbarItemOrder.Primary,
                Command = viewModel.SaveCommand,
                Priority = 1
            };
            ToolbarItems.Add(saveButton);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AnalyticsHelper.Track(PageName.Dependent);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            viewModel = BindingContext as DependentViewModel;

            if (viewModel == null)
                return;

            if (viewModel.ReadOnly)
            {
                Title = Strings.DependentDetailsHeader;
                selectGender.TextColor = Colors.SynevanFontColorGrey;
                selectRelation.TextColor = Colors.SynevanFontColorGrey;
            }
            else if (viewModel.CanEdit)
            {
                // CanDelete tells an existing dependent (edit title) apart from a new one (add
                // title).
                Title = viewModel.CanDelete ? Strings.EditDependentHeader : Strings.AddDependentHeader;
                selectGender.TextColor = Colors.SynevanFontColorGrey;
                selectRelation.TextColor = Colors.SynevanFontColorGrey;
                addSaveToolbarItem();
            }

            // Masks any number already held by the model before the user types.
            UpdateSSNView();

            
            viewModel.PropertyChanged += (sender, e) =>
            {
                switch(e.PropertyName)
                {
                    case "SelectedIndex":
                        // Index 0 gets the secondary grey and any other index the regular grey;
                        // the gender case below follows the same rule.
                        if(viewModel.SelectedIndex == 0)
                        {
                            selectRelation.TextColor = Colors.SynevanFontColorSecondaryGrey;
                        }
                        else
                        {
                            selectRelation.TextColor = Colors.SynevanFontColorGrey; 
                        }
                    break;
                    case "SelectedIndexGender":
                        if(viewModel.SelectedIndexGender == 0)
                        {
                            selectGender.TextColor = Colors.SynevanFontColorSecondaryGrey;
                        }
                        else
                        {
                            selectGender.TextColor = Colors.SynevanFontColorGrey; 
                        }
                    break;
                    case "SocialSecurityNumber":
                        UpdateSSNView();
                    break;
                }
            };

            txtName.TextChanged += CheckForEmoticons;
            txtLastName.TextChanged += CheckForEmoticons;
        }

        void UpdateSSNView()
        {
            if (_isAsteriskChange)
            {
                _isAsteriskChange = false;
                return;
            }

            var value = viewModel.SocialSecurityNumber;
            if (value != null
                    && !_oldSsnValue.Equals(value)
                    && value.Length != _currentSsnValue.Length)
            {
                value = _pattern.Replace(value, string.Empty);
                _currentSsnValue = _pattern.Replace(_currentSsnValue, string.Empty);
                if (value.Length > _currentSsnValue.Length)
                {
                    // Only trailing characters count as new input. With stored "12" and incoming
                    // "**3", the substring from index 2 is "3", so the stored value becomes "123".
                    var newValue = value.Substring(_currentSsnValue.Length, value.Length - _currentSsnValue.Length);
                    _currentSsnValue += newValue;
                    _isAsteriskChange = true;
                }
                else if (value.Length < _currentSsnValue.Length)
                {
                    // A shorter input is taken as deletion from the end, so the stored digits are
                    // cut to the same length.
                    _currentSsnValue = _currentSsnValue.Substring(0, value.Length);
                }
                
                value = new string('*',value.Length);

                try
                {
                    // With five digits, "*****" becomes "***-**" after the first insert and
                    // "***-**-" after the second, and TrimEnd drops that trailing dash. The stored
                    // digits get the same dashes, so "12345" becomes "123-45".
                    if (value.Length > 3)
                    {
                        value = value.Insert(3, "-");
                        value = value.TrimEnd(new Char[] { '-' });
                        
                        _currentSsnValue = _currentSsnValue.Insert(3, "-");
                        _currentSsnValue = _currentSsnValue.TrimEnd(new Char[] { '-' });
                    }
                    if (value.Length > 5)
                    {
                        value = value.Insert(6, "-");
                        value = value.TrimEnd(new Char[] { '-' });

                        _currentSsnValue = _currentSsnValue.Insert(6, "-");
                        _currentSsnValue = _currentSsnValue.TrimEnd(new Char[] { '-' });
                    }
                    _oldSsnValue = value;
                    viewModel.UnmaskedSocialSecurityNumber = _currentSsnValue;
                    // After a deletion the flag stays false, so the notification raised here is
                    // stopped by the _oldSsnValue check instead.
                    viewModel.SocialSecurityNumber = value;
                }
                catch(Exception e)
                {
                    LogFactory.Get(this).Debug(e);
                }
            }
        }
    }
}
