/*
 * Keeps the home dashboard's layout in step with its carousel and with the bound
 * DashboardViewModel, and bounces two arrow images. Each carousel position change logs an
 * analytics event. When the view model's ShowStages flag is false, the same change also moves the
 * stages container, and on account pages the carousel, up by 120. The arrows bounce once when the
 * view gets a parent. They bounce again whenever the view model reports IsShowRecent,
 * ArrowUpOpacity or Position changing. Layout shifts and arrow hooks need a DashboardViewModel as
 * BindingContext; without one, the carousel handler only logs analytics.
 */
using System;
using Xamarin.Forms;
using EvroRa.ViewModel;
using EvroRa.Helper;
using static EvroRa.Resources.Helpers.Enum;
using EvroRa.Analytics;
using EvroRa.DTO;
using EvroRa.Resources;
using EvroRa.Controls;
using EvroRa.Controls.Extended;

namespace EvroRa.Views
{
    public partial class HomeView : ContentView
    {
        public HomeView()
        {
            InitializeComponent();

            carousel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName.Equals("Position"))
                {
                    var carousel = sender as CarouselView.FormsPlugin.Abstractions.CarouselViewControl;

                    // Position 0 is the all-accounts page. Later pages map to AccountOverviewList
                    // at Position - 1, so Position 2 reads index 1 of the list held by the first
                    // carousel item.
                    if (carousel.ItemsSource.GetCount() > 1 && carousel.Position > 0)
                    {
                        var carouselDTO = (Carousel)carousel.ItemsSource.GetItem(0);
                        var accountInfo = carouselDTO.AccountOverviewList[carousel.Position - 1];
                        // Every account page logs the same savings-account event, whatever account
                        // it shows.
                        AnalyticsHelper.Track(UserTapped.ViewSavingsAccount, PageName.Home);
                    }
                    else 
                    {
                        AnalyticsHelper.Track(UserTapped.ViewAllAccounts, PageName.Home);
                    }

                    var viewModel = BindingContext as DashboardViewModel;
                    if (viewModel != null)
                    {
                        if (viewModel.ShowStages)
                        {
                            FiveStagesContainer.TranslationY = 0;
                            carousel.TranslationY = 0;
                        }
                        else
                        {
                            // With stages hidden, the carousel moves up with the container only on
                            // an account page. On the first page, or with a single item, it stays
                            // at 0.
                            FiveStagesContainer.TranslationY = -120;

                            if (carousel.ItemsSource.GetCount() > 1 && carousel.Position > 0)
                            {
                                carousel.TranslationY = -120;
                            }
                            else
                            {
                                carousel.TranslationY = 0;
                            }
                        }
                    }
                }
            };
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            // Reacts to a ShowStages change on this view but reads the flag from the view model.
            // It moves only the stages container and leaves the carousel's offset as the position
            // handler last set it.
            if (propertyName?.Equals("ShowStages") == true)
            {
                var viewModel = BindingContext as DashboardViewModel;
                if (viewModel != null)
                {
                    if (viewModel.ShowStages)
                    {
                        FiveStagesContainer.TranslationY = 0;
                    }
                    else
                    {
                        FiveStagesContainer.TranslationY = -120;
                    }
                }
            }
            base.OnPropertyChanged(propertyName);
        }

        protected override async void OnParentSet()
        {
            base.OnParentSet();
            AnimateArrow();
        }

        /// <summary>
        /// Seven 50 ms steps, about 350 ms, with Y offsets 0, 0, 4, 0, 4, 0, 0, giving two 4-unit
        /// dips. Errors are caught here because an async void method has no caller to receive them.
        /// </summary>
        private async void AnimateArrowDown()
        {
            try
            {
                await arrowDownImage.TranslateTo(0, 0, 50, Easing.CubicIn);
                await arrowDownImage.TranslateTo(0, 0, 50, Easing.Linear);
                await arrowDownImage.TranslateTo(0, 4, 50, Easing.CubicOut);
                await arrowDownImage.TranslateTo(0, 0, 50, Easing.Linear);
                await arrowDownImage.TranslateTo(0, 4, 50, Easing.CubicOut);
                await arrowDownImage.TranslateTo(0, 0, 50, Easing.CubicIn);
                await arrowDownImage.TranslateTo(0, 0, 50, Easing.Linear);
            }
            catch (Exception) { }
        }

        private async void AnimateArrow()
        {
            try
            {
                await arrowUpImage.TranslateTo(0, 0, 50, Easing.CubicIn);
                await arrowUpImage.TranslateTo(0, 0, 50, Easing.Linear);
                await arrowUpImage.TranslateTo(0, 4, 50, Easing.CubicOut);
                await arrowUpImage.TranslateTo(0, 0, 50, Easing.Linear);
                await arrowUpImage.TranslateTo(0, 4, 50, Easing.CubicOut);
                await arrowUpImage.TranslateTo(0, 0, 50, Easing.CubicIn);
                await arrowUpImage.TranslateTo(0, 0, 50, Easing.Linear);
            }
            catch (Exception) { }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var viewModel = BindingContext as DashboardViewModel;
            if (viewModel != null)
            {
                viewModel.PropertyChanged += (sender, e) =>
                {
                    // Only these three property names restart the bounce.
                    if (e.PropertyName == "IsShowRecent" || e.PropertyName == "ArrowUpOpacity" || e.PropertyName == "Position")
                    {
                        // Neither call is awaited, so both arrows bounce at the same time.
                        AnimateArrow();
                        AnimateArrowDown();
                    }
                };
            }
        }
    }
}
