/*
 * Event data for a discovered light and whether it is on.
 */
using System;
using Robotics.Mobile.Core.Bluetooth.LE;

namespace Defiant.Events
{
	public class LightConnectedEventArgs : EventArgs
	{
		public IDevice Device { get; set; }
		public bool IsOn { get; set; }
	}
}
