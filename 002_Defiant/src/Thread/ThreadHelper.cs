/*
 * Returns true only when the lowercased device manufacturer string equals one fixed brand name.
 */
using Android.OS;
using Xamarin.Forms;

namespace Defiant.Droid
{
	public static class ThreadHelper
	{
		public static bool MustRunOnUIThread()
		{
			var brand = Build.Manufacturer;

			return brand.ToLower() == "samsung";
		}
	}
}
