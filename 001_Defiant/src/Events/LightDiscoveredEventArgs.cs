/*
 * Event data for a discovered device that also carries a settable on/off state.
 */
using Robotics.Mobile.Core.Bluetooth.LE;

namespace Defiant
{
    public class LightDiscoveredEventArgs : DeviceDiscoveredEventArgs
    {
        public LightDiscoveredEventArgs() : base()
        {
        }

        public bool IsOn { get; set; }
    }
}
