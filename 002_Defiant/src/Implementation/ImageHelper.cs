/*
 * Turns a picture file into a downscaled, upright JPEG and stores it under a random GUID name in a
 * DefiantImages folder of the shared Pictures directory. It returns the new path, or null when the
 * folder cannot be created. ResizeImage reads the EXIF rotation, decodes only the bounds, gets a
 * power-of-two factor from GetSampleSize, decodes the reduced bitmap, then rotates and compresses
 * it.
 */
using System;
using System.IO;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Java.IO;
using Defiant;
using Environment = Android.OS.Environment;
using File = Java.IO.File;

[assembly: Xamarin.Forms.Dependency(typeof(Defiant.Droid.Implementation.ImageHelper))]

namespace Defiant.Droid.Implementation
{
	public class ImageHelper : IImageHelper
    {
		public ImageHelper ()
		{}

		/// <summary>
		/// Doubles the factor while both halved dimensions, divided by it, still exceed their
		/// limits, so the loop stops once either side fits and an image within limits gets 1.
		/// Example: 4000x3000 against 120x120 gives halves 2000 and 1500, and the factor steps 2,
		/// 4, 8, 16. At 16, 1500/16 is 93.75, so the loop stops and the decode comes out about
		/// 250x187.
		/// </summary>
		public int GetSampleSize(BitmapFactory.Options options, int maxWidth, int maxHeight)
		{
			var height = options.OutHeight;
			var width = options.OutWidth;
			var inSampleSize = 1D;

			if (height > maxHeight || width > maxWidth)
			{
				var heightRatio = height / 2;
				var widthRatio = width / 2;

				while (heightRatio / inSampleSize > maxHeight && widthRatio / inSampleSize > maxWidth)
					inSampleSize *= 2;
			}

			return (int)inSampleSize;
		}

		byte[] ResizeImage(string mediaPath, int maxWidth, int maxHeight)
		{
			// First we get the the dimensions of the file on disk
			var angle = 0F;
			var exif = new ExifInterface(mediaPath);
			if (exif != null)
			{
                var orientation = exif.GetAttributeInt(ExifInterface.TagOrientation, (int)Android.Media.Orientation.Normal);
				if (orientation == (int)Android.Media.Orientation.Rotate90)
					angle = 90;
				if (orientation == (int)Android.Media.Orientation.Rotate180)
					angle = 180;
				if (orientation == (int)Android.Media.Orientation.Rotate270)
					angle = 270;
			}
			// This decode fills only OutWidth and OutHeight, without allocating pixels, so the
			// sample size can be worked out before the real decode.
			using (var options = new BitmapFactory.Options{ InJustDecodeBounds = true })
			using (BitmapFactory.DecodeFile(mediaPath, options))
			{
				// Next we calculate the ratio that we need to resize the image by
				// in order to fit the requested dimensions.
				options.InSampleSize = GetSampleSize(options, maxWidth, maxHeight);
				// Must be cleared so the second decode returns actual pixels at the reduced size.
				options.InJustDecodeBounds = false;

				using (var resizedBitmap = BitmapFactory.DecodeFile(mediaPath, options))
				using (var matrix = new Matrix())
				{
					// Rotating by the EXIF angle makes the stored pixels upright; any orientation
					// other than 90, 180 or 270 leaves the angle at 0.
					matrix.PreRotate(angle);
					using (var result = Bitmap.CreateBitmap(resizedBitmap, 0, 0, resizedBitmap.Width, resizedBitmap.Height, matrix, false))
					using (var ms = new MemoryStream())
					{
						result.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);
						return ms.ToArray();
					}
				}
			}
		}

		string SaveImage(byte[] imageData)
		{
			var picturesDirectory = Environment.GetExternalStoragePublicDirectory(Environment.DirectoryPictures);

			var documentsDirectory = new File(picturesDirectory, "DefiantImages");

			if (!documentsDirectory.Exists() && !documentsDirectory.Mkdirs())
				return null;

			var fileName = string.Format("{0}.jpg", Guid.NewGuid().ToString("N"));

			var filePath = System.IO.Path.Combine(documentsDirectory.Path, fileName);
			using (var file = new File(filePath))
			using (var stream = new FileOutputStream(file))
			{
				stream.Write(imageData);

				return file.Path;
			}
		}

		public string SaveImage(string mediaPath)
		{
			byte[] picture;
			using (var fs = new FileStream(mediaPath, FileMode.Open))
			{
				picture = new byte[fs.Length];
				fs.Read(picture, 0, (int)fs.Length);
			}
            // Both limits are 120, so what gets written is a small downsampled copy, not the
            // original file.
            var result = ResizeImage(mediaPath, 120, 120);

			var picturesDirectory = Environment.GetExternalStoragePublicDirectory(Environment.DirectoryPictures);

			var documentsDirectory = new File(picturesDirectory, "DefiantImages");

			if (!documentsDirectory.Exists() && !documentsDirectory.Mkdirs())
				return null;

			var fileName = string.Format("{0}.jpg", Guid.NewGuid().ToString("N"));

			var filePath = System.IO.Path.Combine(documentsDirectory.Path, fileName);
			using (var file = new File(filePath))
			using (var stream = new FileOutputStream(file))
			{
				stream.Write(result);
			}
            GC.Collect();

			return filePath;
		}
	}
}
