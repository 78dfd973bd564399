/*
 * Shows a prompt page without a navigation bar whose button swaps this page for a scan page built
 * from App.GetAdapter().
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Defiant
{
    public partial class PromptPage : ContentPage
    {
        #region Constructor
        public PromptPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            BeginButton.Clicked += (sender, e) =>
            {
                Close();
            };

            
        }
        #endregion

        #region Methods
        void Close()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PushAsync(new ScanPage(App.GetAdapter()));
                // Removing this page only after the push completes keeps the stack from going
                // empty, and Back from the scan page skips the prompt.
                Navigation.RemovePage(this);
            });
        }
        #endregion
    }
}
