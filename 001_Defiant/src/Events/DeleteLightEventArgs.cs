/*
 * Event data that names the device a light delete applies to.
 */
using Robotics.Mobile.Core.Bluetooth.LE;

namespace Defiant.Events
{
    public class DeleteLightEventArgs
	{
		public IDevice Device { get; set; }
	}
}
