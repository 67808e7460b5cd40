using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using EvroRa.ViewModel.Shared;

namespace EvroRa.Views
{
    /// <summary>
    /// Xamarin page.
    /// </summary>
    class XamarinPage<T> : IPage where T : BaseViewModel
    {
        #region Attributes

        /// <summary>
        /// Held weakly so this wrapper never keeps the page alive; once collected, Page reads null
        /// and every display call becomes a no-op.
        /// </summary>
        readonly WeakReference<Xamarin.Forms.Page> _page;
        /// <summary>
        /// Weak too: the page's BindingContext is what keeps the view model reachable while the
        /// page lives.
        /// </summary>
        readonly WeakReference<T> _viewModel;
        #endregion
        #region Properties
        /// <summary>
        /// Gets the page.
        /// </summary>
        /// <value>The page.</value>
        protected Xamarin.Forms.Page Page
        {
            get
            {
                Xamarin.Forms.Page element;
                _page.TryGetTarget(out element);
                return element;
            }
        }
        /// <summary>
        /// Gets the view model.
        /// </summary>
        /// <value>The view model.</value>
        protected T ViewModel
        {
            get
            {
                T element;
                _viewModel.TryGetTarget(out element);
                return element;
            }
        }
        #endregion
        #region ConstructorAndDestructor
        /// <summary>
        /// Initializes a new instance of the <see cref="T:EvroRa.Views.XamarinPage`1"/> class.
        /// </summary>
        /// <param name="page">Page.</param>
        internal XamarinPage(Xamarin.Forms.Page page)
        {
            _page = new WeakReference<Xamarin.Forms.Page>(page);
            // ConstructViewModel reads Page, so _page must be assigned before this line.
            _viewModel = new WeakReference<T>(ConstructViewModel());

            // Without this assignment the view model would have no strong holder and could be
            // collected at any time.
            Page.BindingContext = ViewModel;

        }
        #endregion
        #region Methods
        /// <summary>
        /// Constructs the view model.
        /// </summary>
        /// <returns>The view model.</returns>
        private T ConstructViewModel()
        {
            Type vmType = typeof(T);
            // T must have a public constructor taking (INavigation, this wrapper) in that order,
            // or Activator throws at construction.
            return (T)Activator.CreateInstance(vmType, new Object[] { Page.Navigation, this });
        }
        /// <summary>
        /// Displays the action sheet asynchronous.
        /// </summary>
        /// <returns>The action sheet asynchronous.</returns>
        /// <param name="title">Title.</param>
        /// <param name="cancel">Cancel.</param>
        /// <param name="destruction">Destruction.</param>
        /// <param name="buttons">Buttons.</param>
        public async Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            // Read Page once per check; the weak target may vanish, so a missing page yields null
            // instead of throwing.
            if (Page != null)
            {
                var action = await Page.DisplayActionSheet(title, cancel, destruction, buttons);

                return action;
            }

            return null;
        }
        /// <summary>
        /// Displays the alert asynchronous.
        /// </summary>
        /// <returns>The alert asynchronous.</returns>
        /// <param name="title">Title.</param>
        /// <param name="message">Message.</param>
        /// <param name="cancel">Cancel.</param>
        public async Task DisplayAlert(string title, string message, string cancel)
        {
            if (Page != null)
            {
                await Page.DisplayAlert(title, message, cancel);
            }
        }
        /// <summary>
        /// Displays the alert asynchronous.
        /// </summary>
        /// <returns>The alert asynchronous.</returns>
        /// <param name="title">Title.</param>
        /// <param name="message">Message.</param>
        /// <param name="accept">Accept.</param>
        /// <param name="cancel">Cancel.</param>
        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            if (Page != null)
            {
                var action = await Page.DisplayAlert(title, message, accept, cancel);

                return action;
            }

            // With no page the dialog is treated as cancelled, so callers see false.
            return false;
        }
        #endregion
    }
}
