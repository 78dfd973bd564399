/*
 * Drives the app through each user task by sending text commands to the host and checking the
 * screen text each one returns. It then checks the simulated light's state through Light and the
 * database record through Saved. Most tests first save lights with StartWithSaved so the app opens
 * on the scan page's list. The setting lines decide which lights the host simulates, so a saved
 * light missing from them cannot be reached.
 */
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Defiant.Helpers;
using Defiant.Interface;
using Robotics.Mobile.Core.Bluetooth.LE;
using Xamarin.Forms;
using Xunit;

namespace Defiant.Tests
{
    // One test a job, each from the host's start.
    public class JobTests : AppTest
    {
        /// <summary>
        /// Two starts: with nothing saved the Bluetooth prompt shows until Begin, and with Garage
        /// saved the scan page comes up directly. The row text joins the name, the on/off field
        /// from the setting, and a colour.
        /// </summary>
        [Fact]
        public void J1_StartShowsThePromptThenScanPage_OrMyLightsWhenLightsAreSaved()
        {
            var screen = Start(Garage);
            Assert.Contains("Please Turn on Bluetooth", screen);
            Assert.Contains("To begin the setup process", screen);
            Assert.Contains("Please make sure Bluetooth is turned ON", screen);
            Assert.Contains("[Begin]", screen);
            screen = Do("tap Begin");
            Assert.Contains("== ScanPage ==", screen);
            Assert.Contains("row 1: Please connect to at least one Light, gray", screen);
            Assert.Contains("[Scan]", screen);

            screen = StartWithSaved(new[] { Garage }, Garage);
            Assert.Contains("== ScanPage ==", screen);
            Assert.Contains("Manual Override", screen);
            Assert.Contains("row 1: Garage, on, green", screen);
        }

        [Fact]
        public void J2_ScanListsTheLightsNearbyUntilItEnds()
        {
            Start(Porch, Garage);
            // While the scan runs, both unsaved lights show as yellow rows and the page is busy.
            // Ten seconds later the scan has ended: busy is gone and the Scan button no longer
            // shows.
            var screen = Do("tap BeginButton", "tap Scan");
            Assert.Contains("busy", screen);
            Assert.Contains("row 1: New Light, yellow", screen);
            Assert.Contains("row 2: Garage, yellow", screen);
            screen = Do("wait 10");
            Assert.DoesNotContain("busy", screen);
            Assert.DoesNotContain("[Scan]", screen);
        }

        [Fact]
        public void J3_MyLightsShowsTheSavedLightsAndAllLightsEveryLight()
        {
            // Garage is saved and Porch is not, so My Lights has one row, and All Lights adds
            // Porch, still named New Light, as row 2.
            var screen = StartWithSaved(new[] { Garage }, Porch, Garage);
            Assert.Contains("row 1: Garage, on, green", screen);
            Assert.DoesNotContain("row 2", screen);
            screen = Do("tap All Lights");
            Assert.Contains("row 2: New Light, yellow", screen);
            Assert.DoesNotContain("row 2", Do("tap My Lights"));
        }

        [Fact]
        public void J4_SelectingALightOpensThePageForItsState()
        {
            // In All Lights the rows run Garage, Attic, New Light, Shed. Each row opens a
            // different page by state. Porch, whose setting has no password, opens set-up. Saved
            // Garage opens its controls. Shed has a password but no record, so it opens the
            // password page with Next disabled. Attic is saved but not simulated, so it gives an
            // alert.
            StartWithSaved(new[] { Garage, Attic }, Porch, Garage, Shed);
            var screen = Do("tap All Lights", "row 3");
            Assert.Contains("== New Light ==", screen);
            Assert.Contains("[SET UP]", screen);
            screen = Do("tap Cancel", "row 1");
            Assert.Contains("== Garage ==", screen);
            Assert.Contains("[Settings]", screen);
            screen = Do("tap Cancel", "row 4");
            Assert.Contains("== Shed ==", screen);
            Assert.Contains("[Next] (disabled)", screen);
            // The password page is left with back rather than Cancel.
            screen = Do("back", "row 2");
            Assert.Contains("alert: Could not connect", screen);
        }

        [Fact]
        public void J5_SetUpSendsThePasswordAndNameAndSavesTheLight()
        {
            Start(Porch);
            // Set-up takes a name and the password twice. Save writes both to the light and stores
            // the password in the record. Porch's setting is off, so the new row reads off.
            Do("tap BeginButton", "tap Scan", "row 1", "tap SET UP", "type NameStackLayout Kitchen Light",
                "type PasswordStackLayout 1234", "type VerifyPasswordStackLayout 1234");
            var screen = Do("tap Save");
            Assert.Contains("== ScanPage ==", screen);
            Assert.Contains("row 1: Kitchen Light, off, green", screen);
            Assert.Equal("Kitchen Light", Light(Porch).Name);
            Assert.Equal("1234", Light(Porch).Password);
            Assert.Equal("1234", Saved(Porch).Password);
        }

        [Fact]
        public void J6_ThePasswordPageSavesTheLightWhenThePasswordIsRight()
        {
            Start(Shed);
            // Three characters keep Next disabled.
            Assert.Contains("[Next] (disabled)", Do("tap BeginButton", "tap Scan", "row 1", "type PasswordEntry 135"));
            // Eight digits typed show as six masked characters, and they do not match Shed's 1357,
            // so Next alerts and no record is written.
            var screen = Do("type PasswordEntry 13579999");
            Assert.Contains("PasswordEntry: ******", screen);
            Assert.Contains("alert: Incorrect Password", Do("tap Next"));
            Assert.Null(Saved(Shed));
            screen = Do("answer OK", "type PasswordEntry 1357", "tap Next");
            Assert.Contains("[Settings]", screen);
            Assert.Equal("1357", Saved(Shed).Password);
        }

        [Fact]
        public void J7_TheRowSwitchTurnsASavedLightOff_AndFlipsBackWhenTheLightCannotBeReached()
        {
            StartWithSaved(new[] { Garage }, Garage);
            // Garage starts on, so the first toggle turns it off and the light follows.
            var screen = Do("toggle 1");
            Assert.Contains("row 1: Garage, off, green", screen);
            Assert.DoesNotContain("busy", screen);
            Assert.False(Light(Garage).IsOn);

            Light(Garage).IsNearby = false;
            // With the light away, the second toggle sets the switch back on. After the wait the
            // row's On is false again, which shows the switch flipped back.
            Do("toggle 1", "wait 47");
            Assert.False(Host.OnMain(() => ((ScanPage)Host.Page).AllLights[0].On));
        }

        [Fact]
        public void J8_SettingsShowTheLightsValues_SaveKeepsAndCancelDiscards()
        {
            StartWithSaved(new[] { Garage }, Garage);
            var screen = Do("row 1", "tap Settings");
            // Garage's light starts with sensitivity at index 0 of Settings and on-time at index
            // 1. The Dual-Brite slider is disabled until a Dual-Brite time is chosen.
            Assert.Contains("OnTimeControl: ON Time: 1 Minute", screen);
            Assert.Contains("FullOnBrightnessSlider: 1.00", screen);
            Assert.Contains("SensitivityControl: Sensitivity: Medium", screen);
            Assert.Contains("DualBriteDimmingSlider: 0.20 (disabled)", screen);
            // The star marks the value currently set.
            Assert.Contains("dialog: ON Time [1 Minute*][5 Minutes][20 Minutes][Dusk to Dawn]", Do("tap OnTimeControl"));
            Assert.Contains("ON Time: 20 Minutes", Do("answer 20 Minutes"));
            // A choice is sent to the light at once, before Save: 20 Minutes is sent as 3.
            Assert.Equal(3, Light(Garage).Settings[1]);
            Do("tap Save", "row 1", "tap Settings", "tap SensitivityControl", "answer High");
            Assert.Equal(3, Light(Garage).Settings[0]);
            Assert.Contains("== ScanPage ==", Do("tap Cancel"));
            // High sent 3 to index 0, and Cancel sent Medium (2) back. The earlier saved 20
            // Minutes (3) stays at index 1.
            Assert.Equal(new byte[] { 2, 3 }, Light(Garage).Settings[..2]);
        }

        [Fact]
        public void J9_RenameSendsTheNameAndRenamesTheRecordWithItsPhoto()
        {
            StartWithSaved(new[] { Garage }, Garage);
            Assert.Contains("NameEntry: Garage", Do("row 1", "tap Rename"));
            // Choose Photo is answered with a path to the JPEG made in HOME. The row then ends
            // with a path under HOME, where the image was copied.
            var screen = Do("type NameEntry Big Garage", "tap Change Image", "answer Choose Photo", "answer " + Picture(), "tap Save");
            Assert.Contains("row 1: Big Garage, on, green, " + Home, screen);
            Assert.Equal("Big Garage", Light(Garage).Name);
            Assert.Equal("Big Garage", Saved(Garage).Name);
            Assert.StartsWith(Path.Combine(Home, "Pictures", "DefiantImages"), Saved(Garage).ImageName);
        }

        [Fact]
        public void J10_RestorePutsTheLightInItsFactoryStateAndForgetsIt()
        {
            StartWithSaved(new[] { Garage }, Garage);
            // The first tap leaves the Garage page open; only the second restores the light and
            // returns to the list.
            Assert.Contains("== Garage ==", Do("row 1", "tap Restore Factory Defaults"));
            var screen = Do("tap Restore Factory Defaults");
            Assert.Contains("== ScanPage ==", screen);
            Assert.DoesNotContain("row 1", screen);
            // Restoring gives the light the unconfigured name and state and removes its record.
            Assert.Equal("New Light", Light(Garage).Name);
            Assert.False(Light(Garage).IsConfigured);
            Assert.Null(Saved(Garage));
        }

        [Fact]
        public void J11_DeleteRemovesANearbyLightFromTheAppAndAnAwayOneAfterConfirming()
        {
            StartWithSaved(new[] { Garage, Attic }, Garage);
            // A swipe adds a Delete button to the row.
            Assert.Contains("row 1: Garage, on, green, light.png, [Delete]", Do("swipe 1"));
            Assert.Contains("alert: Delete Light | [Cancel][Yes][Delete from App]", Do("tap Delete"));
            // For a nearby light, Delete from App removes only the record, and the light stays
            // configured.
            Do("answer Delete from App");
            Assert.Null(Saved(Garage));
            Assert.True(Light(Garage).IsConfigured);
            // Garage is gone from the list, so row 1 is now Attic. Attic is not simulated, so its
            // alert asks only for confirmation.
            Assert.Contains("alert: Delete Light | Are you sure", Do("swipe 1", "tap Delete"));
            var screen = Do("answer Delete");
            Assert.Null(Saved(Attic));
            Assert.DoesNotContain("row 1", screen);
        }

        [Fact]
        public void J12_APhotoIsResizedIntoDefiantImagesAsTheLightsImage()
        {
            Start(Porch);
            Do("tap BeginButton", "tap Scan", "row 1", "tap SET UP");
            // Add Image offers camera or gallery; Take Photo sends Android's image-capture intent.
            Assert.Contains("alert: [Cancel][Take Photo][Choose Photo]", Do("tap Add Image"));
            Assert.Contains("photo request: android.media.action.IMAGE_CAPTURE", Do("answer Take Photo"));
            Do("answer " + Picture(400, 300, 6), "type NameStackLayout Porch", "type PasswordStackLayout 1234", "type VerifyPasswordStackLayout 1234", "tap Save");
            var image = Saved(Porch).ImageName;
            Assert.Equal(Path.Combine(Home, "Pictures", "DefiantImages"), Path.GetDirectoryName(image));
            var info = SixLabors.ImageSharp.Image.Identify(image);
            Assert.Equal("JPEG", SixLabors.ImageSharp.Image.DetectFormat(image).Name);
            // A 400 by 300 picture tagged with orientation 6 is turned a quarter turn to 300 by
            // 400, then halved to 150 by 200.
            Assert.Equal((150, 200), (info.Width, info.Height));
        }

        [Fact]
        public void J13_SleepGoesBackToTheListWithoutTheUnsavedLights()
        {
            StartWithSaved(new[] { Garage }, Garage, Porch);
            Assert.Contains("== Garage ==", Do("tap All Lights", "row 1"));
            // Sleep returns to the list. The unsaved Porch disappears and Garage shows only its
            // name and red.
            var screen = Do("sleep");
            Assert.Contains("== ScanPage ==", screen);
            Assert.DoesNotContain("New Light", screen);
            Assert.Contains("row 1: Garage, red", screen);
        }

        [Fact]
        public void J14_TheLanguageSetsTheRestoreButtonAndTheStrings()
        {
            var culture = CultureInfo.CurrentCulture;
            // CurrentCulture is set for the running thread, so the finally block puts it back
            // before later tests run.
            CultureInfo.CurrentCulture = new CultureInfo("es-ES");
            try
            {
                StartWithSaved(new[] { Garage }, Garage);
                Do("row 1");
                Assert.Equal(11, Host.OnMain(() => Host.Page.FindByName<Button>("RestoreButton").FontSize));
                // A known key gives its text under es-ES, and an unknown key gives the key itself.
                Assert.Equal("Delete", Host.OnMain(() => new TranslateExtension { Text = "Delete" }.ProvideValue(null)));
                Assert.Equal("NoSuchString", Host.OnMain(() => new TranslateExtension { Text = "NoSuchString" }.ProvideValue(null)));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void J15_ThePlatformServicesAreRegistered()
        {
            Start(Garage);
            Assert.True(Host.OnMain(() => DependencyService.Get<IFirstRunDetector>().IsFirstRun()));
            // The first call reports a first run and later calls do not. This holds after a
            // restart too, because the test's HOME is kept.
            Assert.False(Host.OnMain(() => DependencyService.Get<IFirstRunDetector>().IsFirstRun()));
            Start(Garage);
            Assert.False(Host.OnMain(() => DependencyService.Get<IFirstRunDetector>().IsFirstRun()));
            Assert.False(Host.OnMain(() => DependencyService.Get<IBluetoothDetector>().MustShowWarningAlert()));
            Host.OnMain(() => { DependencyService.Get<IStatusBarHelper>().SetStatusBarColor(); return 0; });
            // The database file is created under HOME's Documents folder.
            Assert.True(File.Exists(Path.Combine(Home, "Documents", "Defiant.db3")));
        }

        [Fact]
        public async Task J16_BluetoothHelperTogglesTheLightOnThenOff_AndFailsWithoutAConnection()
        {
            Start(Shed);
            Do("tap BeginButton", "tap Scan");
            var light = Host.OnMain(() => ((ScanPage)Host.Page).AllLights[0]);
            // Shed starts off, so the first ToggleLight turns it on and the second turns it off.
            // After Disconnect the same device and characteristic give false.
            Assert.True(await Host.OnMain(() => light.Connect()));
            var device = light.BluetoothDevice;
            var service = await device.GetServiceAsync(Constants.Services.LightCommand);
            var command = await service.GetCharacteristicAsync(Constants.Characteristics.Command);
            Assert.True(await Host.OnMain(() => new BluetoothHelper().ToggleLight(device, command)));
            Assert.True(Light(Shed).IsOn);
            Assert.True(await Host.OnMain(() => new BluetoothHelper().ToggleLight(device, command)));
            Assert.False(Light(Shed).IsOn);
            await Host.OnMain(() => light.Disconnect());
            Assert.False(await Host.OnMain(() => new BluetoothHelper().ToggleLight(device, command)));
        }
    }
}
