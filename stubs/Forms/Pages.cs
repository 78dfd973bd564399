// Stand-in for Xamarin.Forms: pages, navigation, alerts and action sheets, and the application.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    // An alert or action sheet on the screen until the person answers it with one of its choices.
    internal sealed class Alert
    {
        public Alert(string title, string message, params string[] choices)
        {
            Title = title;
            Message = message;
            Choices = choices.Where(x => x != null).ToArray();
        }

        public string Title { get; }
        public string Message { get; }
        public string[] Choices { get; }
        public TaskCompletionSource<string> Answer { get; } = new TaskCompletionSource<string>();
    }

    public class Page : VisualElement
    {
        internal static readonly List<Alert> Alerts = new List<Alert>();

        public string Title { get; set; }
        public IList<ToolbarItem> ToolbarItems { get; } = new List<ToolbarItem>();
        internal bool HasNavigationBar { get; set; } = true;

        public INavigation Navigation
        {
            // A page outside any NavigationPage gets null here, where Xamarin.Forms gives a
            // Navigation object whose PushAsync throws.
            get { return this as NavigationPage ?? (Parent as Page)?.Navigation; }
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return Show(new Alert(title, message, cancel));
        }

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return await Show(new Alert(title, message, accept, cancel)) == accept;
        }

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            return Show(new Alert(title, null, new[] { cancel, destruction }.Concat(buttons).ToArray()));
        }

        static Task<string> Show(Alert alert)
        {
            lock (Alerts)
                Alerts.Add(alert);
            return alert.Answer.Task;
        }

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        internal void SendAppearing()
        {
            OnAppearing();
        }

        internal void SendDisappearing()
        {
            OnDisappearing();
        }
    }

    public class ContentPage : Page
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

    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        Task PushAsync(Page page);
        Task PushModalAsync(Page page);
        Task PopToRootAsync();
        void RemovePage(Page page);
    }

    public class NavigationPage : Page, INavigation
    {
        // The platform shows each page that comes to the top.
        internal static Action<Page> Shown;

        readonly List<Page> _stack = new List<Page>();
        readonly List<Page> _modalStack = new List<Page>();

        public NavigationPage(Page root)
        {
            _stack.Add(root);
            Adopt(root);
        }

        public Color BarBackgroundColor { get; set; }
        public Color BarTextColor { get; set; }

        public IReadOnlyList<Page> NavigationStack
        {
            get { return _stack; }
        }

        internal Page CurrentPage
        {
            get { return _modalStack.Count > 0 ? _modalStack[_modalStack.Count - 1] : _stack[_stack.Count - 1]; }
        }

        public static void SetHasNavigationBar(Page page, bool value)
        {
            page.HasNavigationBar = value;
        }

        public Task PushAsync(Page page)
        {
            return Change(() => { _stack.Add(page); Adopt(page); });
        }

        public Task PushModalAsync(Page page)
        {
            return Change(() => { _modalStack.Add(page); Adopt(page); });
        }

        public Task PopToRootAsync()
        {
            return Change(() => _stack.RemoveRange(1, _stack.Count - 1));
        }

        public void RemovePage(Page page)
        {
            _stack.Remove(page);
        }

        // The phone's back button.
        internal void SendBackButtonPressed()
        {
            // The pages are not asked first here, where Xamarin.Forms lets the current page's
            // OnBackButtonPressed swallow the press.
            if (_modalStack.Count > 0)
                Change(() => _modalStack.RemoveAt(_modalStack.Count - 1));
            else if (_stack.Count > 1)
                Change(() => _stack.RemoveAt(_stack.Count - 1));
        }

        Task Change(Action change)
        {
            var old = CurrentPage;
            change();
            if (CurrentPage != old)
            {
                old.SendDisappearing();
                Shown?.Invoke(CurrentPage);
                CurrentPage.SendAppearing();
            }
            // Disappearing and appearing have both run before this already-completed task is
            // returned, because no animation is played.
            return Task.CompletedTask;
        }

        internal override IEnumerable<Element> LogicalChildren
        {
            get { return _stack.Concat(_modalStack); }
        }
    }

    public class Application : Element
    {
        internal static Application Current;
        Page _mainPage;

        public Application()
        {
            Current = this;
        }

        public Page MainPage
        {
            get { return _mainPage; }
            set { _mainPage = value; Adopt(value); }
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnSleep()
        {
        }

        protected virtual void OnResume()
        {
        }

        internal void SendStart()
        {
            OnStart();
        }

        internal void SendSleep()
        {
            OnSleep();
        }

        internal void SendResume()
        {
            OnResume();
        }
    }
}
