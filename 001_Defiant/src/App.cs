/*
 * Sets up the app's navigation root and holds shared Bluetooth state. At startup it reads the
 * device database and opens the scan page if any device is saved, or a prompt page otherwise. The
 * constructor hands the static adapter to the scan page, so SetAdapter must run before the App is
 * built, or the page gets null. On sleep, unless the static flag is off, it queues a return to the
 * root page and raises DidSleep.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Defiant.Data;
using Defiant.Interface;
using Robotics.Mobile.Core.Bluetooth.LE;
using Xamarin.Forms;

namespace Defiant
{
  public class App : Application
  {
    public App()
    {
      // An empty handler keeps DidSleep non-null, so OnSleep can raise it without a null check.
      DidSleep += delegate { };

      var deviceDatabase = new DeviceDatabase();
      if (deviceDatabase.GetDevices().Any())
      {
        // The root page of your application
        MainPage =
          new NavigationPage(new ScanPage(Adapter))
          {
            BarBackgroundColor = Color.Black,
            BarTextColor = Color.FromHex("FFC425")
          };
      }
      else
      {
        MainPage = new NavigationPage(new PromptPage()) { BarBackgroundColor = Color.Black, BarTextColor = Color.FromHex("FFC425") };
      }

      Current = this;  // needed to get our root at a later point
    }

    protected override void OnStart()
    {
      // Handle when your app starts
    }

    public event EventHandler DidSleep;

    public static bool ShouldPopToRootOnSleep = true;

    protected override void OnSleep()
    {
      // Handle when your app sleeps
      if (ShouldPopToRootOnSleep)
      {
        Xamarin.Forms.Device.BeginInvokeOnMainThread(
          () =>
          {
            PopToRootAsync();
          });
        // DidSleep is raised right after the pop is queued, not after the pop finishes.
        DidSleep(this, EventArgs.Empty);
      }
    }

    protected override void OnResume()
    {
      // Handle when your app resumes
    }

    private static IAdapter Adapter;
    public static bool ShouldHoldConnection;

    public static void SetAdapter(IAdapter adapter)
    {
      Adapter = adapter;
    }

    public static IAdapter GetAdapter()
    {
      return Adapter;
    }

    public static App Current { get; private set; }

    public async Task PopToRootAsync()
    {
      // Pops only when pages sit above the root; with just the root, nothing happens.
      if (MainPage != null && MainPage.Navigation != null && MainPage.Navigation.NavigationStack.Count > 1)
      {
        await MainPage.Navigation.PopToRootAsync();
      }
    }
  }
}
