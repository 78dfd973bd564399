// Stand-in for Android.Graphics and Android.Media: bitmaps are decoded, sampled down, rotated and written as JPEG
// by SixLabors.ImageSharp; the drawing types only carry values, as nothing is drawn here.
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Metadata.Profiles.Exif;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }
    }

    public class Path : Java.Lang.Object
    {
        public enum Direction { Cw, Ccw }

        public void AddCircle(float x, float y, float radius, Direction dir)
        {
        }
    }

    public class Paint : Java.Lang.Object
    {
        public enum Style { Fill, Stroke, FillAndStroke }

        public bool AntiAlias { get; set; }
        public float StrokeWidth { get; set; }
        public Color Color { get; set; }

        public void SetStyle(Style style)
        {
        }
    }

    public class Canvas : Java.Lang.Object
    {
        public int Save()
        {
            return 1;
        }

        public bool ClipPath(Path path)
        {
            return true;
        }

        public void Restore()
        {
        }

        public void DrawPath(Path path, Paint paint)
        {
        }
    }

    public class Matrix : Java.Lang.Object
    {
        internal float Degrees { get; private set; }

        public bool PreRotate(float degrees)
        {
            Degrees += degrees;
            return true;
        }
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        internal Bitmap(Image<Rgba32> image)
        {
            Image = image;
        }

        internal Image<Rgba32> Image { get; }
        public int Width { get { return Image.Width; } }
        public int Height { get { return Image.Height; } }

        public enum CompressFormat { Jpeg }

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            // The filter flag is ignored and only the matrix's rotation is applied to the cropped
            // image.
            return new Bitmap(source.Image.Clone(c => c.Crop(new Rectangle(x, y, width, height)).Rotate(m.Degrees)));
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            Image.SaveAsJpeg(stream, new JpegEncoder { Quality = quality });
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            Image.Dispose();
        }
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }

        // With InJustDecodeBounds only the size is read; else the picture, sampled down by InSampleSize.
        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            if (opts.InJustDecodeBounds)
            {
                var info = SixLabors.ImageSharp.Image.Identify(pathName);
                opts.OutWidth = info.Width;
                opts.OutHeight = info.Height;
                return null;
            }
            var image = SixLabors.ImageSharp.Image.Load<Rgba32>(pathName);
            // Android rounds InSampleSize down to a power of two, but this stub divides by the
            // value as given, so 3 gives a third of each side rather than a half.
            if (opts.InSampleSize > 1)
                image.Mutate(c => c.Resize(image.Width / opts.InSampleSize, image.Height / opts.InSampleSize));
            opts.OutWidth = image.Width;
            opts.OutHeight = image.Height;
            return new Bitmap(image);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }
}

namespace Android.Media
{
    public enum Orientation { Normal = 1, Rotate180 = 3, Rotate90 = 6, Rotate270 = 8 }

    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";
        readonly ExifProfile _profile;

        public ExifInterface(string filename)
        {
            _profile = Image.Identify(filename).Metadata.ExifProfile;
        }

        public int GetAttributeInt(string tag, int defaultValue)
        {
            // Only the orientation tag is read, and any other tag gives the default, unlike
            // Android, which reads each tag it knows.
            var orientation = tag == TagOrientation ? _profile?.GetValue(ExifTag.Orientation) : null;
            return orientation == null ? defaultValue : orientation.Value;
        }
    }
}
