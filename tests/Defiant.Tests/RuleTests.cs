/*
 * Checks the rules that the user tasks depend on, with one class for each part of the app: the
 * set-up page, the settings page, the scan page, and the light with its database. Each class
 * inherits AppTest, so every test gets a fresh HOME and host. The tests reach the rules through
 * the same text commands as the task tests, and they also call the light and DeviceDatabase
 * directly through Host.OnMain.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Defiant.Data;
using Defiant.Events;
using Defiant.ViewModels;
using Xunit;

namespace Defiant.Tests
{
    // The rules the jobs rest on, grouped by the part that keeps them.
    public class SetupPageRules : AppTest
    {
        /// <summary>
        /// A null name is never typed. "Nineteen characters" is 19 long, one more than the 18 kept
        /// in LightRules. 123 is a 3-character password, and the last case has mismatched
        /// passwords. In every case Save alerts, stays on set-up, and leaves the light unchanged.
        /// </summary>
        [Theory]
        [InlineData(null, "1234", "1234", "alert: Invalid Name Length")]
        [InlineData("Nineteen characters", "1234", "1234", "alert: Invalid Name Length")]
        [InlineData("Porch", "123", "123", "alert: Invalid Password Length")]
        [InlineData("Porch", "1234", "4321", "alert: Passwords do not Match.")]
        public void ABadNameOrPasswordGivesItsAlertAndSendsNothing(string name, string password, string verify, string alert)
        {
            Start(Porch);
            Do("tap BeginButton", "tap Scan", "row 1", "tap SET UP", "type PasswordStackLayout " + password, "type VerifyPasswordStackLayout " + verify);
            // Skipping the name leaves the name field untouched, which covers the empty-name case.
            if (name != null)
                Do("type NameStackLayout " + name);
            var screen = Do("tap Save");
            Assert.Contains(alert, screen);
            Assert.Contains("== New Light ==", screen);
            Assert.False(Light(Porch).IsConfigured);
            Assert.Equal("New Light", Light(Porch).Name);
        }

        [Fact]
        public void ACancelledPhotoLeavesTheLightWithoutAnImage_AndThePickerDoesNotEndTheSetUp()
        {
            Start(Porch);
            Do("tap BeginButton", "tap Scan", "row 1", "tap SET UP", "tap Add Image", "answer Choose Photo");
            // Cancelling the picker returns to set-up without any photo request, and the light
            // saved afterwards has no image.
            var screen = Do("answer cancel");
            Assert.Contains("== New Light ==", screen);
            Assert.DoesNotContain("photo request", screen);
            Do("type NameStackLayout Porch", "type PasswordStackLayout 1234", "type VerifyPasswordStackLayout 1234", "tap Save");
            Assert.Null(Saved(Porch).ImageName);
        }
    }

    public class SettingsPageRules : AppTest
    {
        /// <summary>
        /// Values snap to the nearest 0.05: 0.52 shows 0.50 and 0.43 shows 0.45. Full-on brightness
        /// is sent to index 2 and Dual-Brite to index 3. The levels sent are 19 for 0.70, 0 for
        /// 0.50 and 44 for 0.45.
        /// </summary>
        [Theory]
        [InlineData("FullOnBrightnessSlider", "0.7", "0.70", 2, 19)]
        [InlineData("FullOnBrightnessSlider", "0.52", "0.50", 2, 0)]
        [InlineData("DualBriteDimmingSlider", "0.43", "0.45", 3, 44)]
        public void ASliderStepsByFivePercentAndSendsItsLevel(string slider, string value, string shown, int setting, int level)
        {
            StartWithSaved(new[] { Garage }, Garage);
            Do("row 1", "tap Settings");
            // The Dual-Brite slider refuses input until a Dual-Brite time is chosen.
            Assert.Contains("no enabled slider DualBriteDimmingSlider", Do("slide DualBriteDimmingSlider 0.5"));
            Do("tap DualBriteTimeControl", "answer 3 Hours");
            Assert.Contains(slider + ": " + shown, Do("slide " + slider + " " + value));
            Assert.Equal(level, Light(Garage).Settings[setting]);
        }

        [Fact]
        public void LeavingTheSettingsDiscardsTheChanges()
        {
            StartWithSaved(new[] { Garage }, Garage);
            // Low is sent to the light as 1 at once.
            Do("row 1", "tap Settings", "tap SensitivityControl", "answer Low");
            Assert.Equal(1, Light(Garage).Settings[0]);
            // Going back sends the earlier Medium (2).
            Assert.Contains("== Garage ==", Do("back"));
            Assert.Equal(2, Light(Garage).Settings[0]);
        }
    }

    public class ScanPageRules : AppTest
    {
        [Fact]
        public void WhenAScanEndsTheLightsGoneLeaveTheList_SavedOnesStayRed()
        {
            StartWithSaved(new[] { Garage }, Porch, Garage);
            // Porch shows as an unsaved yellow row until the scan ends.
            Assert.Contains("row 2: New Light, yellow", Do("tap All Lights"));
            foreach (var light in Host.Lights)
                light.IsNearby = false;
            // After the scan ends with every light away, the saved Garage stays as a red row and
            // the unsaved Porch is dropped.
            var screen = Do("wait 25");
            Assert.Contains("row 1: Garage, red", screen);
            Assert.DoesNotContain("New Light", screen);
        }

        [Fact]
        public void AScanThatFindsNothingSaysSo()
        {
            Start();
            // No lights are simulated, so the scan ends with the not-found alert and the page is
            // no longer busy.
            var screen = Do("tap BeginButton", "tap Scan", "wait 10");
            Assert.Contains("alert: Light not found | I could not find any Defiant Lights", screen);
            Assert.DoesNotContain("busy", screen);
        }

        [Fact]
        public void WithBluetoothOffTheListAsksToTurnItOn()
        {
            // With Bluetooth off, both Begin and Scan give the alert, and no scan starts.
            Start("bluetooth off", Porch);
            Assert.Contains("alert: Please turn Bluetooth ON on this phone.", Do("tap BeginButton"));
            var screen = Do("answer OK", "tap Scan");
            Assert.Contains("alert: Please turn Bluetooth ON on this phone.", screen);
            Assert.DoesNotContain("busy", screen);
        }

        [Fact]
        public void AToggleRefusedByTheLightForgetsIt()
        {
            // The record holds 9999 while the light expects 2468. The toggle leaves the light on,
            // removes the record, and drops the row.
            StartWithSaved(new[] { Garage.Replace("2468", "9999") }, Garage);
            var screen = Do("toggle 1");
            Assert.True(Light(Garage).IsOn);
            Assert.Null(Saved(Garage));
            Assert.DoesNotContain("row 1", screen);
        }

        [Fact]
        public void DeletingANearbyLightWithRestoreRestoresItThenForgetsIt()
        {
            StartWithSaved(new[] { Garage }, Garage);
            // Yes opens the light's page with the record still saved. A single Restore tap then
            // restores the light and removes the record, unlike the two taps in J10.
            Assert.Contains("== Garage ==", Do("swipe 1", "tap Delete", "answer Yes"));
            Assert.NotNull(Saved(Garage));
            Assert.Contains("== ScanPage ==", Do("tap Restore Factory Defaults"));
            Assert.False(Light(Garage).IsConfigured);
            Assert.Null(Saved(Garage));
        }
    }

    public class LightRules : AppTest
    {
        [Fact]
        public async Task TheLightReadsTheDispatchersFramesAndItsAnswersReachTheViewModel()
        {
            Start(Porch);
            Do("tap BeginButton", "tap Scan");
            var light = Host.OnMain(() => ((ScanPage)Host.Page).AllLights[0]);
            // An unconfigured light accepts 0000 as its password.
            Assert.False(await Host.OnMain(() => light.CheckLightConfiguredAsync()));
            Assert.True(await Host.OnMain(() => light.CheckPasswordAsync("0000")));
            await Host.OnMain(() => light.SetPassword("abcdefgh"));
            await Host.OnMain(() => light.SetName("Backyard Flood Light"));
            await Host.OnMain(() => light.SetValue(Constants.DataTypes.DualBriteTime, 2));
            // The light keeps the first six password characters and the first 18 name characters.
            // The comparison afterwards therefore uses abcdef, so abcdeX fails.
            Assert.Equal("abcdef", Light(Porch).Password);
            Assert.Equal("Backyard Flood Lig", Light(Porch).Name);
            Assert.False(await Host.OnMain(() => light.CheckPasswordAsync("abcdeX")));
            Assert.True(await Host.OnMain(() => light.CheckLightConfiguredAsync()));

            var settings = new TaskCompletionSource<SettingsDetectedEventArgs>();
            // TrySetResult ignores any later SettingsDetected events instead of throwing.
            // DualBriteTime reads 2, the value set just above.
            light.SettingsDetected += (sender, args) => settings.TrySetResult(args);
            await Host.OnMain(() => light.ReadStatus());
            var status = await settings.Task;
            Assert.Equal(new[] { 2, 1, 49, 19, 2 }, new[] { status.Sensitivity, status.OnTime, status.FullOnLevel, status.DualLevel, status.DualBriteTime });
        }

        [Fact]
        public void TheDatabaseSavesUpdatesFindsAndDeletesALight()
        {
            Start();
            Host.OnMain(() =>
            {
                var db = new DeviceDatabase();
                var device = new Device { Guid = Guid.NewGuid(), Name = "Porch", Password = "1234" };
                db.SaveDevice(device);
                // The first save inserts the record and gives it an Id above zero. The second save
                // with the same object updates that row, so only one record exists.
                Assert.True(device.Id > 0);
                device.Name = "Back Porch";
                db.SaveDevice(device);
                Assert.Equal("Back Porch", db.GetDevices().Single().Name);
                Assert.Equal(device.Id, db.GetDevice(device.Guid).Id);
                // DeleteDevice returns the number of rows removed: 1, then 0 once the record is
                // gone.
                Assert.Equal(1, db.DeleteDevice(device.Guid));
                Assert.Null(db.GetDevice(device.Guid));
                Assert.Equal(0, db.DeleteDevice(device.Guid));
                return 0;
            });
        }
    }
}
