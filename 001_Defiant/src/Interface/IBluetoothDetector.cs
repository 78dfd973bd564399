/*
 * Contract for a platform check of whether a Bluetooth warning alert should appear.
 */
using Defiant;
using Xamarin.Forms;

namespace Defiant.Interface
{
    public interface IBluetoothDetector
    {
        bool MustShowWarningAlert();
    }
}
