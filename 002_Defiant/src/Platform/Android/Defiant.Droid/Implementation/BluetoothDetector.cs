using Android.Bluetooth;
using Defiant.Interface;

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
