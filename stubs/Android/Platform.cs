// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init, the application activity, and the renderers that
// [assembly: ExportRenderer] names, made for each element of a page as the page is shown. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target)
        {
            Handler = handler;
            Target = target;
        }

        internal Type Handler { get; }
        internal Type Target { get; }
    }

    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            Context = activity;
            Device.OS = TargetPlatform.Android;
            Device.MainThread = SynchronizationContext.Current;
            Platform.Android.Platform.Init();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    internal static class Platform
    {
        static Dictionary<Type, Type> _renderers = new Dictionary<Type, Type>();
        static readonly ConditionalWeakTable<Element, object> Rendered = new ConditionalWeakTable<Element, object>();

        internal static void Init()
        {
            // Only renderers named by [assembly: ExportRenderer] in the loaded assemblies are
            // registered here, so built-in elements such as Image or Button get no renderer unless
            // the app exports one, unlike Xamarin.Forms, whose own platform assembly registers
            // renderers for them.
            _renderers = AppDomain.CurrentDomain.GetAssemblies().SelectMany(x => x.GetCustomAttributes<ExportRendererAttribute>())
                .ToDictionary(x => x.Handler, x => x.Target);
            NavigationPage.Shown = Render;
        }

        internal static Type RendererType(Type elementType)
        {
            for (var type = elementType; type != null; type = type.BaseType)
                if (_renderers.TryGetValue(type, out var renderer))
                    return renderer;
            return null;
        }

        // Makes the registered renderer of the element and of each element below it that has none yet.
        internal static void Render(Element element)
        {
            var type = RendererType(element.GetType());
            if (type != null && typeof(IVisualElementRenderer).IsAssignableFrom(type) && !Rendered.TryGetValue(element, out _))
            {
                var renderer = (IVisualElementRenderer)Activator.CreateInstance(type);
                Rendered.Add(element, renderer);
                renderer.SetElement((VisualElement)element);
            }
            foreach (var child in element.LogicalChildren)
                Render(child);
        }

        internal static object GetRenderer(Element element)
        {
            return Rendered.TryGetValue(element, out var renderer) ? renderer : null;
        }
    }

    public class FormsApplicationActivity : Activity
    {
        Application _application;

        protected void LoadApplication(Application application)
        {
            _application = application;
            var page = application.MainPage as NavigationPage;
            Platform.Render(application.MainPage);
            application.SendStart();
            (page?.CurrentPage ?? application.MainPage).SendAppearing();
        }

        protected override void OnPause()
        {
            base.OnPause();
            _application?.SendSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
            _application?.SendResume();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        void SetElement(VisualElement element);
    }

    public abstract class VisualElementRenderer<TElement> : AViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer() : base(Forms.Context)
        {
        }

        public TElement Element { get; private set; }

        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TElement)element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
            element.PropertyChanged += OnElementPropertyChanged;
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
                RemoveView(Control);
            Control = control;
            AddView(control);
        }
    }

    public class ImageRenderer : ViewRenderer<Image, global::Android.Widget.ImageView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
                SetNativeControl(new global::Android.Widget.ImageView(Context));
        }
    }

    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
                SetNativeControl(new global::Android.Widget.Button(Context));
            // The text is copied once, when the element is set, and later changes to the Button's
            // Text are not passed on, unlike the Xamarin.Forms ButtonRenderer, which updates the
            // native text when the property changes.
            Control.Text = e.NewElement.Text;
            Control.Click += (sender, args) => Element.SendClicked();
        }
    }

    public class ListViewRenderer : ViewRenderer<ListView, global::Android.Widget.ListView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
                SetNativeControl(new global::Android.Widget.ListView(Context) { Adapter = new ListViewAdapter(Context, e.NewElement) });
        }

        // A header row at 0, then a row per item, made from the ItemTemplate through the cell's renderer.
        sealed class ListViewAdapter : global::Android.Widget.BaseAdapter
        {
            readonly Context _context;
            readonly ListView _list;

            public ListViewAdapter(Context context, ListView list)
            {
                _context = context;
                _list = list;
            }

            public override int Count
            {
                get { return (_list.ItemsSource?.Cast<object>().Count() ?? 0) + 1; }
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override AView GetView(int position, AView convertView, AViewGroup parent)
            {
                if (position == 0)
                    return new global::Android.Widget.LinearLayout(_context);
                var cell = (Cell)_list.ItemTemplate.CreateContent();
                cell.BindingContext = _list.ItemsSource.Cast<object>().ElementAt(position - 1);
                var renderer = (CellRenderer)Activator.CreateInstance(Platform.RendererType(cell.GetType()) ?? typeof(ViewCellRenderer));
                return renderer.GetCell(cell, convertView, parent, _context);
            }
        }
    }

    public class CellRenderer
    {
        public AView GetCell(Cell item, AView convertView, AViewGroup parent, Context context)
        {
            return GetCellCore(item, convertView, parent, context);
        }

        /// <summary>
        /// convertView is ignored and each row gets a new CellView, unlike Xamarin.Forms, which can
        /// reuse the row view the list hands back.
        /// </summary>
        protected virtual AView GetCellCore(Cell item, AView convertView, AViewGroup parent, Context context)
        {
            return new CellView(context, item);
        }
    }

    public class ViewCellRenderer : CellRenderer
    {
        protected override AView GetCellCore(Cell item, AView convertView, AViewGroup parent, Context context)
        {
            Platform.Render(item);
            return base.GetCellCore(item, convertView, parent, context);
        }
    }

    // The native view of a cell, holding the cell whose views the row shows.
    internal sealed class CellView : AViewGroup
    {
        public CellView(Context context, Cell cell) : base(context)
        {
            Cell = cell;
        }

        public Cell Cell { get; }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color color)
        {
            return new global::Android.Graphics.Color((int)(color.R * 255), (int)(color.G * 255), (int)(color.B * 255), (int)(color.A * 255));
        }
    }

    public static class ViewExtensions
    {
        public static void RemoveFromParent(this AView view)
        {
            view.Parent?.RemoveView(view);
        }
    }
}

namespace XLabs.Forms
{
    public class XFormsApplicationDroid : FormsApplicationActivity
    {
    }
}

namespace SQLite.Net.Platform.XamarinAndroid
{
    public class SQLitePlatformAndroid : Interop.ISQLitePlatform
    {
    }
}
