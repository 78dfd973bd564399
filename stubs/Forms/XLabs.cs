// Stand-in for XLabs (Forms side): ExtendedEntry and the media-picker types the project calls.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace XLabs.Forms.Controls
{
    public class ExtendedEntry : Entry
    {
        /// <summary>
        /// A plain property here; XLabs makes Font bindable.
        /// </summary>
        public Font Font { get; set; }
    }
}

namespace XLabs.Platform.Services.Media
{
    public enum CameraDevice { Rear, Front }

    public class CameraMediaStorageOptions
    {
        public CameraDevice DefaultCamera { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public interface IMediaPicker
    {
        Task<MediaFile> TakePhotoAsync(CameraMediaStorageOptions options);
        Task<MediaFile> SelectPhotoAsync(CameraMediaStorageOptions options);
    }
}

// LightViewModel imports these namespaces; nothing in them is called.
namespace XLabs.Ioc
{
    static class Imported
    {
    }
}

namespace XLabs.Platform.Device
{
    static class Imported
    {
    }
}
