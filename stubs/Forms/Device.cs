// Stand-in for Xamarin.Forms: Device, OnPlatform, DependencyService and the value types pages are set with.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Xamarin.Forms
{
    public enum TargetPlatform { Other, iOS, Android, WinPhone }

    public static class Device
    {
        // The main thread's loop, set by the platform's Forms.Init. It flows with the work the app starts (its tasks
        // and timers), as a process would: an app's late timer posts to its own main thread, not to a later app's.
        static readonly AsyncLocal<SynchronizationContext> _mainThread = new AsyncLocal<SynchronizationContext>();

        internal static SynchronizationContext MainThread
        {
            get { return _mainThread.Value; }
            set { _mainThread.Value = value; }
        }

        public static TargetPlatform OS { get; internal set; }

        public static void BeginInvokeOnMainThread(Action action)
        {
            MainThread.Post(_ => action(), null);
        }

        public static void OnPlatform(Action iOS = null, Action Android = null, Action WinPhone = null, Action Default = null)
        {
            var action = OS == TargetPlatform.iOS ? iOS : OS == TargetPlatform.Android ? Android : OS == TargetPlatform.WinPhone ? WinPhone : null;
            (action ?? Default)?.Invoke();
        }
    }

    public sealed class OnPlatform<T>
    {
        public T iOS { get; set; }
        public T Android { get; set; }
        public T WinPhone { get; set; }

        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            switch (Device.OS)
            {
                case TargetPlatform.iOS: return onPlatform.iOS;
                case TargetPlatform.Android: return onPlatform.Android;
                case TargetPlatform.WinPhone: return onPlatform.WinPhone;
                default: return default(T);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType)
        {
            Implementor = implementorType;
        }

        internal Type Implementor { get; }
    }

    // One instance of each implementation: registered ones first, then [assembly: Dependency] in the loaded assemblies.
    public static class DependencyService
    {
        static readonly Dictionary<Type, Type> Registered = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (Instances)
                Registered[typeof(T)] = typeof(TImpl);
        }

        public static T Get<T>() where T : class
        {
            lock (Instances)
            {
                if (!Instances.TryGetValue(typeof(T), out var instance))
                {
                    var type = Registered.TryGetValue(typeof(T), out var registered) ? registered
                        : AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetCustomAttributes<DependencyAttribute>())
                            .Select(a => a.Implementor).FirstOrDefault(typeof(T).IsAssignableFrom);
                    if (type == null)
                        return null;
                    Instances[typeof(T)] = instance = Activator.CreateInstance(type);
                }
                return (T)instance;
            }
        }

        // A new start of the app on the host begins with nothing registered.
        internal static void Reset()
        {
            lock (Instances)
            {
                Registered.Clear();
                Instances.Clear();
            }
        }
    }

    public struct Color
    {
        public Color(double r, double g, double b, double a = 1)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        public static readonly Color Black = new Color(0, 0, 0);
        public static readonly Color White = new Color(1, 1, 1);
        public static readonly Color Gray = new Color(0.5, 0.5, 0.5);

        // RGB, RRGGBB or AARRGGBB, with or without '#'.
        public static Color FromHex(string hex)
        {
            hex = hex.TrimStart('#');
            if (hex.Length == 3)
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            // A four-digit ARGB string, which Xamarin.Forms reads as one digit per channel, is
            // parsed here as plain hex: "F00F" gives alpha 0, red 0, green 240/255 and blue
            // 15/255.
            var argb = uint.Parse(hex, NumberStyles.HexNumber);
            if (hex.Length == 6)
                argb |= 0xff000000;
            return new Color((argb >> 16 & 0xff) / 255d, (argb >> 8 & 0xff) / 255d, (argb & 0xff) / 255d, (argb >> 24) / 255d);
        }

        internal string Hex
        {
            get { return string.Concat(new[] { R, G, B }.Select(x => ((int)Math.Round(x * 255)).ToString("X2"))); }
        }
    }

    public struct Font
    {
        public double FontSize { get; private set; }

        public static Font SystemFontOfSize(double size)
        {
            return new Font { FontSize = size };
        }
    }

    // Nothing is laid out: the options are only set.
    public struct LayoutOptions
    {
        /// <summary>
        /// All six fields hold the same default value, so they cannot be told apart, unlike the
        /// distinct alignments of Xamarin.Forms.
        /// </summary>
        public static readonly LayoutOptions Start;
        public static readonly LayoutOptions Center;
        public static readonly LayoutOptions End;
        public static readonly LayoutOptions Fill;
        public static readonly LayoutOptions CenterAndExpand;
        public static readonly LayoutOptions FillAndExpand;
    }

    public struct Thickness
    {
        public Thickness(double uniformSize)
        {
            UniformSize = uniformSize;
        }

        public double UniformSize { get; }

        public static implicit operator Thickness(double uniformSize)
        {
            return new Thickness(uniformSize);
        }
    }

    public enum StackOrientation { Vertical, Horizontal }

    public enum Aspect { AspectFit }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
