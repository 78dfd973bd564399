using System;
using Android.App;
using Android.Content;
using Android.OS;
using XLabs.Platform.Services.Media;

namespace Defiant.Droid.Implementation.Media
{
	[Activity]
	public class MediaPickerActivity : Activity
	{
		internal static event EventHandler<MediaPickedEventArgs> MediaPicked = delegate { };

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			var action = Intent.GetStringExtra ("action");
			var pickIntent = new Intent (action);
			if (action == Intent.ActionPick)
				pickIntent.SetType ("image/*");
			StartActivityForResult (pickIntent, Intent.GetIntExtra ("id", 0));
		}

		protected override void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);

			var args = resultCode == Result.Canceled || data == null
				? new MediaPickedEventArgs (requestCode, true)
				: new MediaPickedEventArgs (requestCode, false, new MediaFile (data.Data.Path));
			Finish ();
			MediaPicked (this, args);
		}
	}
}
