/*
 * An Image subclass that adds a bindable BorderColor, defaulting to Constants.Colors.Gray.
 */
using Xamarin.Forms;

namespace Defiant.Views
{
    public class ImageCircle : Image
    {
        /// <summary>
        /// The lambda only names the BorderColor property for registration.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create<ImageCircle, Color>(x => x.BorderColor, Constants.Colors.Gray);

        public Color BorderColor
        {
            get
            {
                return (Color) GetValue(BorderColorProperty);
            }
            set
            {
                SetValue(BorderColorProperty, value);
            }
        }

    }
}
