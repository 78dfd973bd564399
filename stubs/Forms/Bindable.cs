// Stand-in for Xamarin.Forms: bindable properties, bindings and the element tree they travel along.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay }

    public sealed class BindableProperty
    {
        BindableProperty(string name, object defaultValue, BindingMode mode)
        {
            PropertyName = name;
            DefaultValue = defaultValue;
            DefaultBindingMode = mode;
        }

        public string PropertyName { get; }
        internal object DefaultValue { get; }
        internal BindingMode DefaultBindingMode { get; }

        public static BindableProperty Create<TDeclarer, TPropertyType>(Expression<Func<TDeclarer, TPropertyType>> getter, TPropertyType defaultValue)
        {
            // Properties made this way are always one-way by default, since the defaultBindingMode
            // argument that Xamarin.Forms' Create accepts is absent here.
            return new BindableProperty(((MemberExpression)getter.Body).Member.Name, defaultValue, BindingMode.OneWay);
        }

        internal static BindableProperty Create(string name, object defaultValue, BindingMode mode = BindingMode.OneWay)
        {
            return new BindableProperty(name, defaultValue, mode);
        }
    }

    public delegate void PropertyChangingEventHandler(object sender, PropertyChangingEventArgs e);

    public class PropertyChangingEventArgs : EventArgs
    {
        public PropertyChangingEventArgs(string propertyName) { PropertyName = propertyName; }
        public string PropertyName { get; }
    }

    public class BindableObject : INotifyPropertyChanged
    {
        readonly Dictionary<BindableProperty, object> _values = new Dictionary<BindableProperty, object>();
        readonly Dictionary<BindableProperty, Binding> _bindings = new Dictionary<BindableProperty, Binding>();
        object _bindingContext;
        bool _ownBindingContext;

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;

        public object BindingContext
        {
            get { return _bindingContext; }
            set
            {
                _ownBindingContext = true;
                SetBindingContext(value);
            }
        }

        internal void InheritBindingContext(object context)
        {
            if (!_ownBindingContext)
                SetBindingContext(context);
        }

        void SetBindingContext(object context)
        {
            if (ReferenceEquals(_bindingContext, context))
                return;
            _bindingContext = context;
            foreach (var binding in _bindings.Values)
                binding.Attach(context);
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged()
        {
        }

        public object GetValue(BindableProperty property)
        {
            return _values.TryGetValue(property, out var value) ? value : property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            if (Equals(GetValue(property), value))
                return;
            OnPropertyChanging(property.PropertyName);
            _values[property] = value;
            OnPropertyChanged(property.PropertyName);
            if (_bindings.TryGetValue(property, out var binding))
                binding.Push(value);
        }

        public void SetBinding(BindableProperty targetProperty, Binding binding)
        {
            _bindings[targetProperty] = binding;
            binding.Apply(this, targetProperty);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path)
        {
            self.SetBinding(targetProperty, new Binding(path));
        }
    }

    // Carries the value of one property of the BindingContext to the target, and back when two-way.
    public sealed class Binding
    {
        BindableObject _target;
        BindableProperty _property;
        object _source;
        bool _pulling;

        public Binding(string path, BindingMode mode = BindingMode.Default)
        {
            Path = path;
            Mode = mode;
        }

        public string Path { get; }
        public BindingMode Mode { get; private set; }

        internal void Apply(BindableObject target, BindableProperty property)
        {
            _target = target;
            _property = property;
            if (Mode == BindingMode.Default)
                Mode = property.DefaultBindingMode;
            Attach(target.BindingContext);
        }

        internal void Attach(object source)
        {
            if (_source is INotifyPropertyChanged old)
                old.PropertyChanged -= SourceChanged;
            _source = source;
            if (_source is INotifyPropertyChanged notifying)
                notifying.PropertyChanged += SourceChanged;
            Pull();
        }

        void SourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == Path)
                Pull();
        }

        void Pull()
        {
            // Path must name a single public property of the source; a dotted path or an indexer,
            // which Xamarin.Forms supports, finds no property here, so the target keeps its value.
            var property = _source?.GetType().GetProperty(Path);
            if (property == null)
                return;
            _pulling = true;
            _target.SetValue(_property, property.GetValue(_source));
            _pulling = false;
        }

        internal void Push(object value)
        {
            var property = _source?.GetType().GetProperty(Path);
            if (!_pulling && Mode == BindingMode.TwoWay && property != null && property.CanWrite)
                property.SetValue(_source, value);
        }
    }

    public class Element : BindableObject
    {
        internal Dictionary<string, object> Names { get; } = new Dictionary<string, object>();
        public Element Parent { get; internal set; }

        internal virtual IEnumerable<Element> LogicalChildren
        {
            get { return Array.Empty<Element>(); }
        }

        internal static IEnumerable<Element> Single(Element child)
        {
            return child == null ? Array.Empty<Element>() : new[] { child };
        }

        internal void Adopt(Element child)
        {
            if (child == null)
                return;
            child.Parent = this;
            child.InheritBindingContext(BindingContext);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var child in LogicalChildren)
                child.InheritBindingContext(BindingContext);
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            return element.Names.TryGetValue(name, out var found) ? (T)found : default(T);
        }
    }

    // The children of a layout: each added view gets the layout as its parent.
    sealed class ElementCollection<T> : Collection<T> where T : Element
    {
        readonly Element _owner;

        public ElementCollection(Element owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Only insertion sets the parent: a view that is removed, or replaced through the indexer,
        /// keeps its Parent in this stub, whereas Xamarin.Forms clears it on removal.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _owner.Adopt(item);
        }
    }
}
