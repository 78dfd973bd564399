/*
 * Event data for a scan timeout, carrying the list of devices found, kept as the same reference
 * passed in.
 */
using System;
using Robotics.Mobile.Core.Bluetooth.LE;
using System.Collections.Generic;

namespace Defiant.Events
{
    public class ScanTimeoutEventArgs : EventArgs
    {
        public ScanTimeoutEventArgs(IList<IDevice> discoveredDevices)
        {
            DiscoveredDevices = discoveredDevices;
        }

        public IList<IDevice> DiscoveredDevices { get; set; }
    }
}
