/*
 * Runs the password step for a light whose device asks for one. The Next toolbar command is
 * enabled only while the entered text is at least four characters, and typing is cut to six.
 * Pressing Next shows a busy overlay and asks the view model to check the password. On success the
 * page moves on to the menu page and stores the password in the local device database, creating a
 * record if none was saved. On failure it shows an alert.
 */
using Defiant.ViewModels;
using System;
using Xamarin.Forms;
using Defiant.Resources;
using Defiant.Helpers;

namespace Defiant
{
	public partial class EnterPasswordPage : ContentPage
	{
        /// <summary>
        /// Shared with every page this one pushes, so they all work on the same light.
        /// </summary>
        private readonly LightViewModel _viewModel;
        private readonly ToolbarItem _nextButton;
        private readonly Command _nextCommand;
        private readonly Data.DeviceDatabase _db;

		public EnterPasswordPage(LightViewModel viewModel)
		{
            InitializeComponent();
            _db = new Data.DeviceDatabase();
            _viewModel = viewModel;
            Title = _viewModel.Name;
            // IsFormValid decides whether Next can run; PasswordTextChanged asks the command to
            // re-check it.
            _nextCommand = new Command(CheckPassword, IsFormValid);
            _nextButton = new ToolbarItem()
            {
                Text = DefiantResources.Next,
                Command = _nextCommand
            };
            ToolbarItems.Add(_nextButton);

            // OnLanguage gets four candidate sizes; only the second differs (11 instead of 15).
            var lang = new LanguageHelper<double>();
            RestoreButton.FontSize = lang.OnLanguage(15, 11, 15, 15);
		}

        public void PasswordTextChanged(object sender, EventArgs args)
        {
            // Re-checks the enabled state before any truncation below.
            _nextCommand.ChangeCanExecute();
            // Input longer than six characters is cut to its first six, so "1234567" becomes
            // "123456".
            if (PasswordEntry.Text != null && PasswordEntry.Text.Length > 6)
            {
                PasswordEntry.Text = PasswordEntry.Text.Substring(0, 6);
            }
        }

        private async void CheckPassword()
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(ActivityIndicatorOn);
            bool checkPass = await _viewModel.CheckPasswordAsync(PasswordEntry.Text);
            if (checkPass)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(ActivityIndicatorOff);
                var device = _viewModel.SavedDevice;
                // With no saved record, a new one is built from the light's name and the Bluetooth
                // device ID; an existing record only gets its password replaced.
                device = device ?? new Data.Device() { Name = _viewModel.Name, Guid = _viewModel.BluetoothDevice.ID };
                device.Password = PasswordEntry.Text;

                _db.SaveDevice(device);
                // Keeps the view model in step with the database row just written.
                _viewModel.SavedDevice = device;
            }
            else
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(IncorrectPassword);
            }
        }

        private bool IsFormValid()
        {
            // Null or fewer than four characters keeps Next disabled; with the six-character cut,
            // Next is enabled only for lengths 4 to 6.
            return (PasswordEntry.Text != null && PasswordEntry.Text.Length >= 4);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs each time this page comes into view, including returning from a pushed page.
            _viewModel.RestartTimer();
        }

        public void RestoreClicked(object sender, EventArgs args)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                Navigation.PushAsync(new RestorePage(_viewModel));
            });

        }

        private void ActivityIndicatorOn()
        {
            BusyIndicatorContainer.IsVisible = true;
        }

        /// <summary>
        /// Besides hiding the overlay, this runs the success navigation, so it is queued only after
        /// a correct password.
        /// </summary>
        private async void ActivityIndicatorOff()
        {
            BusyIndicatorContainer.IsVisible = false;
            await Navigation.PushAsync(new MenuPage(_viewModel));
            // Removing this page after the push means going back from the menu skips the password
            // screen.
            Navigation.RemovePage(this);
        }

        private void IncorrectPassword()
        {
            BusyIndicatorContainer.IsVisible = false;
            DisplayAlert(DefiantResources.IncorrectPasswordTitle, DefiantResources.IncorrectPasswordMessage, "OK");
        }

	}
}
