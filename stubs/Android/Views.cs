// Stand-in for Xamarin.Android's views, widgets and dialogs: plain objects with their values and events.
// Nothing is drawn or measured.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4 }

    public enum LayerType { Software = 1 }

    [Flags]
    public enum GravityFlags { Left = 3, Right = 5 }

    public enum MotionEventActions { Down = 0, Up = 1, Cancel = 3 }

    public sealed class MotionEvent : Java.Lang.Object
    {
        float _x;
        float _y;

        public MotionEventActions Action { get; private set; }
        public float RawX { get { return _x; } }
        public float RawY { get { return _y; } }

        public float GetX()
        {
            return _x;
        }

        public float GetY()
        {
            return _y;
        }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            // The times and meta state are dropped. RawX and RawY return the same values as GetX
            // and GetY, where Android gives raw screen coordinates.
            return new MotionEvent { Action = action, _x = x, _y = y };
        }
    }

    public class View : Java.Lang.Object
    {
        IOnTouchListener _touchListener;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public object Tag { get; set; }
        public ViewStates Visibility { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public ViewGroup Parent { get; internal set; }
        /// <summary>
        /// Width and Height stay 0 because nothing is laid out, where Android reports the measured
        /// size.
        /// </summary>
        public int Width { get; }
        public int Height { get; }

        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;

        public void SetX(float x)
        {
        }

        public void SetBackgroundColor(Color color)
        {
        }

        public void SetLayerType(LayerType layerType, Paint paint)
        {
        }

        public void Invalidate()
        {
        }

        public void SetOnTouchListener(IOnTouchListener listener)
        {
            _touchListener = listener;
        }

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public bool DispatchTouchEvent(MotionEvent e)
        {
            if (_touchListener != null)
                return _touchListener.OnTouch(this, e);
            // A handler that sets Handled to false still counts as handled here, where
            // Xamarin.Android returns the handler's Handled value.
            Touch?.Invoke(this, new TouchEventArgs(true, e));
            return Touch != null;
        }

        public virtual View FindViewWithTag(object tag)
        {
            return Equals(Tag, tag) ? this : null;
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount
        {
            get { return _children.Count; }
        }

        public View GetChildAt(int index)
        {
            return _children[index];
        }

        public void AddView(View child)
        {
            // A child that already has a parent is added again here, where Android throws an
            // IllegalStateException.
            _children.Add(child);
            child.Parent = this;
        }

        public void AddView(View child, LayoutParams layoutParams)
        {
            child.LayoutParameters = layoutParams;
            AddView(child);
        }

        public void RemoveView(View child)
        {
            _children.Remove(child);
            child.Parent = null;
        }

        public void RemoveAllViews()
        {
            foreach (var child in _children.ToList())
                RemoveView(child);
        }

        public override View FindViewWithTag(object tag)
        {
            return base.FindViewWithTag(tag) ?? _children.Select(x => x.FindViewWithTag(tag)).FirstOrDefault(x => x != null);
        }

        protected virtual bool DrawChild(Canvas canvas, View child, long drawingTime)
        {
            return true;
        }

        public class LayoutParams
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            /// <summary>
            /// The width and height are dropped here, where Android keeps them in the parameters'
            /// width and height fields.
            /// </summary>
            public LayoutParams(int width, int height)
            {
            }
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }

        public void SetTextColor(Color color)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public Orientation Orientation { get; set; }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height)
            {
            }
        }
    }

    public interface IListAdapter
    {
        int Count { get; }
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal event EventHandler Changed;

        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void NotifyDataSetChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    // Asks its adapter for a view per row when first shown and after each change, as a layout pass would.
    public class ListView : ViewGroup
    {
        IListAdapter _adapter;
        bool _changed;

        public ListView(Context context) : base(context)
        {
        }

        public IListAdapter Adapter
        {
            get { return _adapter; }
            set
            {
                _adapter = value;
                if (value is BaseAdapter adapter)
                    adapter.Changed += (sender, e) => _changed = true;
                _changed = true;
            }
        }

        public Graphics.Drawables.Drawable Divider { get; set; }
        public int DividerHeight { get; set; }

        public void ClearChoices()
        {
        }

        internal void Layout()
        {
            if (!_changed || _adapter == null)
                return;
            _changed = false;
            RemoveAllViews();
            // Every row is made at once with no view to reuse, where Android makes rows as they
            // come into view and passes a recycled view back. Android's ListView also throws on
            // AddView and RemoveAllViews, which this stub calls itself.
            for (var position = 0; position < _adapter.Count; position++)
                AddView(_adapter.GetView(position, null, this));
        }
    }
}

namespace Android.App
{
    using Android.Widget;

    public class AlertDialog : Java.Lang.Object
    {
        // The dialogs on the screen.
        internal static readonly List<AlertDialog> Open = new List<AlertDialog>();

        internal string Title { get; private set; }
        internal string[] Items { get; private set; }
        internal int CheckedItem { get; private set; }
        EventHandler<DialogClickEventArgs> _itemClicked;

        public void Dismiss()
        {
            Open.Remove(this);
        }

        internal void Choose(int which)
        {
            _itemClicked?.Invoke(this, new DialogClickEventArgs(which));
        }

        public class Builder
        {
            readonly AlertDialog _dialog = new AlertDialog();

            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title)
            {
                _dialog.Title = title;
                return this;
            }

            public Builder SetIcon(int iconId)
            {
                return this;
            }

            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.Items = items;
                _dialog.CheckedItem = checkedItem;
                _dialog._itemClicked = handler;
                return this;
            }

            public AlertDialog Show()
            {
                Open.Add(_dialog);
                return _dialog;
            }
        }
    }
}
