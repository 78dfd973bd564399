/*
 * Hosts the Xamarin.Forms app: OnCreate registers the media picker service, initializes Forms,
 * installs the adapter on App and only then loads App, since Forms.Init must run before
 * LoadApplication.
 */
using Android.App;
using Android.OS;

using Xamarin.Forms;
using XLabs.Forms;
using XLabs.Platform.Services.Media;

namespace Defiant.Droid
{
    /// <summary>
    /// Handling orientation and screen-size changes here keeps Android from recreating the activity
    /// on rotation.
    /// </summary>
    [Activity(
        Theme = "@style/Theme.Defiant",
        Label = "Defiant",
        Icon = "@drawable/icon",
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, 
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MainActivity : XFormsApplicationDroid
    {
		public MainActivity ()
		{
		}

		protected override void OnCreate (Bundle bundle)
        {
            DependencyService.Register<IMediaPicker, Implementation.Media.MediaPicker>();

            base.OnCreate(bundle);

            Forms.Init (this, bundle);
            App.SetAdapter(new Implementation.LE.Adapter());

			LoadApplication(new App());
        }
    }
}
