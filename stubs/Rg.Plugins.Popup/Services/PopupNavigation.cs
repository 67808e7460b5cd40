// Stand-in for Rg.Plugins.Popup's PopupNavigation.Instance: keeps the popup stack that the phone
// (stubs/Phone) reads; pushing sends Appearing, popping sends Disappearing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    /// <summary>Entry point for popups.</summary>
    public static class PopupNavigation
    {
        static readonly PopupStackNavigation Navigation = new PopupStackNavigation();

        /// <summary>The popup stack.</summary>
        public static IPopupNavigation Instance => Navigation;

        internal static void Remove(PopupPage page) => Navigation.Remove(page);

        sealed class PopupStackNavigation : IPopupNavigation
        {
            readonly object _gate = new object();
            readonly List<PopupPage> _stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack
            {
                get { lock (_gate) return _stack.ToArray(); }
            }

            /// <summary>
            /// This stub ignores animate here, in PopAsync and in PopAllAsync, and returns a task
            /// that has already finished, while Rg.Plugins.Popup plays the popup's animation when
            /// animate is true and completes only after that animation.
            /// </summary>
            public Task PushAsync(PopupPage page, bool animate = true)
            {
                if (page == null) return Task.FromException(new ArgumentNullException(nameof(page)));
                lock (_gate)
                {
                    if (_stack.Contains(page))
                    {
                        return Task.FromException(new InvalidOperationException("This popup is already shown."));
                    }

                    _stack.Add(page);
                }

                // The popup lives in the application's window: it finds the app's resources
                // through this parent. It is left in place when the popup closes, so the page's
                // OnParentSet runs once, as when it is first shown.
                if (page.Parent == null && Application.Current != null)
                {
                    page.Parent = Application.Current;
                }

                page.SendAppearing();
                return Task.CompletedTask;
            }

            public Task PopAsync(bool animate = true)
            {
                PopupPage page;
                lock (_gate)
                {
                    if (_stack.Count == 0)
                    {
                        return Task.FromException(new InvalidOperationException("There is no popup to close."));
                    }

                    page = _stack[_stack.Count - 1];
                }

                Remove(page);
                return Task.CompletedTask;
            }

            public Task PopAllAsync(bool animate = true)
            {
                foreach (var page in ReverseStack())
                {
                    Remove(page);
                }

                return Task.CompletedTask;
            }

            internal void Remove(PopupPage page)
            {
                lock (_gate)
                {
                    if (!_stack.Remove(page))
                    {
                        return;
                    }
                }

                page.SendDisappearing();
            }

            IEnumerable<PopupPage> ReverseStack()
            {
                var pages = PopupStack;
                for (var i = pages.Count - 1; i >= 0; i--)
                {
                    yield return pages[i];
                }
            }
        }
    }
}
