/*
 * Launcher activity that immediately starts MainActivity; NoHistory drops it from the back stack,
 * so pressing back from MainActivity does not return here.
 */
using Android.App;
using Android.OS;

namespace Defiant.Droid
{
    [Activity(Theme = "@style/Theme.Splash", 
        MainLauncher = true, 
        NoHistory = true,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SplashActivity : Activity
    {
		public SplashActivity ()
		{
		}

		protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);
            StartActivity (typeof(MainActivity));
        }
    }
}
