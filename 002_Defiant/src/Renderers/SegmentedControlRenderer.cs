/*
 * Renders a SegmentedControl as a tappable block showing its title and current selection; tapping
 * opens a single-choice dialog of the child options. Choosing an item maps its text through
 * _valueToId and sets SelectedValue on the element, and the ValueChanged handler copies
 * SelectedText back into _textView on the main thread. The options list and lookup are rebuilt
 * each time a new element is attached, and the old element's handler is detached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Defiant.Droid.Renderers;
using Defiant.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using TextView = Android.Widget.TextView;
using LinearLayout = Android.Widget.LinearLayout;
using RelativeLayout = Android.Widget.RelativeLayout;

[assembly: ExportRenderer(typeof(SegmentedControl), typeof(SegmentedControlRenderer))]

namespace Defiant.Droid.Renderers
{
    /// <summary>
    /// Renders a <see cref="SegmentedControl" /> for Android.
    /// </summary>
    public class SegmentedControlRenderer : ViewRenderer<SegmentedControl, RelativeLayout>
    {
        private SegmentedControl _segmentedControl;
        /// <summary>
        /// Maps option text to its value; built alongside _options so dialog positions map back to
        /// values.
        /// </summary>
        private Dictionary<string, int> _valueToId;
        /// <summary>
        /// Shows the current selection and is the source Click uses to find which option to
        /// pre-check.
        /// </summary>
        private TextView _textView;
        private IList<string> _options;

        /// <summary>
        /// Initializes a new instance of the <see cref="SegmentedControlRenderer" /> class.
        /// </summary>
        public SegmentedControlRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SegmentedControl> e)
        {
            base.OnElementChanged(e);

            // Detaching from the old element stops its value changes from updating this renderer's
            // views.
            if (e.OldElement != null)
            {
                e.OldElement.ValueChanged -= ValueChanged;
            }

            if (e.NewElement == null)
            {
                return;
            }

            _segmentedControl = e.NewElement;
            _segmentedControl.ValueChanged += ValueChanged;

            var spinnerTappable = new RelativeLayout(Context)
            {
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0)
            };

            var widget = new LinearLayout(Context)
            {
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
            };
            widget.Orientation = Android.Widget.Orientation.Vertical;
            
            var lblTitle = new TextView(Context)
            {
                Text = e.NewElement.Text,
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            };
            lblTitle.SetTextColor(Xamarin.Forms.Color.Black.ToAndroid());
            widget.AddView(lblTitle);

            _textView = new TextView(Context)
            {
                Text = e.NewElement.SelectedText,
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            };

            _textView.SetTextColor(Xamarin.Forms.Color.FromHex("4D4D4D").ToAndroid());

            widget.AddView(_textView);

            spinnerTappable.Click += Click;
            spinnerTappable.AddView(widget);

            // A second child with the same Text makes Add throw, since Dictionary keys must be
            // unique.
            _valueToId = new Dictionary<string, int>();

            // Order matches Children, so a dialog position indexes straight into this list.
            _options = e.NewElement.Children.Select(x => x.Text).ToList();

            foreach (var option in e.NewElement.Children)
            {
                _valueToId.Add(option.Text, option.Value);
            }

            SetNativeControl(spinnerTappable);
        }

        private void Click(object sender, EventArgs e)
        {

            // If the displayed text matches no option, IndexOf yields -1 and the dialog opens with
            // nothing checked.
            var selectedIndex = _options.IndexOf(_textView.Text);
            var alertBuilder = new AlertDialog.Builder(Context);
            alertBuilder.SetTitle(_segmentedControl.Text);
            alertBuilder.SetIcon(17301659);
            alertBuilder.SetSingleChoiceItems(_options.ToArray(), selectedIndex, ItemChosen);
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                alertBuilder.Show();
            });
        }

        private void ItemChosen(object sender, DialogClickEventArgs args)
        {

            // args.Which is the tapped position in _options, e.g. 1 picks the second child's text,
            // then its value.
            var option = _options[args.Which];
            var id = _valueToId[option];
            _segmentedControl.SelectedValue = id;
            var dialog = sender as AlertDialog;
            if (dialog != null)
            {
                dialog.Dismiss();
            }
        }

        void ValueChanged(object sender, EventArgs args)
        {
            // Reads the sender's SelectedText and posts the update to the main thread so the
            // TextView is only changed there.
            var segmentedControl = sender as SegmentedControl;
            if (segmentedControl == null)
            {
                return;
            }
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                _textView.Text = segmentedControl.SelectedText;
            });

        }
    }
}
