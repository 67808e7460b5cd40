using System.Collections.Generic;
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
    /// <summary>
    /// Lists the service types of the chosen service category, grouped under their category name
    /// (every category when "All" was chosen); the choice goes out on the "serviceTypeName"
    /// message.
    /// </summary>
    public class ServiceTypeListViewModel : AppViewModel
    {
        private readonly string _serviceCategory;
        private readonly ServiceTypeListDTO _servicesList;

        private ObservableCollection<HeaderServiceTypeEntity> _serviceTypesList;
        private ServiceTypeDTO _selectedServiceType;

        protected override PageName PageName => PageName.SelectServiceType;

        public ObservableCollection<HeaderServiceTypeEntity> ServiceTypesList
        {
            get => _serviceTypesList;
            set => SetProperty(ref _serviceTypesList, value);
        }

        public ServiceTypeDTO SelectedServiceType
        {
            get => _selectedServiceType;
            set
            {
                SetProperty(ref _selectedServiceType, value);

                // Selecting a row runs the command at once; while it runs, further taps only store
                // the value.
                if (_selectedServiceType != null && SelectedServiceTypeCommand.CanRun)
                {
                    SelectedServiceTypeCommand.Execute(_selectedServiceType);
                    // Cleared on the field without notifying, so picking the same row again still
                    // sets a non-null value.
                    _selectedServiceType = null;
                }
            }
        }

        public RelayCommand<ServiceTypeDTO> SelectedServiceTypeCommand { get; private set; }

        /// <param name="serviceCategory">The category chosen on the category list, or Strings.All.</param>
        /// <param name="servicesList">The service types for the claim's date of service.</param>
        public ServiceTypeListViewModel(string serviceCategory, ServiceTypeListDTO servicesList)
        {
            _serviceCategory = serviceCategory;
            _servicesList = servicesList;

            ServiceTypesList = new ObservableCollection<HeaderServiceTypeEntity>();
            SelectedServiceTypeCommand = new RelayCommand<ServiceTypeDTO>(async (ServiceTypeDTO arg) => await SelectedType(arg));
        }

        public override async Task Init()
        {
            await base.Init();

            // The step-2 page opens this list even when the server sent no types.
            var types = _servicesList?.Types ?? new List<ServiceTypeDTO>();

            // With "All" every category gets its own group, in the order the categories first
            // appear; otherwise only the chosen category is listed.
            if (_serviceCategory != Strings.All)
            {
                types = types.Where(t => t.SectionName == _serviceCategory).ToList();
            }

            var groups = new ObservableCollection<HeaderServiceTypeEntity>();
            foreach (var section in types.GroupBy(t => t.SectionName))
            {
                var group = new HeaderServiceTypeEntity(section.Key);
                foreach (var serviceType in section)
                {
                    group.Add(serviceType);
                }
                groups.Add(group);
            }

            ServiceTypesList = groups;
        }

        private async Task SelectedType(ServiceTypeDTO selectedServiceType)
        {
            SelectedServiceTypeCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.ServiceList, PageName);

            // The sender type is ServiceTypeListViewModel, so subscribers must register with that
            // type.
            MessagingCenter.Send<ServiceTypeListViewModel, ServiceTypeDTO>(this, "serviceTypeName", selectedServiceType);
            await Navigation.PopAsync();

            SelectedServiceTypeCommand.CanRun = true;
        }
    }

    /// <summary>
    /// One service category's service types, under the category name.
    /// </summary>
    public class HeaderServiceTypeEntity : ObservableCollection<ServiceTypeDTO>
    {
        public string HeaderTitle { get; set; }

        public HeaderServiceTypeEntity(string headerTitle)
        {
            HeaderTitle = headerTitle;
        }
    }
}
