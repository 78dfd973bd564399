/*
 * Wraps the platform SQLite connection for saved devices. It creates the table when absent, and
 * looks up, saves and deletes rows by Bluetooth Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Defiant.Interface;
using Xamarin.Forms;

namespace Defiant.Data
{
  public class DeviceDatabase
  {
    private readonly SQLite.Net.SQLiteConnection _connection;

    public DeviceDatabase()
    {
      _connection =
        DependencyService.Get<ISQLite>().GetConnection();

      _connection.CreateTable<Device>();
    }

    public IEnumerable<Device> GetDevices()
    {
      return (from i in _connection.Table<Device>() select i).ToList();
    }

    public Device GetDevice(Guid bluetoothId)
    {
      // Loads every row and filters in memory. Returns null when none match, and the first row if
      // several share a Guid.
      return _connection.Table<Device>().AsEnumerable().FirstOrDefault(x => x.Guid == bluetoothId);
    }

    public void SaveDevice(Device device)
    {
      // Id 0 means the row was never stored, so Insert lets SQLite assign the key.
      if (device.Id > 0)
      {
        _connection.Update(device);
      }
      else
      {
        _connection.Insert(device);
      }
    }

    public int DeleteDevice(Guid bluetoothId)
    {
      var device = GetDevice(bluetoothId);

      if (device != null)
      {
        return _connection.Delete(device);
      }

      return 0;
    }

  }
}
