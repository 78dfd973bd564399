/*
 * Offers the choices for a light that has not been set up. Setup opens the setup page and Restore
 * opens the restore page. Both get the same view model, while Cancel returns to the root page.
 * Whenever the page appears it restarts the view model's timer.
 */
using System;

using Xamarin.Forms;
using Defiant.ViewModels;
using Defiant.Helpers;

namespace Defiant
{
    public partial class NewLightPage : ContentPage
    {
        private readonly Defiant.ViewModels.LightViewModel _viewModel;

        public NewLightPage(Defiant.ViewModels.LightViewModel viewModel)
        {
            InitializeComponent();

            _viewModel = viewModel;
            Title = viewModel.Name;
            var lang = new LanguageHelper<double>();
            // Of the four candidate sizes, only the second (11) differs from 15.
            RestoreButton.FontSize = lang.OnLanguage(15, 11, 15, 15);
        }

        /// <summary>
        /// Pushes the setup page, which saves a name and password and then returns to root.
        /// </summary>
        public void SetUpClicked(object sender, EventArgs args)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
             {
                 Navigation.PushAsync(new SetupPage(_viewModel));
             });

        }

        public void RestoreClicked(object sender, EventArgs args)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                Navigation.PushAsync(new RestorePage(_viewModel));
            });

        }

        public void CancelClicked(object sender, EventArgs args)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    // Drops every page above the root, not just this one.
                    Navigation.PopToRootAsync();
                });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on first display and again when the user comes back to this page.
            _viewModel.RestartTimer();
        }
    }
}
