using System.Collections.Generic;
using System.Threading.Tasks;
using EvroRa.ViewModel.Shared;
using Xamarin.Forms;

namespace EvroRa.Services
{
    /// <summary>
    /// View-model-first navigation: callers name the view model to show, and the page registered
    /// for it is created and pushed.
    /// </summary>
    public interface INavigationService
    {
        /// <summary>
        /// The view models of the pages on the stack, oldest first.
        /// </summary>
        IReadOnlyList<BaseViewModel> NavigationStack { get; }

        /// <summary>
        /// The page on top: the last modal page if any, else the top of the stack.
        /// </summary>
        Page CurrentPage { get; }

        /// <summary>
        /// The view model of CurrentPage.
        /// </summary>
        BaseViewModel CurrentViewModel { get; }

        /// <summary>
        /// Builds TViewModel and pushes its page, animated.
        /// </summary>
        Task PushAsync<TViewModel>() where TViewModel : BaseViewModel;

        /// <summary>
        /// Builds TViewModel with arg handed to its constructor and pushes its page, animated.
        /// </summary>
        Task PushAsync<TViewModel>(object arg) where TViewModel : BaseViewModel;

        /// <summary>
        /// Builds TViewModel with arg handed to its constructor and pushes its page.
        /// </summary>
        Task PushAsync<TViewModel>(object arg, bool animated) where TViewModel : BaseViewModel;

        /// <summary>
        /// Pops the top page; the root page stays.
        /// </summary>
        Task PopAsync();

        /// <summary>
        /// Closes the top modal page, if there is one.
        /// </summary>
        Task PopModalAsync();

        /// <summary>
        /// Pops count pages at once; the root page stays.
        /// </summary>
        Task PopMultipleViewsAsync(int count);

        /// <summary>
        /// Takes the page of viewModel out of the stack; does nothing when it is not there.
        /// </summary>
        void Remove(BaseViewModel viewModel);
    }
}
