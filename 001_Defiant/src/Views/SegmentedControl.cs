/*
 * A view holding SegmentedControlOption children and an integer selected value. Setting
 * SelectedValue raises ValueChanged and property-change notices for SelectedValue and
 * SelectedText. Setting Text raises its own notice.
 */
using System;
using Xamarin.Forms;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;

namespace Defiant.Views
{
	public class SegmentedControl : View, IViewContainer<SegmentedControlOption>, INotifyPropertyChanged
	{
		public SegmentedControl () : base()
		{
			Children = new List<SegmentedControlOption> ();
		}

		public IList<SegmentedControlOption> Children { get; set; }

		public delegate void ValueChangedEventHandler (object sender, EventArgs e);
		public event ValueChangedEventHandler ValueChanged;

		private void OnValueChanged (EventArgs e)
		{
			// Event-based notifications
			if (ValueChanged != null)
				ValueChanged (this, e);

			// SelectedText is computed from SelectedValue, so it is announced alongside it.
			if (PropertyChanged != null) {
				// INotifyPropertyChanged notifications
				PropertyChanged (this, new PropertyChangedEventArgs ("SelectedValue"));
				PropertyChanged (this, new PropertyChangedEventArgs ("SelectedText"));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private int _selectedValue;
		public int SelectedValue
		{
			get { return _selectedValue; }
			// Notifies even when the new value equals the old one.
			set {
				_selectedValue = value;
				OnValueChanged (EventArgs.Empty);
			}
		}

		public string SelectedText 
		{
			get { 
				// Takes the first child with a matching Value and returns an empty string when
				// none matches. For example, SelectedValue 5 with options 0 and 1 yields "".
				var currentItem = Children.FirstOrDefault (x => x.Value == _selectedValue);
				return currentItem == null ? string.Empty : currentItem.Text; 
			}
		}

		private string _text;
		public string Text 
		{
			get { return _text; }
			set	
			{
				_text = value;
				if (PropertyChanged != null) {
					PropertyChanged (this, new PropertyChangedEventArgs ("Text"));
				}
			}
		}
	}
}
