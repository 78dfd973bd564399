/*
 * One option of a segmented control. It stores its Text and integer Value in bindable properties
 * so both can be set or bound from XAML.
 */
using Xamarin.Forms;

namespace Defiant.Views
{
	public class SegmentedControlOption : View
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create((SegmentedControlOption x) => x.Text, string.Empty);
		/// <summary>
		/// With this default of 0, an option given no Value matches a control whose SelectedValue
		/// is still 0.
		/// </summary>
		public static readonly BindableProperty ValueProperty = BindableProperty.Create((SegmentedControlOption x) => x.Value, 0);

		public SegmentedControlOption ()
		{
		}

		public string Text 
		{
			get { return (string)GetValue (TextProperty); }
			set { SetValue (TextProperty, value); }
		}

		public int Value
		{
			get { return (int)GetValue (ValueProperty); }
			set { SetValue (ValueProperty, value); }
		}
	}
}
