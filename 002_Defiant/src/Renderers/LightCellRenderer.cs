/*
 * Wraps each LightCell's native view in a FrameLayout with a hidden red delete button on the
 * right. The tags let LightListRenderer find both views and slide the front aside when a row is
 * swiped.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Views;
using Android.Widget;
using Android.Content;
using Defiant.Resources;

[assembly: ExportRenderer(typeof(Defiant.Views.LightCell), typeof(Defiant.Droid.Renderers.LightCellRenderer))]

namespace Defiant.Droid.Renderers
{
	public class LightCellRenderer : ViewCellRenderer
	{
		public const string FrontTag = "FRONT";
		public const string DeleteButtonTag = "DELETE";

		protected override Android.Views.View GetCellCore(Xamarin.Forms.Cell item, Android.Views.View convertView, ViewGroup parent, Context context)
		{
			var componentCell = base.GetCellCore(item, convertView, parent, context);
			var frontComponentLayoutParams = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, GravityFlags.Left);
			// An Android view can have only one parent, so the cell is detached before it is added
			// to the frame.
			componentCell.RemoveFromParent();
			componentCell.Tag = FrontTag;

			var deleteButton = new Android.Widget.Button(context)
			{
				Text = ResourceExposer.Delete,
				Tag = DeleteButtonTag
			};
			deleteButton.SetTextColor(Color.White.ToAndroid());
			deleteButton.SetBackgroundColor(Constants.Colors.Red.ToAndroid());
			// Invisible, not Gone, keeps the button laid out, so its Width is known when the list
			// shifts the front by that amount.
			deleteButton.Visibility = Android.Views.ViewStates.Invisible;
			var buttonLayoutParams = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, GravityFlags.Right);

			var frameLayout = new FrameLayout(context);
			frameLayout.AddView(componentCell, frontComponentLayoutParams);
			frameLayout.AddView(deleteButton, buttonLayoutParams);

			return frameLayout;
		}
	}
}
