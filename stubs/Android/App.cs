// Stand-in for Xamarin.Android: activities (started as Android would, one after another, on the main thread),
// intents, the phone's camera and gallery, content URIs, preferences kept in a file, the OS folders under HOME,
// and the Java types 002 calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    public enum Result { Canceled = 0, Ok = -1 }

    public class Activity : Context
    {
        // The started activities, the one on the screen last.
        internal static readonly List<Activity> Stack = new List<Activity>();
        // Activities of other apps (the phone's camera and gallery) waiting for the person.
        internal static readonly List<Request> Requests = new List<Request>();

        public Intent Intent { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public override void StartActivity(Intent intent)
        {
            Start(intent, null, 0);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Start(intent, this, requestCode);
        }

        /// <summary>
        /// Removes the activity and resumes the one below within this call, whereas Android
        /// finishes activities asynchronously through the lifecycle.
        /// </summary>
        public void Finish()
        {
            var wasOnTop = Stack.LastOrDefault() == this;
            Stack.Remove(this);
            if (wasOnTop)
                Stack.LastOrDefault()?.OnResume();
        }

        internal static void Start(Intent intent, Activity caller, int requestCode)
        {
            if (intent.Component == null)
            {
                // An intent without a component class waits in Requests for a simulated answer.
                // Android resolves such an intent through intent filters and throws
                // ActivityNotFoundException when nothing matches.
                Requests.Add(new Request(intent, caller, requestCode));
                return;
            }
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            SynchronizationContext.Current.Post(_ =>
            {
                var previous = Stack.LastOrDefault();
                if (previous != null)
                {
                    previous.OnPause();
                    if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                        Stack.Remove(previous);
                }
                Stack.Add(activity);
                // Only OnCreate runs, with a null bundle, whereas Android goes on to call OnStart
                // and OnResume.
                activity.OnCreate(null);
            }, null);
        }

        internal void Pause()
        {
            OnPause();
        }

        internal void Resume()
        {
            OnResume();
        }

        internal sealed class Request
        {
            readonly Intent _intent;
            readonly Activity _caller;
            readonly int _requestCode;

            public Request(Intent intent, Activity caller, int requestCode)
            {
                _intent = intent;
                _caller = caller;
                _requestCode = requestCode;
            }

            public string Action
            {
                get { return _intent.Action; }
            }

            // The person hands back a picture file, or nothing to cancel. The camera writes the photo where the
            // intent's output extra says and hands back no data (without one, no URI); the gallery hands back
            // a content URI.
            public void Answer(string path)
            {
                Requests.Remove(this);
                Intent data = null;
                var output = _intent.Extra(Provider.MediaStore.ExtraOutput) as Net.Uri;
                if (path != null && output != null)
                    File.Copy(path, output.Path, true);
                else if (path != null)
                    data = new Intent { Data = Action == Intent.ActionPick ? Net.Uri.Content(path) : null };
                // The result reaches the caller's OnActivityResult within this call, whereas
                // Android delivers it on the main thread just before it resumes the caller.
                _caller?.OnActivityResult(_requestCode, path == null ? Result.Canceled : Result.Ok, data);
            }
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public Context ApplicationContext
        {
            // Returns this context itself, whereas Android returns the application's context,
            // which is a different object from an activity.
            get { return this; }
        }

        public ContentResolver ContentResolver
        {
            get { return new ContentResolver(); }
        }

        // The app's cache folder on the phone's storage (HOME here).
        public Java.IO.File ExternalCacheDir
        {
            get { return new Java.IO.File(Directory.CreateDirectory(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "Android", "data", "defiant.droid", "cache")).FullName); }
        }

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }

        public virtual void StartActivity(Intent intent)
        {
            App.Activity.Start(intent, null, 0);
        }
    }

    public class Intent
    {
        public const string ActionPick = "android.intent.action.PICK";
        readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public string Action { get; }
        internal Type Component { get; }
        public Net.Uri Data { get; set; }

        public Intent SetType(string type)
        {
            // Does nothing, whereas Android records the MIME type and clears the intent's data.
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            _extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, Net.Uri value)
        {
            _extras[name] = value;
            return this;
        }

        internal object Extra(string name)
        {
            return _extras.TryGetValue(name, out var value) ? value : null;
        }

        public int GetIntExtra(string name, int defaultValue)
        {
            // A stored value of another type throws InvalidCastException here, whereas Android
            // logs a warning and returns the default.
            return _extras.TryGetValue(name, out var value) ? (int)value : defaultValue;
        }

        public string GetStringExtra(string name)
        {
            // A stored value of another type throws here, whereas Android returns null.
            return _extras.TryGetValue(name, out var value) ? (string)value : null;
        }
    }

    // Opens what a content URI stands for.
    public sealed class ContentResolver
    {
        public Stream OpenInputStream(Net.Uri uri)
        {
            return File.OpenRead(uri.File);
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        bool Commit();
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

    public enum ScreenOrientation { Portrait = 1 }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            // Each call reads the file into a new object, whereas Android keeps one instance per
            // file; here an object opened earlier does not see commits made later through another
            // object.
            return new SharedPreferences(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "shared_prefs", "default.prefs"));
        }

        // Preferences as lines "key=value" in a file, read when opened and written on Commit.
        sealed class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
        {
            readonly string _path;
            readonly Dictionary<string, string> _values;

            public SharedPreferences(string path)
            {
                _path = path;
                _values = File.Exists(path) ? File.ReadAllLines(path).Select(x => x.Split('=', 2)).ToDictionary(x => x[0], x => x[1]) : new Dictionary<string, string>();
            }

            public bool GetBoolean(string key, bool defValue)
            {
                return _values.TryGetValue(key, out var value) ? bool.Parse(value) : defValue;
            }

            public ISharedPreferencesEditor Edit()
            {
                // The editor is the preferences object itself, so PutBoolean shows up in
                // GetBoolean before Commit. In Android, an editor's changes stay invisible until
                // they are committed.
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value)
            {
                _values[key] = value.ToString();
                return this;
            }

            public bool Commit()
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                File.WriteAllLines(_path, _values.Select(x => x.Key + "=" + x.Value));
                return true;
            }
        }
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }
}

namespace Android.Net
{
    // A file URI, or a content URI as the gallery hands back: its path is no file path, ContentResolver opens it.
    public class Uri
    {
        Uri(string path, string file)
        {
            Path = path;
            File = file;
        }

        public string Path { get; }
        internal string File { get; }

        public static Uri FromFile(Java.IO.File file)
        {
            return new Uri(file.Path, file.Path);
        }

        internal static Uri Content(string file)
        {
            return new Uri("/external/images/media", file);
        }
    }
}

namespace Android.OS
{
    public sealed class Bundle
    {
    }

    public static class Build
    {
        /// <summary>
        /// Always "unknown", whereas Android reports the device's maker.
        /// </summary>
        public static readonly string Manufacturer = "unknown";
    }

    // The public folders sit in HOME, the phone's storage here.
    public static class Environment
    {
        public static readonly string DirectoryPictures = "Pictures";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), type));
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    public static class ResourceIdManager
    {
        // Hands the application's resource ids to the libraries' Resource classes.
        public static void UpdateIdValues()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var designer = assembly.GetCustomAttribute<ResourceDesignerAttribute>();
                if (designer != null && designer.IsApplication)
                    assembly.GetType(designer.FullName).GetMethod("UpdateIdValues").Invoke(null, null);
            }
        }
    }
}

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

namespace Java.Util
{
    public sealed class Locale : Lang.Object
    {
        readonly string _name;

        Locale(string name)
        {
            _name = name;
        }

        // The phone's language is the process's culture: es-ES gives es_ES.
        public static Locale Default
        {
            get { return new Locale(CultureInfo.CurrentCulture.Name.Replace('-', '_')); }
        }

        public override string ToString()
        {
            return _name;
        }
    }

    public sealed class UUID : Lang.Object
    {
        readonly Guid _value;

        UUID(Guid value)
        {
            _value = value;
        }

        public static UUID FromString(string uuid)
        {
            return new UUID(Guid.Parse(uuid));
        }

        public override bool Equals(object obj)
        {
            return obj is UUID other && other._value == _value;
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            return _value.ToString();
        }
    }
}

namespace Java.IO
{
    public class File : Lang.Object
    {
        public File(string path)
        {
            Path = path;
        }

        public File(File parent, string child) : this(System.IO.Path.Combine(parent.Path, child))
        {
        }

        public string Path { get; }

        public bool Exists()
        {
            return System.IO.File.Exists(Path) || Directory.Exists(Path);
        }

        public bool Mkdirs()
        {
            // Returns true even when the folder already existed, whereas Java's mkdirs returns
            // true only when it created the folder.
            return Directory.CreateDirectory(Path).Exists;
        }
    }

    public class FileOutputStream : Lang.Object
    {
        readonly FileStream _stream;

        public FileOutputStream(File file)
        {
            _stream = new FileStream(file.Path, FileMode.Create);
        }

        public void Write(byte[] buffer)
        {
            _stream.Write(buffer, 0, buffer.Length);
        }

        protected override void Dispose(bool disposing)
        {
            _stream.Dispose();
        }
    }
}
