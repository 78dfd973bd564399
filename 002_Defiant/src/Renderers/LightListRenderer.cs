/*
 * Replaces the Forms list's native ListView with one whose adapter comes from GetAdapter, while
 * the base renderer's adapter, kept in _baseAdapter, still builds the cell views. Each cell gets a
 * SwipeDetector: a left swipe reveals the delete button from LightCellRenderer for saved view
 * models, a right swipe hides it, and a tap selects the row. _cells remembers every cell so all
 * delete buttons can be hidden at once, and _deleteToPosition maps each shown button to its row.
 * Changes to an ObservableCollection<LightViewModel> source refresh the adapter on the main
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Defiant.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;
using ListView = Android.Widget.ListView;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(Defiant.Views.LightListView), typeof(Defiant.Droid.Renderers.LightListRenderer))]

namespace Defiant.Droid.Renderers
{
    public partial class LightListRenderer : ListViewRenderer
    {
        #region Fields

        ListView _listView;
        IListAdapter _baseAdapter;
        /// <summary>
        /// Every cell view handed out since the last element change; a recycled view is added only
        /// once.
        /// </summary>
        readonly IList<View> _cells;
        /// <summary>
        /// Maps each delete button to the row position it was last shown for; the entry is
        /// overwritten when a recycled button is shown again.
        /// </summary>
        readonly IDictionary<View, int> _deleteToPosition;

        #endregion

        #region Constructor

        public LightListRenderer()
        {
            _cells = new List<View>();
            _deleteToPosition = new Dictionary<View, int>();
        }

        #endregion

        #region Methods

        #region OldElement

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ListView> e)
        {
            base.OnElementChanged(e);

            // The base renderer's adapter is captured before the control is replaced, because
            // GetView builds every cell through it.
            _baseAdapter = Control.Adapter;

            // A new ListView is created only on first attachment; later element changes reuse it
            // and just move the subscriptions.
            if (e.OldElement == null)
            {
                _listView = new ListView(Context);
                _listView.Adapter = GetAdapter();
                _listView.Divider = null;
                _listView.DividerHeight = 0;
                SetNativeControl(_listView);
            }

            Unbind(e.OldElement);
            Bind(e.NewElement);

            // Cached cells belong to the previous element, so they are forgotten.
            _cells.Clear();
        }

        void Bind(Xamarin.Forms.ListView element)
        {
            if (element == null)
                return;

            element.PropertyChanging += PropertyChanging;
            element.PropertyChanged += PropertyChanged;

            // Only an ObservableCollection<LightViewModel> source gets live refreshes; other
            // sources are shown, but their collection changes are not observed.
            var observable = element.ItemsSource as ObservableCollection<LightViewModel>;
            if (observable != null)
                observable.CollectionChanged += CollectionChanged;
        }

        void Unbind(Xamarin.Forms.ListView element)
        {
            if (element == null)
                return;

            element.PropertyChanging -= PropertyChanging;
            element.PropertyChanged -= PropertyChanged;

            var observable = element.ItemsSource as ObservableCollection<LightViewModel>;
            if (observable != null)
                observable.CollectionChanged -= CollectionChanged;
        }

        /// <summary>
        /// Detaches from the outgoing collection before ItemsSource is replaced; PropertyChanged
        /// then attaches to the new one, so no handler stays on an old collection.
        /// </summary>
        void PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == ItemsView<Cell>.ItemsSourceProperty.PropertyName)
            {
                var observable = Element.ItemsSource as ObservableCollection<LightViewModel>;
                if (observable != null)
                    observable.CollectionChanged -= CollectionChanged;
            }
        }

        void PropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ItemsView<Cell>.ItemsSourceProperty.PropertyName)
            {
                var observable = Element.ItemsSource as ObservableCollection<LightViewModel>;
                if (observable != null)
                    observable.CollectionChanged += CollectionChanged;

                (_listView.Adapter as BaseAdapter).NotifyDataSetChanged();
            }

            if (e.PropertyName == Xamarin.Forms.ListView.SelectedItemProperty.PropertyName)
            {
                // Clearing the selection in the Forms element also clears the native checked row.
                if (Element.SelectedItem == null)
                    _listView.ClearChoices();
            }
        }

        #endregion

        #region ItemsSourceChanged

        void CollectionChanged(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Collection changes may arrive off the UI thread, and NotifyDataSetChanged redraws
            // views, which Android allows only on the UI thread.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                (_listView.Adapter as BaseAdapter).NotifyDataSetChanged();
            });
        }

        #endregion

        #region Getters

        LightViewModel GetViewModel(int position)
        {
            var itemSource = Element.ItemsSource as ICollection<LightViewModel>;
            if (itemSource == null)
                return null;

            // Example: position 0 maps to index -1 and yields null; position 3 yields the item at
            // index 2.
            return itemSource.ElementAtOrDefault(position - 1); // Covers both index bounds
        }

        #endregion

        View GetView(int position, View convertView, ViewGroup parent)
        {
            // The base adapter builds the cell; this method only adds the white background, the
            // tracking and the touch handling.
            var cell = _baseAdapter.GetView(position, convertView, parent);
            cell.SetBackgroundColor(Color.White.ToAndroid());

            if (!_cells.Contains(cell))
                _cells.Add(cell);

            // A new detector replaces any earlier touch listener on a recycled view, and its
            // handlers capture this call's position, so swipes act on the row currently shown.
            var swipeDetector = new SwipeDetector();
            swipeDetector.SwipeLeft += (sender, e) =>
            {
                // Hiding every tracked row first leaves at most one delete button open.
                HideAllContextOptions();
                ShowContextOptions(position, cell);
            };

            swipeDetector.SwipeRight += (sender, e) =>
            {
                HideContextOptions(position, cell);
            };

            swipeDetector.Selected += (sender, e) =>
            {
                // Sets the Forms selection to the tapped row's view model, which is null for
                // position 0.
                Element.SelectedItem = GetViewModel(position);
                HideAllContextOptions();
            };

            cell.SetOnTouchListener(swipeDetector);

            return cell;
        }

        void ShowContextOptions(int position, View cell)
        {
            var viewModel = GetViewModel(position);
            // Only saved view models can be deleted, so unsaved or out-of-range rows never show
            // the button.
            if (viewModel == null || !viewModel.IsSaved)
                return;

            var deleteButton = cell.FindViewWithTag(LightCellRenderer.DeleteButtonTag);
            var front = cell.FindViewWithTag(LightCellRenderer.FrontTag);

            if (deleteButton == null || front == null)
                return;

            deleteButton.Visibility = Android.Views.ViewStates.Visible;
            // The handler is attached on each show and removed on each hide; the left-swipe
            // handler hides all rows first, so the handler is attached only once.
            deleteButton.Touch += DeleteTouched;
            if (_deleteToPosition.ContainsKey(deleteButton))
                _deleteToPosition[deleteButton] = position;
            else
                _deleteToPosition.Add(deleteButton, position);

            var buttonWidth = deleteButton.Width;
            // Example: a 200-pixel-wide button moves the front to x = -200, uncovering the button
            // at the right edge.
            front.SetX(-buttonWidth);
        }

        void DeleteTouched(object sender, View.TouchEventArgs e)
        {
            // Acting only on the up event makes one press trigger a single delete, not another on
            // down or move.
            if (e.Event.Action != MotionEventActions.Up)
                return;

            HideAllContextOptions();

            int position;
            if (_deleteToPosition.TryGetValue(sender as View, out position))
            {
                var viewModel = GetViewModel(position);
                // The view model is fetched again and rechecked because the row may have changed
                // since the button was shown.
                if (viewModel != null && viewModel.IsSaved)
                    viewModel.DeleteCommand.Execute(null);
            }
        }

        void HideContextOptions(int position, View cell)
        {
            var deleteButton = cell.FindViewWithTag(LightCellRenderer.DeleteButtonTag);
            var front = cell.FindViewWithTag(LightCellRenderer.FrontTag);

            if (deleteButton == null || front == null)
                return;

            deleteButton.Visibility = ViewStates.Invisible;
            deleteButton.Touch -= DeleteTouched;
            front.SetX(0);
        }

        void HideAllContextOptions()
        {
            // Walks every tracked cell, not just the visible ones, restoring front positions and
            // detaching the delete handler.
            foreach (var cell in _cells)
            {
                var deleteButton = cell.FindViewWithTag(LightCellRenderer.DeleteButtonTag);
                var front = cell.FindViewWithTag(LightCellRenderer.FrontTag);

                if (deleteButton == null || front == null)
                    continue;

                deleteButton.Visibility = Android.Views.ViewStates.Invisible;
                deleteButton.Touch -= DeleteTouched;
                front.SetX(0);
            }
        }

        int Count()
        {
            var itemSource = Element.ItemsSource as ICollection<LightViewModel>;
            // Zero when ItemsSource is not an ICollection<LightViewModel>, including when it is
            // null.
            return itemSource == null ? 0 : itemSource.Count;
        }

        int BaseCount() { return _baseAdapter.Count; }

        #endregion

        #region Inner Classes

        /// <summary>
        /// ListView adapter whose item id, view and count come from delegates supplied by the
        /// renderer. The typed indexer throws NotSupportedException, so callers must not read items
        /// through it.
        /// </summary>
        class LightListAdapter : BaseAdapter<LightViewModel>
        {
            #region Fields

            private readonly OnGetItemId _onGetItemId;
            private readonly OnGetView _onGetView;
            private readonly OnCount _onCount;
            #endregion

            #region Delegates

            public delegate int OnCount();
            public delegate long OnGetItemId(int position);
            public delegate View OnGetView(int position, View convertView, ViewGroup parent);
            public delegate LightViewModel OnThis(int index);

            #endregion

            #region Constructor

            public LightListAdapter(OnGetItemId onGetItemId, OnGetView onGetView, OnCount onCount)
            {
                _onGetItemId = onGetItemId;
                _onGetView = onGetView;
                _onCount = onCount;
            }

            #endregion

            #region Methods

            public override long GetItemId(int position)
            {
                return _onGetItemId(position);
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                return _onGetView(position, convertView, parent);
            }

            public override int Count
            {
                get { return _onCount(); }
            }

            public override LightViewModel this[int index]
            {
                get { throw new global::System.NotSupportedException(); }
            }

            #endregion
        }

        class SwipeDetector : Java.Lang.Object, View.IOnTouchListener
        {
            #region Fields

            /// <summary>
            /// Thresholds are in pixels and are compared with raw screen coordinates; in OnFling
            /// the last one is compared with the velocity.
            /// </summary>
            private const int SWIPE_MIN_DISTANCE = 120;
            private const int SWIPE_MAX_OFF_PATH = 250;
            private const int SWIPE_THRESHOLD_VELOCITY = 200;

            bool isDragging;
            bool pastDragThreshhold;

            /// <summary>
            /// -1 marks that no down event has been recorded.
            /// </summary>
            float initialX = -1;
            float initialY = -1;

            #endregion

            #region Methods

            public event EventHandler SwipeLeft = delegate { };
            public event EventHandler SwipeRight = delegate { };
            public event EventHandler Selected = delegate { };

            /// <summary>
            /// Rejects flings that drift more than 250 pixels vertically. Otherwise it raises
            /// SwipeLeft or SwipeRight for horizontal travel over 120 pixels at a horizontal speed
            /// above 200. Any exception is swallowed and true is still returned.
            /// </summary>
            public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
            {
                try
                {

                    if (Math.Abs(e1.GetY() - e2.GetY()) > SWIPE_MAX_OFF_PATH)
                        return false;
                    // right to left swipe
                    if (e1.GetX() - e2.GetX() > SWIPE_MIN_DISTANCE && Math.Abs(velocityX) > SWIPE_THRESHOLD_VELOCITY)
                    {
                        SwipeLeft(this, EventArgs.Empty);
                    }
                    else if (e2.GetX() - e1.GetX() > SWIPE_MIN_DISTANCE && Math.Abs(velocityX) > SWIPE_THRESHOLD_VELOCITY)
                    {
                        SwipeRight(this, EventArgs.Empty);
                    }
                }
                catch (Exception)
                {
                }

                return true;
            }

            public bool OnDown(MotionEvent e)
            {
                return true;
            }

            public bool OnTouch(View v, MotionEvent e)
            {
                switch (e.Action)
                {
                    case MotionEventActions.Up:
                    case MotionEventActions.Cancel:
                        EndDragging(e);
                        break;
                    case MotionEventActions.Down:
                        BeginDragging(e);
                        break;
                }

                // Returning true consumes every event, so the later Move and Up events keep
                // arriving at this listener after Down.
                return true;
            }

            void BeginDragging(MotionEvent e)
            {
                initialX = e.RawX;
                initialY = e.RawY;
            }

            void EndDragging(MotionEvent e)
            {
                // A start coordinate of 0 or less, including the -1 sentinel, skips
                // classification; vertical movement is not considered.
                if (initialX > 0 && initialY > 0)
                {
                    var newX = e.RawX;
                    var newY = e.RawY;

                    // Example: down at RawX 400 and up at 550 gives +150, a right swipe; up at 250
                    // gives -150, a left swipe; up at 450 gives +50, a selection. Cancel goes
                    // through the same test.
                    if ((newX - initialX) > SWIPE_MIN_DISTANCE)
                        SwipeRight(this, EventArgs.Empty);
                    else if (Math.Abs(initialX - newX) > SWIPE_MIN_DISTANCE)
                        SwipeLeft(this, EventArgs.Empty);
                    else
                        Selected(this, EventArgs.Empty);
                }

                // Reset so the next gesture needs a fresh down event.
                initialX = -1;
                initialY = -1;
            }

            #endregion
        }

        #endregion
    }
}
