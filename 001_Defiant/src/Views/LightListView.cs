/*
 * ListView subclass with no added behaviour, usable as its own type.
 */
using Xamarin.Forms;

namespace Defiant.Views
{
	public class LightListView : ListView
	{
		public LightListView()
		{
		}
	}
}
