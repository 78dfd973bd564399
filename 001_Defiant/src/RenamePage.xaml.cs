/*
 * Page for renaming a light and optionally attaching a photo through the inherited camera flow.
 * The entry starts with the view model's current name. Saving checks the length and sets the name
 * on the view model, then copies the name and any new image onto the saved device record. It
 * writes that record to the device database and raises the image-changed notification before
 * popping to the root. Cancel pops to the root without saving.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Robotics.Mobile.Core.Bluetooth.LE;
using XLabs.Forms.Controls;
using Defiant.Resources;

namespace Defiant
{
    public class RenamePage : BaseCameraPage
    {
        readonly ViewModels.LightViewModel _viewModel;
        readonly Data.DeviceDatabase _db;

        Entry NameEntry;

        public RenamePage(ViewModels.LightViewModel viewModel)
        {
            InitializeComponent();
            Title = DefiantResources.RenameLight;

            _viewModel = viewModel;
            NameEntry.Text = _viewModel.Name;
            _db = new Data.DeviceDatabase();
        }

        public async void SaveClicked(object sender, EventArgs args)
        {
            // Accepts 1 to 18 characters, and a whitespace-only name passes. The alert is not
            // awaited, so the method returns at once.
            if (string.IsNullOrEmpty(NameEntry.Text) || NameEntry.Text.Length > 18)
            {
                DisplayAlert(DefiantResources.InvalidNameLengthTitle, DefiantResources.InvalidNameLengthMessage, DefiantResources.OK);
                return;
            }
				
            await _viewModel.SetName(NameEntry.Text);

            if (ImageName != null)
            {
                _viewModel.SavedDevice.ImageName = ImageName;
            }

            // Taken from the view model after SetName completes rather than from the entry text.
            _viewModel.SavedDevice.Name = _viewModel.Name;

            _db.SaveDevice(_viewModel.SavedDevice);

            _viewModel.FireImageChanged();

            Device.BeginInvokeOnMainThread(() =>
            {
                Navigation.PopToRootAsync();
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.RestartTimer();
        }

        public void CancelClicked(object sender, EventArgs args)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Navigation.PopToRootAsync();
            });
        }

        void InitializeComponent()
        {
            this.LoadFromXaml(typeof(RenamePage));
            NameEntry = this.FindByName<Entry>("NameEntry");
        }
    }
}
