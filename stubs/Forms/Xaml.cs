// Stand-in for Xamarin.Forms.Xaml: builds a page's element tree from its embedded .xaml.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public static class Extensions
    {
        const string FormsNamespace = "http://xamarin.com/schemas/2014/forms";
        static readonly XName XamlName = XName.Get("Name", "http://schemas.microsoft.com/winfx/2009/xaml");

        // Fills the view from the .xaml embedded beside the calling type and named after it.
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var assembly = callingType.Assembly;
            var resource = assembly.GetManifestResourceNames().Single(x => x.EndsWith("." + callingType.Name + ".xaml"));
            using (var stream = assembly.GetManifestResourceStream(resource))
                Fill((Element)(object)view, view, XDocument.Load(stream).Root);
            return view;
        }

        static void Fill(Element root, object target, XElement node)
        {
            foreach (var attribute in node.Attributes().Where(x => !x.IsNamespaceDeclaration))
            {
                if (attribute.Name == XamlName)
                    root.Names[attribute.Value] = target;
                else if (attribute.Name.Namespace == XNamespace.None)
                    Set(root, target, attribute.Name.LocalName, attribute.Value, node);
            }
            foreach (var child in node.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                    Add(target, Create(root, child), "Children", "Content");
                else
                    foreach (var item in child.Elements())
                        Add(target, Create(root, item), child.Name.LocalName.Substring(dot + 1));
            }
        }

        static object Create(Element root, XElement node)
        {
            var element = Activator.CreateInstance(TypeOf(node.Name.NamespaceName, node.Name.LocalName));
            Fill(root, element, node);
            return element;
        }

        static Type TypeOf(string xmlns, string name)
        {
            if (xmlns == FormsNamespace)
                return typeof(Element).Assembly.GetType("Xamarin.Forms." + name, true);
            // Only a clr-namespace with an assembly part is understood here, where Xamarin.Forms
            // also takes one without it and looks in the page's own assembly.
            var clr = xmlns.Substring("clr-namespace:".Length).Split(";assembly=");
            return Assembly.Load(clr[1]).GetType(clr[0] + "." + name, true);
        }

        // A child goes into the target's collection property, or is the target's single content.
        static void Add(object target, object child, string collection, string single = null)
        {
            var property = target.GetType().GetProperty(collection);
            if (property?.GetValue(target) is IList list)
                list.Add(child);
            else
                target.GetType().GetProperty(single ?? collection).SetValue(target, child);
        }

        static void Set(Element root, object target, string name, string text, XElement node)
        {
            var type = target.GetType();
            var e = type.GetEvent(name);
            if (e != null)
            {
                var handler = root.GetType().GetMethod(text, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                e.AddEventHandler(target, Delegate.CreateDelegate(e.EventHandlerType, root, handler));
                return;
            }
            var property = type.GetProperty(name);
            property.SetValue(target, Value(text, property.PropertyType, node));
        }

        static object Value(string text, Type type, XElement node)
        {
            if (text.StartsWith("{"))
                return Extension(text.Trim('{', '}'), node);
            if (type == typeof(string) || type == typeof(object))
                return text;
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type == typeof(Color))
                return typeof(Color).GetField(text)?.GetValue(null) ?? Color.FromHex(text);
            if (type == typeof(LayoutOptions))
                return typeof(LayoutOptions).GetField(text).GetValue(null);
            // Only one uniform number is read here, where Xamarin.Forms also takes comma-separated
            // horizontal, vertical or four-side lists.
            if (type == typeof(Thickness))
                return new Thickness(double.Parse(text, CultureInfo.InvariantCulture));
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        // {prefix:Name argument}: the NameExtension of the prefix's namespace, the argument in its content property.
        static object Extension(string text, XElement node)
        {
            var parts = text.Split(' ', 2);
            var name = parts[0].Split(':');
            var type = TypeOf(node.GetNamespaceOfPrefix(name[0]).NamespaceName, name[1] + "Extension");
            var extension = (IMarkupExtension)Activator.CreateInstance(type);
            if (parts.Length > 1)
                type.GetProperty(type.GetCustomAttribute<ContentPropertyAttribute>().Name).SetValue(extension, parts[1].Trim());
            // Only one positional argument is set and a null service provider is passed, where
            // Xamarin.Forms also takes Name=Value pairs and supplies a provider.
            return extension.ProvideValue(null);
        }
    }
}
