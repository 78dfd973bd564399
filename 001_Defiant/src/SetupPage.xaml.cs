/*
 * Sets up a new light from a camera-capable page. It builds name, password and confirm-password
 * entries in code and checks them when Save is pressed. If the checks pass, it writes the password
 * and then the name to the light and marks it as configured. It then saves a local record that
 * includes the image name from the base page. Each failed check shows its own alert and stops
 * before anything is sent to the device.
 */
using Defiant.ViewModels;
using Xamarin.Forms;
using XLabs.Forms.Controls;
using Defiant.Resources;
using System.Threading.Tasks;
using System;

namespace Defiant
{
	public partial class SetupPage : BaseCameraPage
	{
        private readonly LightViewModel _viewModel;
        private readonly Data.DeviceDatabase _db;
        /// <summary>
        /// These three entries are created in the constructor, not in XAML, and added to the named
        /// stack layouts.
        /// </summary>
        private readonly ExtendedEntry NameEntry;
        private readonly ExtendedEntry PasswordEntry;
        private readonly ExtendedEntry VerifyPasswordEntry;

        public SetupPage(LightViewModel viewModel)
        {
            InitializeComponent ();
            _db = new Data.DeviceDatabase();
            _viewModel = viewModel;
            Title = _viewModel.Name;

            NameEntry = new ExtendedEntry
            {
                Font = Font.SystemFontOfSize(15),
                Placeholder = DefiantResources.EnterName
            };
            NameStackLayout.Children.Add(NameEntry);

            PasswordEntry = new ExtendedEntry
            {
                Font = Font.SystemFontOfSize(15),
                IsPassword = true,
                Placeholder = DefiantResources.PleaseCreateFourCharacterPassword
            };
            PasswordStackLayout.Children.Add(PasswordEntry);

            // Uses the same placeholder as the first password entry; SaveClicked compares the two
            // texts exactly.
            VerifyPasswordEntry = new ExtendedEntry
            {
                Font = Font.SystemFontOfSize(15),
                IsPassword = true,
                Placeholder = DefiantResources.PleaseCreateFourCharacterPassword

            };
            VerifyPasswordStackLayout.Children.Add(VerifyPasswordEntry);

        }

        public async void SaveClicked(object sender, EventArgs e)
        {
            // A name must be 1 to 18 characters; empty, null or 19 or more shows the name-length
            // alert.
            if (string.IsNullOrEmpty(NameEntry.Text) || NameEntry.Text.Length > 18)
            {
                DisplayAlert(DefiantResources.InvalidNameLengthTitle, DefiantResources.InvalidNameLengthMessage, DefiantResources.OK);
                return;
            }
            // The password must be 4 to 6 characters, so "123" and "1234567" are both rejected
            // here.
            if (PasswordEntry.Text == null || PasswordEntry.Text.Length < 4 || PasswordEntry.Text.Length > 6)
            {
                DisplayAlert(DefiantResources.InvalidPasswordLengthTitle, DefiantResources.InvalidPasswordLengthMessage, DefiantResources.OK);
                return;
            }
            // Runs only after the length check passed; any difference, including case, shows the
            // mismatch alert.
            if (PasswordEntry.Text != VerifyPasswordEntry.Text)
            {
                DisplayAlert(DefiantResources.PasswordsDoNotMatchTitle, DefiantResources.PasswordsDoNotMatchMessage, DefiantResources.OK);
                return;
            }


            Xamarin.Forms.Device.BeginInvokeOnMainThread(ActivityIndicatorOn);

            // The password is sent before IsConfigured is set and before the name, and this order
            // is kept on every platform.
            await _viewModel.SetPassword(PasswordEntry.Text);
            _viewModel.IsConfigured = true;
            // Only on Android is there a 100 ms pause between the two device writes.
            if (Xamarin.Forms.Device.OS == TargetPlatform.Android)
            {
                await Task.Delay(100);
            }
            await _viewModel.SetName(NameEntry.Text);

            // A fresh record is built every time, keyed by the view model's Id, and not read back
            // from the database.
            Data.Device save = new Data.Device();
            save.Guid = _viewModel.Id;
            save.Name = NameEntry.Text;
            save.Password = PasswordEntry.Text;
            // ImageName comes from BaseCameraPage.
            save.ImageName = ImageName;
            _db.SaveDevice(save);

            // Later pages read the saved name and password from here instead of querying the
            // database.
            _viewModel.SavedDevice = save;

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
            // After a successful save the whole stack is popped, so the user lands on the root
            // page, not on the setup choice page.
            Navigation.PopToRootAsync();
        }

        
    }
}
