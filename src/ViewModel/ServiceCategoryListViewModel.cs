/*
 * Lists service categories for the user to pick one in a pushed page. Init builds a single header
 * group from "All" plus each distinct section name in the given service types. Picking an entry
 * through SelectedServiceCategory runs the selection command. That command sends the name as
 * "serviceCategoryName" and pops the page.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Resources;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    public class ServiceCategoryListViewModel : AppViewModel
    {
        public ObservableCollection<HeaderServiceCategoryEntity> _serviceCategoryList;
        private string _selectedServiceCategory;

        private readonly ServiceTypeListDTO servicesList;

        protected override PageName PageName => PageName.SelectServiceCategory;

        public ObservableCollection<HeaderServiceCategoryEntity> ServiceCategoryList
        {
            get => _serviceCategoryList;
            set => SetProperty(ref _serviceCategoryList, value);
        }

        public string SelectedServiceCategory
        {
            get => _selectedServiceCategory;
            set
            {
                // The command only runs if it is not already in flight, because CanRun is false
                // during SelectedCategory. A second selection made while the page is popping is
                // stored but not acted on.
                SetProperty(ref _selectedServiceCategory, value);

                if (_selectedServiceCategory != null && SelectedServiceCategoryCommand.CanRun)
                {
                    SelectedServiceCategoryCommand.Execute(_selectedServiceCategory);
                    // The backing field is cleared directly rather than through SetProperty, so
                    // the getter returns null afterwards.
                    _selectedServiceCategory = null;
                }
            }
        }

        public RelayCommand CloseModalCommand { get; set; }

        private async Task CloseModal()
        {
            CloseModalCommand.CanRun = false;

            AnalyticsHelper.Track(UserTapped.Close, PageName);

            await Navigation.PopAsync();

            CloseModalCommand.CanRun = true;
        }

        public RelayCommand<string> SelectedServiceCategoryCommand { get; private set; }

        /// <summary>
        /// ShowMainLoader and CanRun are both held until the pop completes.
        /// </summary>
        private async Task SelectedCategory(string selectedServiceCategory)
        {
            SelectedServiceCategoryCommand.CanRun = false;
            ShowMainLoader = true;
            AnalyticsHelper.Track(UserTapped.ServiceCategory, PageName);

            MessagingCenter.Send<ServiceCategoryListViewModel, string>(this, "serviceCategoryName", selectedServiceCategory);
            await Navigation.PopAsync();

            ShowMainLoader = false;
            SelectedServiceCategoryCommand.CanRun = true;
        }

        /// <summary>
        /// ServiceCategoryList starts empty, and Init fills it. Until Init runs, the page shows no
        /// groups.
        /// </summary>
        public ServiceCategoryListViewModel(ServiceTypeListDTO servicesList) =>
            (this.servicesList, CloseModalCommand, SelectedServiceCategoryCommand, ServiceCategoryList) =
            (servicesList,
            new RelayCommand(async () => await CloseModal()),
            new RelayCommand<string>(async (string arg) => await SelectedCategory(arg)),
            new ObservableCollection<HeaderServiceCategoryEntity>());

        /// <summary>
        /// Builds a new collection and replaces ServiceCategoryList as a whole instead of adding to
        /// the existing one. For example, types with section names A, B, A produce one group titled
        /// with the ServiceCategory string, holding All, A and B. If there are no types, the group
        /// holds only All.
        /// </summary>
        public override async Task Init()
        {
            await base.Init();

            var col = new ObservableCollection<HeaderServiceCategoryEntity>();

            var categoryGroup = new HeaderServiceCategoryEntity(Strings.ServiceCategory) { Strings.All };

            var serviceTypes = servicesList.Types.Select(c => c.SectionName).Distinct().ToList();
            
            foreach (var option in serviceTypes)
            {
                categoryGroup.Add(option);
            }
            col.Add(categoryGroup);
            ServiceCategoryList = col;
        }
    }

    /// <summary>
    /// A list of strings with a header title, serving as one grouped section. Deriving from a
    /// collection of strings lets Init fill it with a collection initializer, as in { Strings.All
    /// }.
    /// </summary>
    public class HeaderServiceCategoryEntity : ObservableCollection<string>
    {
        public string HeaderTitle { get; set; }

        public HeaderServiceCategoryEntity(string headerTitle)
        {
            HeaderTitle = headerTitle;
        }
    }
}
