/*
 * Placeholder light entry shown when no lights are configured. It has a gray border, a fixed image
 * and a localized fixed name, and assigning Name does nothing.
 */
using Robotics.Mobile.Core.Bluetooth.LE;

namespace Defiant.ViewModels
{
    public class NoLightViewModel : LightViewModel
	{
		public NoLightViewModel ()
		{

		}

		public override Xamarin.Forms.Color BorderColor 
		{ 
			get 
			{ 
				return Constants.Colors.Gray; 
			} 
		}

		public override Xamarin.Forms.ImageSource Image 
		{ 
			get 
			{ 
				return Xamarin.Forms.ImageSource.FromFile ("no_light.png"); 
			}
		}

		public override string Name 
		{
			get 
			{ 
				return Resources.DefiantResources.NoLightsConfigured; 
			}
			set
			{
			}
		}
	}
}
