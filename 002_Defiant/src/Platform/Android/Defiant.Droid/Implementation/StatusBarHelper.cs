using Defiant.Interface;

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
