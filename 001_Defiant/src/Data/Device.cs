/*
 * Row type for a saved Bluetooth device, stored by SQLite under an auto-numbered key. ToString
 * shows the device's name.
 */
using System;
using SQLite.Net.Attributes;

namespace Defiant.Data
{
  public class Device
  {
    public Device()
    {
    }

    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }
    public Guid Guid { get; set; }
    public string Name { get; set; }
    public string Password { get; set; }
    public string ImageName { get; set; }

    public override string ToString()
    {
      return Name;
    }
  }
}
