// The host (stand-in for Android's launcher and the phone's screen): starts Defiant.Droid's launcher activity
// on a main thread with its own loop, takes typed commands as touches, and prints the screen as text.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Views;
using Defiant.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AButton = Android.Widget.Button;
using AListView = Android.Widget.ListView;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace Defiant.Hosting
{
    public sealed class Host : IDisposable
    {
        readonly MainLoop _loop;

        Host(string settings)
        {
            // The caller's thread waits while the app runs: keep enough pool threads for the app's timers.
            ThreadPool.SetMinThreads(16, 16);
            Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolderOption.DoNotVerify));
            DependencyService.Reset();
            Page.Alerts.Clear();
            AlertDialog.Open.Clear();
            Activity.Stack.Clear();
            Activity.Requests.Clear();
            Lights.Clear();
            BluetoothAdapter.Phone.IsEnabled = true;
            foreach (var line in settings.Split('\n').Select(x => x.Trim()).Where(x => x.Length > 0 && !x.StartsWith("#")))
            {
                var words = line.Split(' ', 5, StringSplitOptions.RemoveEmptyEntries);
                if (words[0] == "bluetooth")
                    BluetoothAdapter.Phone.IsEnabled = words[1] == "on";
                else
                    Lights.Add(new SimulatedLight(words[1], words[4], words[3] == "none" ? null : words[3], words[2] == "on"));
            }
            _loop = new MainLoop();
            var launcher = Assembly.Load("Defiant.Droid").GetTypes().Single(x => x.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            OnMain(() => { new Context().StartActivity(launcher); return 0; });
            _loop.Settle();
        }

        // Settings: "bluetooth on|off" and "light <address> <on|off> <password|none> <name>" lines;
        // from the text given, else from the file that DEFIANT_SETTINGS names, else from lights.txt beside the host.
        public static Host Start(string settings = null)
        {
            var path = System.Environment.GetEnvironmentVariable("DEFIANT_SETTINGS") ?? Path.Combine(AppContext.BaseDirectory, "lights.txt");
            return new Host(settings ?? File.ReadAllText(path));
        }

        public IList<SimulatedLight> Lights
        {
            get { return BluetoothAdapter.Phone.Lights; }
        }

        public IReadOnlyList<Exception> Errors
        {
            get { return _loop.Errors; }
        }

        public Page Page
        {
            get { return OnMain(() => Application.Current.MainPage is NavigationPage navigation ? navigation.CurrentPage : Application.Current.MainPage); }
        }

        public T OnMain<T>(Func<T> function)
        {
            return _loop.Invoke(function);
        }

        // Runs one command, lets the main loop run until it is quiet, and gives the screen.
        public string Do(string command)
        {
            var words = command.Trim().Split(' ', 2);
            var argument = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(argument, CultureInfo.InvariantCulture)));
                    break;
                case "sleep":
                    OnMain(() => { Activity.Stack.Last().Pause(); return 0; });
                    break;
                case "resume":
                    OnMain(() => { Activity.Stack.Last().Resume(); return 0; });
                    break;
                default:
                    var problem = OnMain(() => Act(words[0], argument));
                    if (problem != null)
                        return problem;
                    break;
            }
            _loop.Settle();
            return Screen();
        }

        string Act(string verb, string argument)
        {
            var target = argument.Split(' ', 2);
            switch (verb)
            {
                case "tap":
                    return Tap(argument);
                case "type":
                    var entry = Find<Entry>(target[0]);
                    if (entry == null)
                        return "no entry " + target[0];
                    entry.Text = target.Length > 1 ? target[1] : "";
                    return null;
                case "slide":
                    var slider = Find<Slider>(target[0]);
                    if (slider == null || !slider.IsEnabled)
                        return "no enabled slider " + target[0];
                    slider.Value = double.Parse(target[1], CultureInfo.InvariantCulture);
                    return null;
                case "row":
                case "swipe":
                    var row = Row(argument);
                    if (row == null)
                        return "no row " + argument;
                    Touch(row, MotionEventActions.Down, verb == "row" ? 300 : 400);
                    Touch(row, MotionEventActions.Up, verb == "row" ? 300 : 100);
                    return null;
                case "toggle":
                    var lightSwitch = Elements(Cell(Row(argument))?.View).OfType<Switch>().FirstOrDefault(x => x.IsVisible);
                    if (lightSwitch == null)
                        return "no switch in row " + argument;
                    lightSwitch.IsToggled = !lightSwitch.IsToggled;
                    return null;
                case "answer":
                    return Answer(argument);
                case "back":
                    (Application.Current.MainPage as NavigationPage)?.SendBackButtonPressed();
                    return null;
                default:
                    return "commands: tap, type, slide, row, swipe, toggle, answer, back, sleep, resume, wait, quit";
            }
        }

        string Tap(string name)
        {
            var element = Find<Element>(name);
            if (element is Button button)
                button.SendClicked();
            else if (element != null && Platform.GetRenderer(element) is AViewGroup renderer)
                renderer.GetChildAt(0).PerformClick();
            else if (Page.ToolbarItems.FirstOrDefault(x => x.Text == name) is ToolbarItem item)
            {
                if (item.Command.CanExecute(null))
                    item.Command.Execute(null);
            }
            else if (Rows().SelectMany(Native).OfType<AButton>().FirstOrDefault(x => x.Text == name && x.Visibility == ViewStates.Visible) is AButton rowButton)
                Touch(rowButton, MotionEventActions.Up, 10);
            else
                return "nothing to tap: " + name;
            return null;
        }

        string Answer(string choice)
        {
            var alert = Page.Alerts.LastOrDefault();
            var dialog = AlertDialog.Open.LastOrDefault();
            var request = Activity.Requests.LastOrDefault();
            if (alert != null && alert.Choices.Contains(choice))
            {
                Page.Alerts.Remove(alert);
                alert.Answer.SetResult(choice);
            }
            else if (dialog != null && dialog.Items.Contains(choice))
                dialog.Choose(Array.IndexOf(dialog.Items, choice));
            else if (request != null)
                request.Answer(choice == "cancel" ? null : Path.GetFullPath(choice));
            else
                return "nothing answers " + choice;
            return null;
        }

        // An element of the page by its x:Name, by its text, or the first of its kind below a named one.
        T Find<T>(string name) where T : class
        {
            var page = Page;
            var named = page.Names.TryGetValue(name, out var found) ? found as Element : null;
            return Elements(named).OfType<T>().FirstOrDefault()
                ?? Elements(page).Where(x => x is Button b && b.Text == name).OfType<T>().FirstOrDefault();
        }

        static IEnumerable<Element> Elements(Element element)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                return Enumerable.Empty<Element>();
            return new[] { element }.Concat(element.LogicalChildren.SelectMany(Elements));
        }

        static IEnumerable<AView> Native(AView view)
        {
            var group = view as AViewGroup;
            return new[] { view }.Concat(group == null ? Enumerable.Empty<AView>() : Enumerable.Range(0, group.ChildCount).SelectMany(i => Native(group.GetChildAt(i))));
        }

        // The rows of the page's list as its native list shows them; row 0 is the header.
        List<AView> Rows()
        {
            var list = Elements(Page).OfType<Xamarin.Forms.ListView>().Select(x => Platform.GetRenderer(x) as ListViewRenderer).FirstOrDefault(x => x != null);
            if (list == null)
                return new List<AView>();
            list.Control.Layout();
            return Enumerable.Range(0, list.Control.ChildCount).Select(list.Control.GetChildAt).ToList();
        }

        AView Row(string number)
        {
            var rows = Rows();
            return int.TryParse(number, out var n) && n > 0 && n < rows.Count ? rows[n] : null;
        }

        static ViewCell Cell(AView row)
        {
            return row == null ? null : Native(row).OfType<CellView>().Select(x => x.Cell).OfType<ViewCell>().FirstOrDefault();
        }

        static void Touch(AView view, MotionEventActions action, float x)
        {
            view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, action, x, 100, 0));
        }

        public string Screen()
        {
            return OnMain(() =>
            {
                var page = Page;
                var lines = new List<string> { "== " + (page.Title ?? page.GetType().Name) + " ==" };
                lines.AddRange(page.ToolbarItems.Select(x => "[" + x.Text + "]" + (x.Command.CanExecute(null) ? "" : " (disabled)")));
                foreach (var element in Elements(page))
                    lines.AddRange(Show(element, page));
                lines.AddRange(Page.Alerts.Select(x => "alert: " + string.Join(" | ", new[] { x.Title, x.Message, string.Concat(x.Choices.Select(y => "[" + y + "]")) }.Where(y => y != null))));
                lines.AddRange(AlertDialog.Open.Select(x => "dialog: " + x.Title + " " + string.Concat(x.Items.Select((y, i) => "[" + y + (i == x.CheckedItem ? "*" : "") + "]"))));
                lines.AddRange(Activity.Requests.Select(x => "photo request: " + x.Action + " (answer a picture's path, or cancel)"));
                lines.AddRange(_loop.TakeNewErrors().Select(x => "error: " + x));
                return string.Join("\n", lines);
            });
        }

        IEnumerable<string> Show(Element element, Page page)
        {
            var name = page.Names.FirstOrDefault(x => x.Value == element).Key;
            switch (element)
            {
                case Label label when !string.IsNullOrEmpty(label.Text):
                    return new[] { label.Text };
                case Button button:
                    return new[] { "[" + (button.Text ?? name) + "]" };
                case Entry entry:
                    return new[] { (name ?? entry.Placeholder) + ": " + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text) };
                case Slider slider:
                    return new[] { name + ": " + slider.Value.ToString("0.00", CultureInfo.InvariantCulture) + (slider.IsEnabled ? "" : " (disabled)") };
                case ActivityIndicator busy when busy.IsRunning:
                    return new[] { "busy" };
                case Xamarin.Forms.ListView _:
                    return Rows().Skip(1).Select((row, i) => "row " + (i + 1) + ": " + ShowRow(row));
                case Xamarin.Forms.View view when Platform.GetRenderer(view) is AViewGroup renderer:
                    var texts = Native(renderer).OfType<Android.Widget.TextView>().Select(x => x.Text).Where(x => !string.IsNullOrEmpty(x)).ToList();
                    return texts.Count == 0 ? Enumerable.Empty<string>() : new[] { name + ": " + string.Join(": ", texts) };
                default:
                    return Enumerable.Empty<string>();
            }
        }

        static string ShowRow(AView row)
        {
            var views = Elements(Cell(row)?.View).ToList();
            var parts = views.OfType<Label>().Select(x => x.Text).ToList();
            parts.AddRange(views.OfType<Switch>().Select(x => x.IsToggled ? "on" : "off"));
            parts.AddRange(views.OfType<ImageCircle>().Select(x => ColorName(x.BorderColor) + ", " + (x.Source as FileImageSource)?.File));
            if (Native(row).OfType<AButton>().Any(x => x.Visibility == ViewStates.Visible))
                parts.Add("[Delete]");
            return string.Join(", ", parts);
        }

        static string ColorName(Color color)
        {
            var names = new Dictionary<string, string> { { "EF2725", "red" }, { "66BF67", "green" }, { "FEC33A", "yellow" }, { "979797", "gray" } };
            return names.TryGetValue(color.Hex, out var name) ? name : "#" + color.Hex;
        }

        public void Dispose()
        {
            _loop.Stop();
        }
    }

    // Android's main looper: one thread runs the posted work in order.
    sealed class MainLoop : SynchronizationContext
    {
        const int QuietMilliseconds = 700;
        readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        readonly Thread _thread;
        readonly List<Exception> _errors = new List<Exception>();
        int _shownErrors;
        long _lastWork = System.Environment.TickCount64;

        public MainLoop()
        {
            _thread = new Thread(Run) { IsBackground = true, CurrentCulture = CultureInfo.CurrentCulture, CurrentUICulture = CultureInfo.CurrentUICulture };
            _thread.Start();
        }

        public IReadOnlyList<Exception> Errors
        {
            get { lock (_errors) return _errors.ToList(); }
        }

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var work in _work.GetConsumingEnumerable())
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    // On Android an exception left uncaught on the main looper ends the app. This
                    // loop instead records it for Errors and for the "error:" lines on the screen,
                    // then goes on with the next posted work.
                    lock (_errors)
                        _errors.Add(e);
                }
                Interlocked.Exchange(ref _lastWork, System.Environment.TickCount64);
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Exchange(ref _lastWork, System.Environment.TickCount64);
            try
            {
                // BlockingCollection.Add throws InvalidOperationException once Stop has called
                // CompleteAdding. That exception is caught here, so work posted after Stop is
                // silently dropped. Android's Handler.post instead returns false when its looper
                // has quit.
                _work.Add(() => d(state));
            }
            catch (InvalidOperationException)
            {
                // the host has stopped
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            Invoke(() => { d(state); return 0; });
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        public T Invoke<T>(Func<T> function)
        {
            if (Thread.CurrentThread == _thread)
                return function();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(_ =>
            {
                try
                {
                    done.SetResult(function());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, null);
            return done.Task.GetAwaiter().GetResult();
        }

        // Lets the posted work run until nothing has been posted or run for a while.
        public void Settle()
        {
            while (_work.Count > 0 || System.Environment.TickCount64 - Interlocked.Read(ref _lastWork) < QuietMilliseconds)
                Thread.Sleep(20);
        }

        public IEnumerable<Exception> TakeNewErrors()
        {
            lock (_errors)
            {
                var errors = _errors.Skip(_shownErrors).ToList();
                _shownErrors = _errors.Count;
                return errors;
            }
        }

        public void Stop()
        {
            // Work already queued still runs before Run's loop ends, because
            // GetConsumingEnumerable drains the remaining items after CompleteAdding. Android's
            // Looper.quit ends the loop without processing the messages left in the queue.
            _work.CompleteAdding();
        }
    }
}
