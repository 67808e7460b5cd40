using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using EvroRa.Common;
using EvroRa.Dependencies;
using EvroRa.ViewModel.Shared;
using Unity;
using Unity.Resolution;
using Xamarin.Forms;

namespace EvroRa.Services
{
    /// <summary>
    /// Navigation on one NavigationPage. A push builds the view model through the container of
    /// Resolver.Current, creates the page registered for it, binds the two, pushes the page and
    /// awaits the view model's Init.
    /// </summary>
    public class NavigationService : INavigationService
    {
        private readonly Dictionary<Type, Type> _pages = new Dictionary<Type, Type>();

        public NavigationService()
        {
            NavigationPage = new NavigationPage();
            // Every pop of the stack, the back button's too, tells the popped page's view model.
            NavigationPage.Popped += (sender, e) => (e.Page.BindingContext as BaseViewModel)?.OnPop(false);
        }

        /// <summary>
        /// The page that holds the stack; App shows it as its MainPage.
        /// </summary>
        public NavigationPage NavigationPage { get; }

        public IReadOnlyList<BaseViewModel> NavigationStack =>
            NavigationPage.Navigation.NavigationStack.Select(page => page.BindingContext as BaseViewModel).ToList();

        public Page CurrentPage => NavigationPage.Navigation.ModalStack.LastOrDefault() ?? NavigationPage.CurrentPage;

        public BaseViewModel CurrentViewModel => CurrentPage?.BindingContext as BaseViewModel;

        /// <summary>
        /// Pairs a view model type with the page type shown for it.
        /// </summary>
        public void Register<TViewModel, TPage>() where TViewModel : BaseViewModel where TPage : Page
        {
            _pages[typeof(TViewModel)] = typeof(TPage);
        }

        public Task PushAsync<TViewModel>() where TViewModel : BaseViewModel
        {
            return PushAsync<TViewModel>(null, true);
        }

        public Task PushAsync<TViewModel>(object arg) where TViewModel : BaseViewModel
        {
            return PushAsync<TViewModel>(arg, true);
        }

        public async Task PushAsync<TViewModel>(object arg, bool animated) where TViewModel : BaseViewModel
        {
            var page = (Page)Activator.CreateInstance(_pages[typeof(TViewModel)]);
            var viewModel = CreateViewModel(typeof(TViewModel), arg, page);
            page.BindingContext = viewModel;

            await NavigationPage.PushAsync(page, animated);
            viewModel.OnPush(false);
            // Init runs with the page already on the stack, so it can rearrange the stack below.
            await viewModel.Init();
        }

        public async Task PopAsync()
        {
            var page = await NavigationPage.PopAsync();
            if (page != null)
            {
                CurrentViewModel?.OnRevisit(false, false);
            }
        }

        public async Task PopModalAsync()
        {
            var navigation = NavigationPage.Navigation;
            if (navigation.ModalStack.Count == 0)
            {
                return;
            }

            var page = await navigation.PopModalAsync();
            (page.BindingContext as BaseViewModel)?.OnPop(true);
            CurrentViewModel?.OnRevisit(navigation.ModalStack.Count > 0, true);
        }

        /// <summary>
        /// The pages under the top one are taken out first, then the top one is popped, so only
        /// the page left on top is revisited.
        /// </summary>
        public async Task PopMultipleViewsAsync(int count)
        {
            var navigation = NavigationPage.Navigation;
            count = Math.Min(count, navigation.NavigationStack.Count - 1);

            for (var i = 1; i < count; i++)
            {
                var page = navigation.NavigationStack[navigation.NavigationStack.Count - 2];
                navigation.RemovePage(page);
                (page.BindingContext as BaseViewModel)?.OnPop(false);
            }

            if (count > 0)
            {
                await PopAsync();
            }
        }

        /// <summary>
        /// A view model without a page on the stack is ignored: a page's Init may already have
        /// removed it (HsidJumpPageViewModel clears the stack below itself).
        /// </summary>
        public void Remove(BaseViewModel viewModel)
        {
            var page = NavigationPage.Navigation.NavigationStack.FirstOrDefault(p => p.BindingContext == viewModel);
            if (page != null)
            {
                NavigationPage.Navigation.RemovePage(page);
                viewModel?.OnRemove(false);
            }
        }

        /// <summary>
        /// Calls the longest public constructor with the values arg carries (see Match). Services
        /// come from the container; other parameters left over take their default value, or a new
        /// instance for a class with a parameterless constructor. The [Dependency] properties are
        /// then filled, with this service and the page's dialogs.
        /// </summary>
        private BaseViewModel CreateViewModel(Type viewModelType, object arg, Page page)
        {
            var container = Resolver.Current.GetContainer();
            var dialogs = new PageDialogs(page);
            var overrides = new ResolverOverride[]
            {
                new DependencyOverride(typeof(INavigationService), this),
                new DependencyOverride(typeof(IPage), dialogs)
            };

            var constructor = viewModelType.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var parameters = constructor.GetParameters();
            var values = new object[parameters.Length];
            bool IsService(Type type) => type.IsInterface || type.IsAbstract || container.IsRegistered(type);

            var items = Items(arg);
            var assigned = Match(parameters, items, values, IsService);

            for (var i = 0; i < parameters.Length; i++)
            {
                var type = parameters[i].ParameterType;
                if (assigned[i])
                {
                    continue;
                }

                if (type == typeof(INavigationService))
                {
                    values[i] = this;
                }
                else if (IsService(type))
                {
                    values[i] = container.Resolve(type, overrides);
                }
                else if (parameters[i].HasDefaultValue)
                {
                    values[i] = parameters[i].DefaultValue;
                }
                else if (type.GetConstructor(Type.EmptyTypes) != null)
                {
                    values[i] = Activator.CreateInstance(type);
                }
            }

            var viewModel = (BaseViewModel)constructor.Invoke(values);
            container.BuildUp(viewModelType, viewModel, overrides);

            if (arg != null && arg.GetType().IsGenericType && arg.GetType().GetGenericTypeDefinition() == typeof(SetPropertiesParam<>))
            {
                SetProperties(viewModel, items[0].Value);
            }

            return viewModel;
        }

        /// <summary>
        /// Puts each item into values: first at the parameter of its name (any case), then, in
        /// order, at the next free parameter of its type that is not a service. Returns which
        /// parameters got one.
        /// </summary>
        private static bool[] Match(ParameterInfo[] parameters, List<(Type Type, string Name, object Value)> items,
            object[] values, Func<Type, bool> isService)
        {
            var assigned = new bool[parameters.Length];
            var unnamed = new List<(Type Type, string Name, object Value)>();
            foreach (var item in items)
            {
                var index = item.Name == null ? -1 : Array.FindIndex(parameters,
                    p => string.Equals(p.Name, item.Name, StringComparison.OrdinalIgnoreCase) && Fits(p.ParameterType, item.Type));
                if (index >= 0 && !assigned[index])
                {
                    values[index] = item.Value;
                    assigned[index] = true;
                }
                else
                {
                    unnamed.Add(item);
                }
            }

            var next = 0;
            foreach (var item in unnamed)
            {
                for (var i = next; i < parameters.Length; i++)
                {
                    if (!assigned[i] && !isService(parameters[i].ParameterType) && Fits(parameters[i].ParameterType, item.Type))
                    {
                        values[i] = item.Value;
                        assigned[i] = true;
                        next = i + 1;
                        break;
                    }
                }
            }

            return assigned;
        }

        /// <summary>
        /// The values arg carries, each with its declared type and, for an anonymous object, its
        /// name: the items of a tuple (the app's argument wrappers are tuples), the properties of
        /// an anonymous object, or else arg itself.
        /// </summary>
        private static List<(Type Type, string Name, object Value)> Items(object arg)
        {
            var items = new List<(Type Type, string Name, object Value)>();
            if (arg == null)
            {
                return items;
            }

            var type = arg.GetType();
            var tuple = type;
            while (tuple != null && !(tuple.IsGenericType && tuple.Namespace == "System"
                && (tuple.Name.StartsWith("Tuple`") || tuple.Name.StartsWith("ValueTuple`"))))
            {
                tuple = tuple.BaseType;
            }

            if (tuple != null)
            {
                var types = tuple.GetGenericArguments();
                for (var i = 0; i < types.Length; i++)
                {
                    var name = "Item" + (i + 1);
                    var value = tuple.IsValueType ? tuple.GetField(name).GetValue(arg) : tuple.GetProperty(name).GetValue(arg);
                    items.Add((types[i], null, value));
                }
            }
            else if (type.IsDefined(typeof(CompilerGeneratedAttribute)) && type.Name.Contains("AnonymousType"))
            {
                // The constructor lists the properties in the order they were written.
                foreach (var parameter in type.GetConstructors()[0].GetParameters())
                {
                    items.Add((parameter.ParameterType, parameter.Name, type.GetProperty(parameter.Name).GetValue(arg)));
                }
            }
            else
            {
                items.Add((type, null, arg));
            }

            return items;
        }

        private static bool Fits(Type parameterType, Type itemType)
        {
            var underlying = Nullable.GetUnderlyingType(itemType);
            return parameterType.IsAssignableFrom(itemType) || (underlying != null && parameterType.IsAssignableFrom(underlying));
        }

        /// <summary>
        /// Copies each non-null property of source to the view model's public settable property of
        /// the same name and a fitting type.
        /// </summary>
        private static void SetProperties(BaseViewModel viewModel, object source)
        {
            if (source == null)
            {
                return;
            }

            foreach (var property in source.GetType().GetProperties())
            {
                var target = viewModel.GetType().GetProperty(property.Name);
                var value = property.GetValue(source);
                if (value != null && target?.GetSetMethod() != null && target.PropertyType.IsInstanceOfType(value))
                {
                    target.SetValue(viewModel, value);
                }
            }
        }

        /// <summary>
        /// The dialogs of one page, injected as the view model's IPage.
        /// </summary>
        private class PageDialogs : IPage
        {
            private readonly Page _page;

            public PageDialogs(Page page)
            {
                _page = page;
            }

            public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
            {
                return _page.DisplayActionSheet(title, cancel, destruction, buttons);
            }

            public Task DisplayAlert(string title, string message, string cancel)
            {
                return _page.DisplayAlert(title, message, cancel);
            }

            public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
            {
                return _page.DisplayAlert(title, message, accept, cancel);
            }
        }
    }
}
