/*
 * Lets the user edit a light's settings and sends each change to the shared LightViewModel as it
 * is made. On appearing it listens for SettingsDetected and reads status, and the first report
 * fills the controls. Both sliders snap to 0.05 steps and debounce their sends with a per-slider
 * CancellationTokenSource. Save commits and returns to the root page, and leaving any other way
 * discards the edits.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Defiant.Events;
using Defiant.Resources;
using Defiant.ViewModels;
using Xamarin.Forms;


namespace Defiant
{
	public partial class SettingsPage : ContentPage
	{
		readonly LightViewModel _viewModel;
		/// <summary>
		/// Replaced on every brightness request, and cancelling the previous source drops its
		/// pending send.
		/// </summary>
		CancellationTokenSource _brightnessCancellationSource;
		CancellationTokenSource _dualBriteCancellationSource;
		/// <summary>
		/// Set by SaveClicked so that OnDisappearing does not discard the values just saved.
		/// </summary>
		bool _hasSaved;
		public SettingsPage(LightViewModel viewModel)
		{
			InitializeComponent();

			_viewModel = viewModel;

			Title = DefiantResources.Settings;

			Device.OnPlatform(() =>
			{
				OnTimeLabel.IsVisible = true;
				SensitivityLabel.IsVisible = true;
				DualBriteLabel.IsVisible = true;

			});
		}

		public void OnTimeChanged(object sender, EventArgs e)
		{

			int newValue = OnTimeControl.SelectedValue;
			_viewModel.SetValue(Constants.DataTypes.OnTime, newValue);
		}

		public void FullOnBrightnessValueChanged(object sender, EventArgs e)
		{


			if ((FullOnBrightnessSlider.Value % 0.05) != 0)
			{
				// Example: 0.73 * 20 = 14.6 rounds to 15, giving 0.75, so 75 - 51 = 24 is sent,
				// and SettingsDetected maps it back as (24 + 51) / 100 = 0.75.
				double val = Math.Round(FullOnBrightnessSlider.Value * 20);
				double quantized = (val / 20d);
				int evalue = (int)(quantized*100);

				evalue = Math.Max(0, evalue - 51);

				SetBrightness(evalue);
							FullOnBrightnessSlider.Value = quantized;
			}
		}

		void SetBrightness(int value)
		{
			//Cancel any pending brightness changes before requesting a new one
			if (_brightnessCancellationSource != null)
			{
				_brightnessCancellationSource.Cancel();
			}

			_brightnessCancellationSource = new CancellationTokenSource();
			var token = _brightnessCancellationSource.Token;

			// Waits 100 ms and sends only if no newer request has cancelled the token, so a quick
			// drag sends just its last value.
			Task.Factory.StartNew(async () =>
			{
				await Task.Delay(100);
				if (token.IsCancellationRequested)
					return;

				await _viewModel.SetValue(Constants.DataTypes.FullOnLevel, value);
			});
		}

		public void SensitivityChanged(object sender, EventArgs e)
		{

			int newValue = SensitivityControl.SelectedValue;
			_viewModel.SetValue(Constants.DataTypes.Sensitivity, newValue);
		}

		public void DualBriteDimmingValueChanged(object sender, EventArgs e)
		{

			if ((DualBriteDimmingSlider.Value % 0.05) != 0)
			{
				double val = Math.Round(DualBriteDimmingSlider.Value * 20);
				double quantized = val / 20d;
				int evalue = (int)(quantized * 100);

				// The offset here is 1, so 0.75 sends 74, and SettingsDetected adds the 1 back.
				evalue = Math.Max(0, evalue - 1);
				SetDualBriteDimming(evalue);

				DualBriteDimmingSlider.Value = quantized;
			}
		}

		void SetDualBriteDimming(int value)
		{
			if (_dualBriteCancellationSource != null)
			{
				_dualBriteCancellationSource.Cancel();
			}

			_dualBriteCancellationSource = new CancellationTokenSource();
			var token = _dualBriteCancellationSource.Token;

			Task.Factory.StartNew(async () =>
			{
				await Task.Delay(100);
				if (token.IsCancellationRequested)
					return;

				await _viewModel.SetValue(Constants.DataTypes.DualBriteLevel, value);

			});
		}

		public void DualBriteTimeChanged(object sender, EventArgs e)
		{
			var newValue = DualBriteTimeControl.SelectedValue;

			// The dimming slider can be used only while the time is not set to Off.
			Device.BeginInvokeOnMainThread(() => { DualBriteDimmingSlider.IsEnabled = DualBriteTimeControl.SelectedText != DefiantResources.Off; });

			_viewModel.SetValue(Constants.DataTypes.DualBriteTime, newValue);
		}

		public void SaveClicked(object sender, EventArgs e)
		{
			_viewModel.Save();
			_hasSaved = true;
			Device.BeginInvokeOnMainThread(() => Navigation.PopToRootAsync());
		}

		public void CancelClicked(object sender, EventArgs e)
		{
			_viewModel.Discard();
			Device.BeginInvokeOnMainThread(() => Navigation.PopToRootAsync());
		}

		protected override void OnDisappearing()
		{
			_viewModel.SettingsDetected -= SettingsDetected;
			if (!_hasSaved)
			{
				_viewModel.Discard();
			}
			base.OnDisappearing();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Attached before ReadStatus so the handler is already in place for any report that
			// follows.
			_viewModel.SettingsDetected += SettingsDetected;
			_viewModel.ReadStatus();
			_viewModel.RestartTimer();
		}

		void SettingsDetected(object sender, SettingsDetectedEventArgs args)
		{
			// Detaches itself so only the first report fills the controls, and later reports
			// cannot overwrite the user's edits.
			_viewModel.SettingsDetected -= SettingsDetected;
			OnTimeControl.SelectedValue = args.OnTime;

			// Undoes the offsets subtracted when sending: 51 for the full-on level and 1 for the
			// dual level.
			FullOnBrightnessSlider.Value = (args.FullOnLevel + 51) / 100d;

			SensitivityControl.SelectedValue = args.Sensitivity;

			DualBriteDimmingSlider.Value = (args.DualLevel + 1) / 100d;


			DualBriteTimeControl.SelectedValue = args.DualBriteTime;

		}
	    
	}
}
