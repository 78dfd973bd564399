/*
 * Contract for a platform service that supplies an SQLite connection.
 */
using SQLite.Net;

namespace Defiant.Interface
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
