/*
 * Event data reporting whether a password sent to a light was accepted.
 */
using System;
using Robotics.Mobile.Core.Bluetooth.LE;

namespace Defiant.Events
{
	public class PasswordCheckedEventArgs : EventArgs
	{
		public IDevice Device { get; set; }

		public bool IsCorrect { get; set; }
	}
}
