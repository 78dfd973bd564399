/*
 * Runs repeated Bluetooth LE scan rounds through the app's adapter, filtered to one service id.
 * Start resets the device list and begins a round, and each discovery raises LightDiscovered. When
 * the adapter times out, the round's list goes out with ScanTimeout, and after a 5 second pause a
 * new round starts unless Stop was called.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Robotics.Mobile.Core.Bluetooth.LE;
using System;
using Defiant.Events;
using Xamarin.Forms;

namespace Defiant
{
	public class LightScanner
	{
		/// <summary>
		/// Set by Start and cleared by Stop. It decides whether a timed-out round restarts and
		/// keeps IsScanning true between rounds.
		/// </summary>
		private bool continueScanning;
		private readonly IAdapter _adapter;
		/// <summary>
		/// Replaced at each Start, so a list handed to ScanTimeout is no longer added to by this
		/// class.
		/// </summary>
		private IList<IDevice> _discoveredLights;

		public event EventHandler<LightConnectedEventArgs> LightDiscovered = delegate { };
		private void OnLightDiscovered(LightConnectedEventArgs args) 
		{
			if (LightDiscovered != null)
				LightDiscovered (this, args);
		}

		public event EventHandler ScanStarted = delegate { };
		private void OnScanStarted(EventArgs args) {
			if (ScanStarted != null)
				ScanStarted (this, args);
		}

		public event EventHandler<ScanTimeoutEventArgs> ScanTimeout = delegate { };
		private void OnScanTimeout(ScanTimeoutEventArgs args) {
			if (ScanTimeout != null)
				ScanTimeout (this, args);
		}

		private void Do(Action action) {
			if (Device.OS == TargetPlatform.Android) {
				Device.BeginInvokeOnMainThread (action);
			} else {
				action ();
			}
		}

		/// <summary>
		/// Also true during the 5 second pause between rounds, when the adapter itself is idle.
		/// </summary>
		public bool IsScanning {
			get { return _adapter != null && (_adapter.IsScanning || continueScanning); }
		}

		public LightScanner ()
		{
			_adapter = App.GetAdapter ();
			_adapter.ScanTimeoutElapsed += ScanTimeoutElapsed;
			_adapter.DeviceDiscovered += DeviceDiscovered;
		}

		/// <summary>
		/// Appends without a duplicate check. IsOn is read only when the adapter supplies
		/// LightDiscoveredEventArgs; otherwise it is false.
		/// </summary>
		private void DeviceDiscovered(object sender, DeviceDiscoveredEventArgs e)
		{
			_discoveredLights.Add (e.Device);

			var advertisementArgs = e as LightDiscoveredEventArgs;
			var isOn = advertisementArgs != null && advertisementArgs.IsOn;

			var args = new LightConnectedEventArgs () 
				{ 
					Device = e.Device,
					IsOn = isOn
			};
			OnLightDiscovered(args);
		}

		/// <summary>
		/// If Stop runs during the 5000 ms wait, the flag is false and no new round starts.
		/// </summary>
		private async void ScanTimeoutElapsed (object sender, EventArgs e)
		{
			OnScanTimeout (new ScanTimeoutEventArgs (_discoveredLights));

			await Task.Delay (5000);
			if (continueScanning)
				Start ();
		}
		
		/// <summary>
		/// ScanStarted is raised even if the adapter is already scanning, in which case no new scan
		/// is requested.
		/// </summary>
		public void Start () 
		{
			continueScanning = true;
			_discoveredLights = new List<IDevice>();
			OnScanStarted (EventArgs.Empty);
			if (!_adapter.IsScanning)
				_adapter.StartScanningForDevices (Guid.Parse ("8a0d7e33-b80c-4335-8e5f-630031c8c091"));
		}

		/// <summary>
		/// The flag is cleared first so a pending restart in ScanTimeoutElapsed is skipped.
		/// </summary>
		public void Stop () 
		{
			continueScanning = false;

			_adapter.StopScanningForDevices ();
		}
	}
}
