/*
 * Implements IMediaPicker by starting MediaPickerActivity with the camera or gallery action and a
 * request number. It returns a task that completes when the activity raises MediaPicked with that
 * same number. The storage options are ignored.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Provider;
using Xamarin.Forms;
using XLabs.Platform.Services.Media;

namespace Defiant.Droid.Implementation.Media
{
	public class MediaPicker : IMediaPicker
	{
		int _requestId;

		public Task<MediaFile> TakePhotoAsync (CameraMediaStorageOptions options)
		{
			return PickPhotoAsync (MediaStore.ActionImageCapture);
		}

		public Task<MediaFile> SelectPhotoAsync (CameraMediaStorageOptions options)
		{
			return PickPhotoAsync (Intent.ActionPick);
		}

		Task<MediaFile> PickPhotoAsync (string action)
		{
			// Numbers start at 1; a handler ignores results that carry another request's number.
			var id = ++_requestId;
			var picked = new TaskCompletionSource<Task<MediaFile>> ();
			EventHandler<MediaPickedEventArgs> handler = null;
			handler = (sender, e) => {
				if (e.RequestId != id)
					return;
				MediaPickerActivity.MediaPicked -= handler;
				picked.TrySetResult (e.ToTask ());
			};
			MediaPickerActivity.MediaPicked += handler;

			var intent = new Intent (Forms.Context, typeof (MediaPickerActivity));
			intent.PutExtra ("id", id);
			intent.PutExtra ("action", action);
			Forms.Context.StartActivity (intent);
			// Unwrap passes on the outcome of e.ToTask, whether a result or a fault.
			return picked.Task.Unwrap ();
		}
	}
}
