/*
 * Contract for saving an image from a media path and returning a name for it.
 */
using Xamarin.Forms;

namespace Defiant
{
    public interface IImageHelper
    {
        string SaveImage(string mediaPath);
    }
}
