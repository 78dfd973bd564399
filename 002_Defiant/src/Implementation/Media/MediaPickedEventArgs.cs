/*
 * Carries the outcome of a media pick, identified by RequestId, as a cancellation, an error or a
 * picked file. ToTask turns that outcome into an already completed Task.
 */
using System;
using System.Threading.Tasks;
using XLabs.Platform.Services.Media;

namespace Defiant.Droid.Implementation.Media
{
	internal class MediaPickedEventArgs : EventArgs
	{
		public MediaPickedEventArgs (int id, Exception error)
		{
			if (error == null)
				throw new ArgumentNullException ("error");

			this.RequestId = id;
			this.Error = error;
		}

        public MediaPickedEventArgs(int id, bool isCanceled, MediaFile media = null)
		{
			this.RequestId = id;
			this.IsCanceled = isCanceled;

			if (!this.IsCanceled && media == null)
				throw new ArgumentNullException ("media");

			this.Media = media;
		}

		public int RequestId { get; private set; }

		public bool IsCanceled { get; private set; }

		public Exception Error { get; private set; }

        public MediaFile Media { get; private set; }

        /// <summary>
        /// Cancellation is checked before Error, so the task is canceled, faulted or holds Media,
        /// in that order of precedence.
        /// </summary>
        public Task<MediaFile> ToTask()
		{
			var tcs = new TaskCompletionSource<MediaFile>();
			if (this.IsCanceled)
				tcs.SetCanceled();
			else if (this.Error != null)
				tcs.SetException (this.Error);
			else
                tcs.SetResult(this.Media);

			return tcs.Task;
		}
	}
}
