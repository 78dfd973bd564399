/*
 * Base class for every test. Each instance creates its own temporary folder, points the process's
 * HOME at it, and starts a Host from setting lines such as the four light constants. Start
 * disposes any running host first, so StartWithSaved can run the app once to write records into
 * DeviceDatabase and again so the app finds them at launch. Dispose reads the host's Errors,
 * disposes it, deletes the folder and only then asserts that no errors were recorded. Parallel
 * runs are turned off because HOME is one variable for the whole process.
 */
using System;
using System.IO;
using System.Linq;
using Defiant.Hosting;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Metadata.Profiles.Exif;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Defiant.Tests
{
    // Starts the app on the host as Android would, with HOME in a folder of the test's own.
    public abstract class AppTest : IDisposable
    {
        /// <summary>
        /// A light setting has five space-separated fields: the word light, an address, on or off,
        /// a password or none, then a name that may hold spaces.
        /// </summary>
        protected const string Porch = "light 00:11:22:33:44:01 off none New Light";
        protected const string Garage = "light 00:11:22:33:44:02 on 2468 Garage";
        protected const string Shed = "light 00:11:22:33:44:03 off 1357 Shed";
        protected const string Attic = "light 00:11:22:33:44:04 off 8080 Attic";
        readonly string _home = Path.Combine(Path.GetTempPath(), "defiant-" + Guid.NewGuid().ToString("N"));
        protected Host Host;

        protected AppTest()
        {
            Directory.CreateDirectory(_home);
            Environment.SetEnvironmentVariable("HOME", _home);
        }

        protected string Home
        {
            get { return _home; }
        }

        protected string Start(params string[] settings)
        {
            Host?.Dispose();
            Host = Host.Start(string.Join("\n", settings));
            return Host.Screen();
        }

        // Saves lights in the app's database as a set-up would, then starts the app again.
        protected string StartWithSaved(string[] saved, params string[] settings)
        {
            Start(settings);
            Host.OnMain(() =>
            {
                // The split limit of 5 keeps a multi-word name whole. Garage gives the Guid for
                // 00:11:22:33:44:02, Password 2468 and Name Garage; the on/off field is not
                // stored.
                foreach (var light in saved.Select(x => x.Split(' ', 5)))
                    new Data.DeviceDatabase().SaveDevice(new Data.Device { Guid = Id(light[1]), Name = light[4], Password = light[3] });
                return 0;
            });
            return Start(settings);
        }

        protected static Guid Id(string address)
        {
            // 00:11:22:33:44:02 becomes 00000000-0000-0000-0000-001122334402, the Guid that
            // StartWithSaved and Saved both use for that address.
            return Guid.Parse("00000000-0000-0000-0000-" + address.Replace(":", ""));
        }

        protected Android.Bluetooth.SimulatedLight Light(string name)
        {
            // Single throws unless exactly one simulated light has the setting's second field as
            // its address.
            return Host.Lights.Single(x => x.Address == name.Split(' ')[1]);
        }

        protected Data.Device Saved(string light)
        {
            return Host.OnMain(() => new Data.DeviceDatabase().GetDevice(Id(light.Split(' ')[1])));
        }

        // A JPEG picture in HOME, as the phone's camera or gallery would hand back.
        protected string Picture(int width = 400, int height = 300, ushort orientation = 1)
        {
            var path = Path.Combine(_home, "picture.jpg");
            using (var image = new Image<Rgba32>(width, height, new Rgba32(200, 30, 30)))
            {
                image.Metadata.ExifProfile = new ExifProfile();
                // The EXIF Orientation tag lets a test hand over a rotated photo; 1 is upright.
                image.Metadata.ExifProfile.SetValue(ExifTag.Orientation, orientation);
                image.SaveAsJpeg(path);
            }
            return path;
        }

        protected string Do(params string[] commands)
        {
            // Returns only the screen after the last command, or an empty string when no command
            // is given.
            var screen = "";
            foreach (var command in commands)
                screen = Host.Do(command);
            return screen;
        }

        public void Dispose()
        {
            // Errors is read before the host is disposed. The folder is deleted before the
            // assertion, so a failing test still leaves no folder behind; a test that never
            // started a host asserts on an empty array.
            var errors = Host?.Errors;
            Host?.Dispose();
            Directory.Delete(_home, true);
            Assert.Empty(errors ?? new Exception[0]);
        }
    }
}
