/*
 * Reports whether the app has run before by reading a boolean flag from the default shared
 * preferences and setting it on the first check, so only the first IsFirstRun call ever made on
 * the device returns true.
 */
using Android.App;
using Android.Content;
using Android.Preferences;
using Xamarin.Forms;

[assembly: Dependency(typeof(Defiant.Droid.Implementation.FirstRunDetector))]

namespace Defiant.Droid.Implementation
{
    public class FirstRunDetector : IFirstRunDetector
    {
        const string PREFS_NAME = "MyPrefsFile";
        readonly ISharedPreferences _preferences;
        readonly ISharedPreferencesEditor _editor;
        
        public FirstRunDetector()
        {
           _preferences = PreferenceManager.GetDefaultSharedPreferences(Forms.Context.ApplicationContext);
            _editor = _preferences.Edit();
        }
        public bool IsFirstRun()
        {
            bool launchedBefore = _preferences.GetBoolean(Constants.LaunchedBeforePreferenceKey, false);
            if (!launchedBefore)
            {
                _editor.PutBoolean(Constants.LaunchedBeforePreferenceKey, true);
                // Commit writes synchronously, so the flag is stored even if the app exits right
                // after this call.
                _editor.Commit();
            }

            return !launchedBefore;
        }
        
    }
}
