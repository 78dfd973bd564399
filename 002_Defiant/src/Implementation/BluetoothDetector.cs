/*
 * Reports that a warning is needed when the device has no Bluetooth adapter or its adapter is
 * switched off.
 */
using Android.Bluetooth;
using Defiant.Interface;

[assembly: Xamarin.Forms.Dependency(typeof(Defiant.Droid.Implementation.BluetoothDetector))]

namespace Defiant.Droid.Implementation
{
	public class BluetoothDetector : IBluetoothDetector
	{
		public bool MustShowWarningAlert()
		{
			var adapter = BluetoothAdapter.DefaultAdapter;
			return adapter == null || !adapter.IsEnabled;
		}
	}
}
