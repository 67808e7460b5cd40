/*
 * Checks, through a NavigationService with four view models each mapped to a plain ContentPage,
 * how a push argument becomes constructor arguments and what the navigation stack and the view
 * models' hooks record. The constructor sets up the platform and a Unity resolver before any page
 * is made. Argument tests push one view model and read its properties back. Stack tests push three
 * StepViewModel instances through PushThree, then pop or remove and compare each one's Calls list.
 * The shared TestPlatform collection keeps these tests from running alongside others that change
 * the same static platform and resolver state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvroRa.Common;
using EvroRa.Dependencies;
using EvroRa.DTO;
using EvroRa.Model.Navigatable;
using EvroRa.Services;
using EvroRa.ViewModel.Shared;
using Unity;
using Xamarin.Forms;
using Xunit;

namespace EvroRa.Tests
{
    /// <summary>
    /// Rules of the view-model-first navigation: how a push argument reaches the constructor,
    /// and what the stack and the view models' hooks see on push, pop and remove.
    /// </summary>
    [Collection(nameof(TestPlatform))]
    public class NavigationServiceTests
    {
        private readonly NavigationService _navigation;

        public NavigationServiceTests()
        {
            // Pages can only be created once Xamarin.Forms has platform services, so this runs
            // before Register or any push.
            TestPlatform.Init();
            // IClock is the only registered service, so every IClock parameter is filled from this
            // resolver, never from the pushed argument.
            var resolver = new UnityDependencyResolver(new UnityContainer());
            resolver.Register<IClock, Clock>();
            Resolver.SetResolver(resolver);

            // xUnit builds a new instance of the class for every test, so each test gets its own
            // service and an empty stack.
            _navigation = new NavigationService();
            // The push test checks that the page shown is of the registered type, with the view
            // model as its binding context.
            _navigation.Register<FilterViewModel, ContentPage>();
            _navigation.Register<HoldersViewModel, ContentPage>();
            _navigation.Register<ConfirmViewModel, ContentPage>();
            _navigation.Register<StepViewModel, ContentPage>();
        }

        // Arguments

        [Fact]
        public async Task AnonymousObjectMatchesNamesThenTheRestByTypeInOrder()
        {
            var start = new DateTime(2024, 5, 1);
            // The constructor's parameter order differs from the object's property order. Sort,
            // StartDate and Show match sort, startDate and show by name. Search matches no name,
            // so "dentist" goes to the only string parameter left, searchPhrase. Clock comes from
            // the resolver.
            await _navigation.PushAsync<FilterViewModel>(new { Sort = "date", Search = "dentist", StartDate = start, Show = "all" });

            var vm = (FilterViewModel)_navigation.CurrentViewModel;
            Assert.Equal(("date", start, "all", "dentist"), (vm.Sort, vm.StartDate, vm.Show, vm.SearchPhrase));
            // The view model is expected to hold the same IClock instance the resolver hands out.
            Assert.Same(Resolver.Get<IClock>(), vm.Clock);
        }

        [Fact]
        public async Task TupleItemsSkipParametersOfOtherTypes()
        {
            var type = new ServiceType();
            // Items fill parameters by type in order. true and false go to showDetail and
            // addEnabled. The holder parameter has no Holder item and is passed over, and the
            // third item lands in serviceType.
            await _navigation.PushAsync<HoldersViewModel>(new Tuple<bool, bool, ServiceType>(true, false, type));
            var vm = (HoldersViewModel)_navigation.CurrentViewModel;
            Assert.Equal((true, false), (vm.ShowDetail, vm.AddEnabled));
            Assert.Same(type, vm.ServiceType);

            // A two-item value tuple has no ServiceType item, so serviceType keeps its default of
            // null.
            await _navigation.PushAsync<HoldersViewModel>((false, true));
            vm = (HoldersViewModel)_navigation.CurrentViewModel;
            Assert.Equal((false, true), (vm.ShowDetail, vm.AddEnabled));
            Assert.Null(vm.ServiceType);
        }

        [Fact]
        public async Task WrappersUnpackIntoTheConstructor()
        {
            var holder = new Holder();
            // The wrapper's two values are unpacked into the Holder and string parameters, while
            // the IClock still comes from the resolver.
            await _navigation.PushAsync<ConfirmViewModel>(new NavigatableParameter<Holder, string>(holder, "$5"));
            var vm = (ConfirmViewModel)_navigation.CurrentViewModel;
            Assert.Same(holder, vm.Holder);
            Assert.Equal("$5", vm.Cost);

            // A ValueDto with one string fills only the cost parameter; Holder is not checked for
            // this push.
            await _navigation.PushAsync<ConfirmViewModel>(new ValueDto<string>("$7"));
            Assert.Equal("$7", ((ConfirmViewModel)_navigation.CurrentViewModel).Cost);
        }

        [Fact]
        public async Task SetPropertiesParamFillsTheConstructorAndTheSameNamedProperties()
        {
            var holder = new Holder { Cost = "$9" };
            // No string is pushed, yet Cost ends as "$9", so the value comes from the holder's
            // same-named property and relies on ConfirmViewModel.Cost having a setter.
            await _navigation.PushAsync<ConfirmViewModel>(new SetPropertiesParam<Holder>(holder));

            var vm = (ConfirmViewModel)_navigation.CurrentViewModel;
            Assert.Same(holder, vm.Holder);
            Assert.Equal("$9", vm.Cost);
        }

        // Stack and hooks

        [Fact]
        public async Task PushShowsTheRegisteredPageAndInitSeesItOnTop()
        {
            // A plain string is the whole argument for StepViewModel's single string parameter.
            await _navigation.PushAsync<StepViewModel>("first");

            var vm = (StepViewModel)_navigation.CurrentViewModel;
            Assert.IsType<ContentPage>(_navigation.CurrentPage);
            Assert.Same(vm, _navigation.CurrentPage.BindingContext);
            // Navigation and Page are filled through their Unity Dependency attributes, not
            // through the constructor.
            Assert.Same(_navigation, vm.Navigation);
            Assert.NotNull(vm.Page);
            // OnPush is expected before Init, and by the time Init runs the view model is already
            // the top of NavigationStack.
            Assert.Equal(new[] { "push first", "init first" }, vm.Calls);
            Assert.Same(vm, vm.TopAtInit);
        }

        [Fact]
        public async Task PopRevisitsThePageBelow()
        {
            // After PushThree each view model's Calls begins with its "push" and "init" entries,
            // which is why the assertions below skip two.
            var (first, second, _) = await PushThree();

            // The first pop removes third and revisits second. The second pop removes second and
            // revisits first, so first records exactly one revisit.
            await _navigation.PopAsync();
            await _navigation.PopAsync();

            Assert.Equal(new BaseViewModel[] { first }, _navigation.NavigationStack);
            Assert.Equal(new[] { "revisit", "pop" }, second.Calls.Skip(2));
            Assert.Equal(new[] { "push first", "init first", "revisit" }, first.Calls);
        }

        [Fact]
        public async Task PopMultipleViewsRevisitsOnlyThePageLeftOnTop()
        {
            var (first, second, third) = await PushThree();

            // Popping two at once does not revisit the middle view model. Both removed ones record
            // only "pop", and only first is revisited.
            await _navigation.PopMultipleViewsAsync(2);

            Assert.Equal(new BaseViewModel[] { first }, _navigation.NavigationStack);
            Assert.Equal(new[] { "pop" }, second.Calls.Skip(2));
            Assert.Equal(new[] { "pop" }, third.Calls.Skip(2));
            Assert.Equal(new[] { "push first", "init first", "revisit" }, first.Calls);
        }

        [Fact]
        public async Task RemoveTakesOutOnlyThatViewModelAndIgnoresOneNotOnTheStack()
        {
            var (first, second, third) = await PushThree();

            // The repeated Remove finds the view model no longer on the stack and records nothing,
            // so "remove" appears once.
            _navigation.Remove(second);
            _navigation.Remove(second);

            Assert.Equal(new BaseViewModel[] { first, third }, _navigation.NavigationStack);
            Assert.Equal(new[] { "remove" }, second.Calls.Skip(2));
            // Removing from the middle leaves the top in place, so CurrentViewModel is still
            // third.
            Assert.Same(third, _navigation.CurrentViewModel);
        }

        /// <summary>
        /// Reads the three view models back from NavigationStack bottom first, so the first tuple
        /// item is the one named "first".
        /// </summary>
        private async Task<(StepViewModel, StepViewModel, StepViewModel)> PushThree()
        {
            await _navigation.PushAsync<StepViewModel>("first");
            await _navigation.PushAsync<StepViewModel>("second", false);
            await _navigation.PushAsync<StepViewModel>("third");
            var stack = _navigation.NavigationStack.Cast<StepViewModel>().ToList();
            return (stack[0], stack[1], stack[2]);
        }

        /// <summary>
        /// Carries no members; it exists only to be resolved from the container into constructor
        /// parameters.
        /// </summary>
        public interface IClock
        {
        }

        public class Clock : IClock
        {
        }

        public class ServiceType
        {
        }

        /// <summary>
        /// Its Cost is what SetPropertiesParam is expected to copy onto ConfirmViewModel.Cost.
        /// </summary>
        public class Holder
        {
            public string Cost { get; set; }
        }

        public class FilterViewModel : BaseViewModel
        {
            public FilterViewModel(string sort, DateTime startDate, IClock clock, string searchPhrase, string show)
            {
                (Sort, StartDate, Clock, SearchPhrase, Show) = (sort, startDate, clock, searchPhrase, show);
            }

            public string Sort { get; }
            public DateTime StartDate { get; }
            public IClock Clock { get; }
            public string SearchPhrase { get; }
            public string Show { get; }
        }

        public class HoldersViewModel : BaseViewModel
        {
            /// <summary>
            /// Accepts a holder but does not store it; serviceType is optional and defaults to
            /// null.
            /// </summary>
            public HoldersViewModel(IClock clock, bool showDetail, bool addEnabled, Holder holder, ServiceType serviceType = null)
            {
                (ShowDetail, AddEnabled, ServiceType) = (showDetail, addEnabled, serviceType);
            }

            public bool ShowDetail { get; }
            public bool AddEnabled { get; }
            public ServiceType ServiceType { get; }
        }

        public class ConfirmViewModel : BaseViewModel
        {
            public ConfirmViewModel(IClock clock, Holder holder, string cost)
            {
                (Holder, Cost) = (holder, cost);
            }

            public Holder Holder { get; }
            public string Cost { get; set; }
        }

        /// <summary>
        /// Records every hook call in Calls, tagging push and init with the name it was pushed
        /// with.
        /// </summary>
        public class StepViewModel : BaseViewModel
        {
            private readonly string _name;

            public StepViewModel(string name)
            {
                _name = name;
            }

            [Unity.Dependency]
            public INavigationService Navigation { get; set; }

            [Unity.Dependency]
            public IPage Page { get; set; }

            public List<string> Calls { get; } = new List<string>();
            public BaseViewModel TopAtInit { get; private set; }

            public override void OnPush(bool modal) => Calls.Add("push " + _name);
            public override void OnPop(bool modal) => Calls.Add("pop");
            public override void OnRemove(bool modal) => Calls.Add("remove");
            public override void OnRevisit(bool modal, bool fromModal) => Calls.Add("revisit");

            /// <summary>
            /// The last entry of NavigationStack is the top, so TopAtInit shows what was on top
            /// while Init ran.
            /// </summary>
            public override Task Init()
            {
                Calls.Add("init " + _name);
                TopAtInit = Navigation.NavigationStack.Last();
                return Task.CompletedTask;
            }
        }
    }
}
