// Stand-in for Xamarin.Forms: the views, layouts, cells and lists the project builds its pages from.
// Plain values and events; nothing is drawn or laid out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class VisualElement : Element
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create("IsVisible", true);
        public static readonly BindableProperty WidthProperty = BindableProperty.Create("Width", -1d);
        public static readonly BindableProperty HeightProperty = BindableProperty.Create("Height", -1d);

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        public bool IsEnabled { get; set; } = true;
        public Color BackgroundColor { get; set; }
        public double WidthRequest { get; set; } = -1;
        public double HeightRequest { get; set; } = -1;
    }

    public class View : VisualElement
    {
        public LayoutOptions HorizontalOptions { get; set; }
        public LayoutOptions VerticalOptions { get; set; }
    }

    public interface IViewContainer<T> where T : View
    {
        IList<T> Children { get; }
    }

    public class Layout : View, IViewContainer<View>
    {
        public Layout()
        {
            Children = new ElementCollection<View>(this);
        }

        public IList<View> Children { get; }
        public Thickness Padding { get; set; }

        internal override IEnumerable<Element> LogicalChildren
        {
            get { return Children; }
        }
    }

    public class StackLayout : Layout
    {
        public StackOrientation Orientation { get; set; }
        public double Spacing { get; set; } = 6;
    }

    public class Grid : Layout
    {
    }

    public class AbsoluteLayout : Layout
    {
    }

    public class ScrollView : View
    {
        View _content;

        public View Content
        {
            get { return _content; }
            set { _content = value; Adopt(value); }
        }

        internal override IEnumerable<Element> LogicalChildren
        {
            get { return Single(_content); }
        }
    }

    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", null);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Color TextColor { get; set; }
        public double FontSize { get; set; }
    }

    public class Button : View
    {
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public double FontSize { get; set; }
        public int BorderRadius { get; set; }

        public event EventHandler Clicked;

        internal void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
    }

    public class Entry : View
    {
        string _text;

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text == value)
                    return;
                _text = value;
                // The arguments carry no old or new text here, unlike Xamarin.Forms, whose
                // TextChangedEventArgs give OldTextValue and NewTextValue.
                TextChanged?.Invoke(this, new TextChangedEventArgs());
            }
        }

        public string Placeholder { get; set; }
        public bool IsPassword { get; set; }

        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public class ValueChangedEventArgs : EventArgs
    {
    }

    // A slider from 0 to 1.
    public class Slider : View
    {
        double _value;

        public double Value
        {
            get { return _value; }
            set
            {
                value = Math.Clamp(value, 0, 1);
                if (_value == value)
                    return;
                _value = value;
                // The arguments carry no old or new value here, unlike Xamarin.Forms, whose
                // ValueChangedEventArgs give OldValue and NewValue.
                ValueChanged?.Invoke(this, new ValueChangedEventArgs());
            }
        }

        public event EventHandler<ValueChangedEventArgs> ValueChanged;
    }

    public class Switch : View
    {
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create("IsToggled", false, BindingMode.TwoWay);

        public bool IsToggled
        {
            get { return (bool)GetValue(IsToggledProperty); }
            set { SetValue(IsToggledProperty, value); }
        }
    }

    public class ActivityIndicator : View
    {
        public bool IsRunning { get; set; }
        public Color Color { get; set; }
    }

    public abstract class ImageSource
    {
        public static ImageSource FromFile(string file)
        {
            return new FileImageSource { File = file };
        }

        public Task<bool> Cancel()
        {
            return Task.FromResult(false);
        }
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", null);

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Aspect Aspect { get; set; }
    }

    public class Cell : Element
    {
    }

    public class ViewCell : Cell
    {
        View _view;

        public View View
        {
            get { return _view; }
            set { _view = value; Adopt(value); }
        }

        internal override IEnumerable<Element> LogicalChildren
        {
            get { return Single(_view); }
        }
    }

    public class DataTemplate
    {
        readonly Type _type;

        public DataTemplate(Type type)
        {
            _type = type;
        }

        public object CreateContent()
        {
            return Activator.CreateInstance(_type);
        }
    }

    public class ItemsView<TVisual> : View where TVisual : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", null);

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate { get; set; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem)
        {
            SelectedItem = selectedItem;
        }

        public object SelectedItem { get; }
    }

    public class ListView : ItemsView<Cell>
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", null);

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set
            {
                if (Equals(SelectedItem, value))
                    return;
                SetValue(SelectedItemProperty, value);
                ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(value));
            }
        }

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
    }

    public class ToolbarItem : Element
    {
        public string Text { get; set; }
        public ICommand Command { get; set; }
    }

    public class Command : ICommand
    {
        readonly Action _execute;
        readonly Func<bool> _canExecute;

        public Command(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute();
        }

        public void ChangeCanExecute()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
