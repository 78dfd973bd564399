/*
 * Holds the app's fixed values: the database and preference names, timeouts, theme colors, the
 * Bluetooth service and characteristic IDs for lights, the command byte frames sent to them, and
 * numeric codes for light settings. Everything is static, so every caller reads the same values.
 */
using System;
using Xamarin.Forms;

namespace Defiant
{
  public static class Constants
  {
    public const string DatabaseFilename = "Defiant.db3";
    public const string LaunchedBeforePreferenceKey = "LaunchedBeforeKey";
    /// <summary>
    /// Measured in minutes, while the other timeouts here are in seconds.
    /// </summary>
    public const int TimeoutMinutes = 3;
    public const int ConnectionTimeoutSeconds = 30;
    // longer than the 30 seconds ScanPage waits for a light's answer, so that wait ends first
    public const int WindowsPhoneTimeoutSeconds = 45;
    public const int AndroidTimeoutSeconds = 45;
    public const int AppleTimeoutSeconds = 45;

    public static class Colors
    {
      public static readonly Color Red = Color.FromHex("EF2725");
      public static readonly Color Green = Color.FromHex("66BF67");
      public static readonly Color Gray = Color.FromHex("979797");
      public static readonly Color DarkGray = Color.FromHex("333333");
      public static readonly Color Yellow = Color.FromHex("FEC33A");
    }

    public static class Services
    {
      /// <summary>
      /// The service and both characteristic IDs use the Bluetooth base UUID form
      /// 0000xxxx-0000-1000-8000-00805f9b34fb, which carries a 16-bit short ID.
      /// </summary>
      public static Guid LightCommand = Guid.Parse("0000ffb0-0000-1000-8000-00805f9b34fb");
    }

    public static class Characteristics
    {
      public static readonly Guid Command = Guid.Parse("0000ffb1-0000-1000-8000-00805f9b34fb");
      public static readonly Guid Listen = Guid.Parse("0000ffb2-0000-1000-8000-00805f9b34fb");
    }

    public static class Commands
    {
      /// <summary>
      /// Each array is one shared instance. Readonly fixes the reference but not the bytes, so
      /// writing into a frame changes it for every later user.
      /// </summary>
      public static readonly byte[] LightOn = { 0xfe, 0x03, 0x04, 0x06, 0x01, 0x0b, 0xfb };
      public static readonly byte[] LightOff = { 0xfe, 0x03, 0x04, 0x06, 0x00, 0x0A, 0xfb };
      public static readonly byte[] ReadStatus = { 0xfe, 0x01, 0x03, 0x03, 0xfb };
      public static readonly byte[] CheckDevice = { 0xfe, 0x01, 0x01, 0x01, 0xfb };
      public static readonly byte[] CheckPassword = { 0xfe, 0x10, 0x02, 0x02, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x00, 0xfb };
      public static readonly byte[] SetPassword = { 0xfe, 0x10, 0x02, 0x01, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20,0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0xfa, 0xfb };
      public static readonly byte[] SetName = { 0xfe, 0x0b, 0x05, 0x00, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x00, 0xfb};
      public static readonly byte[] Save = { 0xfe, 0x01, 0x06, 0x06, 0xfb };
      public static readonly byte[] Restore = { 0xfe, 0x01, 0x07, 0x07, 0xfb };
      public static readonly byte[] Discard = { 0xfe, 0x01, 0x08, 0x08, 0xfb };
      public static readonly byte[] Disconnect = { 0xfe, 0x01, 0x0b, 0x0b, 0xfb };
      public static readonly byte[] SetValue = { 0xfe, 0x03, 0x04, 0x00, 0x00, 0x00, 0xfb };
    }

    public static class DataTypes
    {
      /// <summary>
      /// These are plain int codes numbered 1 through 5 in one series, so a new setting needs an
      /// unused number.
      /// </summary>
      public const int Sensitivity = 1;
      public const int OnTime = 2;
      public const int FullOnLevel = 3;
      public const int DualBriteLevel = 4;
      public const int DualBriteTime = 5;
    }
  }
}
