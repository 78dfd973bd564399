/*
 * Opens a SQLite connection to the database file named by Constants.DatabaseFilename inside the
 * app's personal folder, building a new connection object on every GetConnection call, which the
 * caller then owns.
 */
using System.IO;
using Defiant.Interface;
using SQLite.Net;
using SQLite.Net.Platform.XamarinAndroid;

[assembly: Xamarin.Forms.Dependency(typeof(Defiant.Droid.Implementation.SQLite))]

namespace Defiant.Droid.Implementation
{
    public class SQLite : ISQLite
    {
        public SQLite()
        {
        }

        public SQLiteConnection GetConnection()
        {
            var documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            var path = Path.Combine(documentsPath, Constants.DatabaseFilename);

            var platform = new SQLitePlatformAndroid();
            return new SQLiteConnection(platform, path);
        }
    }
}
