/*
 * Asks the view model to restore the light while a busy overlay is shown, then returns to the root
 * page. The overlay is switched on before the restore is awaited and off after it, and hiding it
 * also does the navigation. Cancel returns to root without restoring, and appearing restarts the
 * view model's timer.
 */
using Defiant.ViewModels;
using System;
using Xamarin.Forms;
using Defiant.Helpers;

namespace Defiant
{
    public partial class RestorePage : ContentPage
    {
        private readonly LightViewModel _viewModel;
        private readonly Defiant.Data.DeviceDatabase _db;

        public RestorePage(LightViewModel viewModel)
        {
            InitializeComponent ();
            _db = new Data.DeviceDatabase();
            _viewModel = viewModel;
            Title = _viewModel.Name;
            var lang = new LanguageHelper<double>();
            // Only the second of the four candidate sizes (11) differs from 15.
            RestoreButton.FontSize = lang.OnLanguage(15, 11, 15, 15);
		}

        public async void RestoreClicked(object sender, EventArgs e)
        {
            // Queued on the UI thread so the overlay is up while the await below runs.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(ActivityIndicatorOn);
            await _viewModel.RestoreAsync();
            // Runs only after RestoreAsync completes; an exception from it would skip this line
            // and leave the overlay visible.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(ActivityIndicatorOff);
        }

        public void CancelClicked(object sender, EventArgs e)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                Navigation.PopToRootAsync();
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.RestartTimer();
        }

        private void ActivityIndicatorOn()
        {
            BusyIndicatorContainer.IsVisible = true;
        }

        private void ActivityIndicatorOff()
        {
            BusyIndicatorContainer.IsVisible = false;
            // Leaving for root here means a finished restore never returns to the page that opened
            // this one.
            Navigation.PopToRootAsync();
        }
	}
}
