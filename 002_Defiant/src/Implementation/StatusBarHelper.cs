/*
 * Registers the Android IStatusBarHelper dependency; its SetStatusBarColor performs no action on
 * this platform.
 */
using Defiant.Interface;

[assembly: Xamarin.Forms.Dependency(typeof(Defiant.Droid.Implementation.StatusBarHelper))]

namespace Defiant.Droid.Implementation
{
    public class StatusBarHelper : IStatusBarHelper
	{
		public StatusBarHelper ()
		{}

		public void SetStatusBarColor()
		{
		}
    }
}
