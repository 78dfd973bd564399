/*
 * Subclass of Switch that adds no behaviour of its own.
 */
using Xamarin.Forms;

namespace Defiant.Views
{
	public class LightSwitch : Switch
	{
		public LightSwitch () : base()
		{
		}
	}
}
