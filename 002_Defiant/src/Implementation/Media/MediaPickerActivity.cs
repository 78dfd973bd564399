using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using XLabs.Platform.Services.Media;

namespace Defiant.Droid.Implementation.Media
{
	[Activity]
	public class MediaPickerActivity : Activity
	{
		/// <summary>
		/// The empty delegate lets the event be raised with no null check.
		/// </summary>
		internal static event EventHandler<MediaPickedEventArgs> MediaPicked = delegate { };

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			// Recreated (the screen turned) while the picker is open: its result comes here all the same
			if (savedInstanceState != null)
				return;

			var action = Intent.GetStringExtra ("action");
			var pickIntent = new Intent (action);
			if (action == Intent.ActionPick)
				pickIntent.SetType ("image/*");
			else
				pickIntent.PutExtra (MediaStore.ExtraOutput, Android.Net.Uri.FromFile (new Java.IO.File (PicturePath)));
			// The request id doubles as the request code, so OnActivityResult reports the id
			// MediaPicker waits for.
			StartActivityForResult (pickIntent, Intent.GetIntExtra ("id", 0));
		}

		// The camera writes its photo here; a picked image, which comes as a content URI and not a file, is copied here.
		string PicturePath {
			// The file is named after the request id, so each request gets its own file; id 3
			// gives picture3.jpg.
			get { return Path.Combine (ExternalCacheDir.Path, "picture" + Intent.GetIntExtra ("id", 0) + ".jpg"); }
		}

		protected override void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);

			var picked = Intent.GetStringExtra ("action") == Intent.ActionPick;
			// A pick without a URI counts as cancelled. The camera hands back no data, because its
			// photo is already at PicturePath.
			var args = resultCode == Result.Canceled || picked && data?.Data == null
				? new MediaPickedEventArgs (requestCode, true)
				: new MediaPickedEventArgs (requestCode, false, new MediaFile (picked ? Copy (data.Data) : PicturePath));
			Finish ();
			MediaPicked (this, args);
		}

		string Copy (Android.Net.Uri uri)
		{
			using (var input = ContentResolver.OpenInputStream (uri))
			using (var output = File.Create (PicturePath))
				input.CopyTo (output);
			return PicturePath;
		}
	}
}
