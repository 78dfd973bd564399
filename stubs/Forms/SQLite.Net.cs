// Stand-in for SQLite.Net-PCL: the connection the project calls, handing on to sqlite-net-pcl.
using System;
using SQLite;
using SQLite.Net.Interop;

namespace SQLite.Net.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class AutoIncrementAttribute : Attribute
    {
    }
}

namespace SQLite.Net.Interop
{
    public interface ISQLitePlatform
    {
    }
}

namespace SQLite.Net
{
    public class SQLiteConnection
    {
        readonly global::SQLite.SQLiteConnection _connection;

        public SQLiteConnection(ISQLitePlatform platform, string databasePath)
        {
            // The platform argument is ignored, and sqlite-net-pcl opens the file by itself.
            _connection = new global::SQLite.SQLiteConnection(databasePath);
        }

        // sqlite-net reads only its own attributes: the models' [PrimaryKey, AutoIncrement] Id is its implicit key.
        public void CreateTable<T>()
        {
            _connection.CreateTable<T>(CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);
        }

        public TableQuery<T> Table<T>() where T : new()
        {
            return _connection.Table<T>();
        }

        public int Insert(object obj)
        {
            return _connection.Insert(obj);
        }

        public int Update(object obj)
        {
            return _connection.Update(obj);
        }

        public int Delete(object objectToDelete)
        {
            return _connection.Delete(objectToDelete);
        }
    }
}
