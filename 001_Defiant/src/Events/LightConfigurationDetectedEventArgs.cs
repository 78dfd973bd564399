/*
 * Event data reporting whether a given light device is configured.
 */
using System;
using Robotics.Mobile.Core.Bluetooth.LE;

namespace Defiant.Events
{
	public class LightConfigurationDetectedEventArgs : EventArgs
	{
		public IDevice Device { get; set; }

		public bool IsConfigured { get; set; }
	}
}
