/*
 * Android button renderer that sets the native text again when a Forms button becomes visible,
 * before the normal property handling runs.
 */
using System.ComponentModel;
using Android.Widget;
using Xamarin.Forms;
using AButtonRenderer = Xamarin.Forms.Platform.Android.ButtonRenderer;

[assembly: ExportRenderer(typeof(Xamarin.Forms.Button), typeof(Defiant.Droid.Renderers.ButtonRenderer))]

namespace Defiant.Droid.Renderers
{
	public class ButtonRenderer : AButtonRenderer
    {
		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == VisualElement.IsVisibleProperty.PropertyName)
			{
				var button = sender as Xamarin.Forms.Button;
				if (button != null && button.IsVisible == true)
				{
					// Assigning the text to itself makes the native view apply it once more.
					Control.Text = Control.Text;
				}
			}
            base.OnElementPropertyChanged(sender, e);
        }
	}
}
