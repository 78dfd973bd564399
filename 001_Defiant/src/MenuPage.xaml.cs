/*
 * Menu page for one light, titled with its name. Settings, rename and restore each push a page
 * sharing the same view model, and cancel pops back to the root page. Each time the page appears,
 * the view model's timer is restarted.
 */
using System;
using Xamarin.Forms;
using Defiant.Events;
using Defiant.ViewModels;
using Defiant.Helpers;

namespace Defiant
{
	public partial class MenuPage : ContentPage
	{
		private readonly LightViewModel _viewModel;

		public MenuPage (LightViewModel viewModel)
		{
			InitializeComponent ();

			_viewModel = viewModel;
			Title = _viewModel.Name;

			var languageHelper = new LanguageHelper<double> ();
			// OnLanguage picks one of the four sizes by the current language; only the second is
			// smaller.
			RestoreButton.FontSize = languageHelper.OnLanguage (15, 11, 15, 15);
		}

		public void SettingsClicked (object sender, EventArgs args) 
		{
			Device.BeginInvokeOnMainThread (() => Navigation.PushAsync(new SettingsPage(_viewModel)));
		}

		public void RenameClicked (object sender, EventArgs args) 
		{
			Device.BeginInvokeOnMainThread (() => Navigation.PushAsync(new RenamePage(_viewModel)));
		}

		public void RestoreClicked (object sender, EventArgs args) 
		{
			Device.BeginInvokeOnMainThread (() => Navigation.PushAsync(new RestorePage(_viewModel)));
		}

		public void CancelClicked (object sender, EventArgs args) 
		{
			Device.BeginInvokeOnMainThread (() => Navigation.PopToRootAsync());
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();

			_viewModel.RestartTimer ();
		}
	}
}
