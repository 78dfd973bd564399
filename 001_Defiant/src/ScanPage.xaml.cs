/*
 * Lists Bluetooth LE lights by merging devices saved in the local database with lights reported by
 * a scanner, then connects to a tapped light and opens the setup, menu or password page depending
 * on what the light reports. The constructor loads the saved lights into _allLights, wires the
 * scanner events and starts a scan straight away if any saved light exists. _allLights is the
 * shared collection that scan callbacks, delete handlers and app-sleep handling add to and prune.
 * MyLights is a cached snapshot of the saved entries, rebuilt when the my-lights tab is chosen.
 * IsManualOverrideVisible is raised again after each change so the bound label follows whether any
 * saved light is nearby.
 */
using System.Linq;
using Defiant.Views;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using System.Collections.ObjectModel;
using Defiant.Events;
using Defiant.Data;
using Defiant.Interface;
using Robotics.Mobile.Core.Bluetooth.LE;
using Defiant.ViewModels;
using Defiant.Resources;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;

namespace Defiant
{
    public partial class ScanPage : ContentPage
    {
        /// <summary>
        /// Every light the page knows about, saved or only discovered; must be filled by
        /// RetrieveSavedLights before anything reads it.
        /// </summary>
        ObservableCollection<LightViewModel> _allLights;
        readonly DeviceDatabase _db;
        bool firstAppearance;
        readonly LightScanner _lightScanner;
        LightViewModel _selectedViewModel;
        /// <summary>
        /// Cached filtered copy of _allLights; it is not kept in sync automatically, so null means
        /// rebuild on the next read.
        /// </summary>
        ObservableCollection<LightViewModel> _myLights;

        public ScanPage(IAdapter adapter)
        {
            InitializeComponent ();
            NavigationPage.SetHasNavigationBar(this, false);
            ManualOverrideLabel.BindingContext = this;
            ManualOverrideLabel.SetBinding(IsVisibleProperty, new Binding("IsManualOverrideVisible", BindingMode.OneWay));

            _lightScanner = new LightScanner();
            _lightScanner.LightDiscovered += LightDiscovered;
            _lightScanner.ScanTimeout += ScanTimeout;

            _db = new DeviceDatabase();
            // Must run before the Count check below, because it creates _allLights.
            RetrieveSavedLights();

            if (_allLights.Count == 0)
            {
                // Placeholder row so the list is not empty before any scan; StartScan removes it.
                _allLights.Add(new NoLightViewModel());
                listView.ItemsSource = AllLights;
            }
            else
                listView.ItemsSource = MyLights;

            listView.ItemTemplate = new DataTemplate(typeof(LightCell));
            listView.ItemSelected += OnItemSelected;

            ScanBtn.Clicked += (sender, e) =>
            {
                var bluetoothDetector = DependencyService.Get<IBluetoothDetector>();
                if (bluetoothDetector.MustShowWarningAlert())
                    DisplayAlert(null, DefiantResources.TurnOnBluetoothMessage, DefiantResources.OK);
                else
                {
                    BusyIndicatorContainer.IsVisible = true;
                    // Added for each manual scan only; it removes itself on the first timeout, so
                    // the no-lights alert belongs to a button press and not to automatic scans.
                    _lightScanner.ScanTimeout += WatchedScanTimeout;
                    StartScan();
                }
            };

            // Scanning starts automatically only when saved lights exist; otherwise the user must
            // press Scan.
            if (_allLights.Any(x => x.IsSaved))
                StartScan();

            OnPropertyChanged("IsManualOverrideVisible");
            firstAppearance = true;
        }

        public bool IsManualOverrideVisible
        {
            // True when at least one saved light is currently in range; the null check covers
            // reads before the collection exists.
            get { return _allLights != null && _allLights.Any(x => x.IsSaved && x.IsNearby); }
 		}

        public ObservableCollection<LightViewModel> AllLights
        {
			get { return _allLights; }
            set { _allLights = value; }
		}

        public ObservableCollection<LightViewModel> MyLights
        {
            get
            {
                if (_myLights == null)
                    _myLights = new ObservableCollection<LightViewModel>(_allLights.Where(x => x.IsSaved));
                return _myLights;
            }
            set { _myLights = value; }
        }

        void AppDidSleep(object sender, EventArgs e)
        {
            // Copied into a list first, because removing from the collection while enumerating it
            // would throw. Saved lights stay but lose their device link.
            var unsavedLights = new List<LightViewModel>(_allLights.AsEnumerable().Where(x => !x.IsSaved));
            foreach (var viewModel in unsavedLights)
                _allLights.Remove(viewModel);

            foreach (var viewModel in _allLights)
                viewModel.BluetoothDevice = null;
        }

        protected override async void OnAppearing()
    	{
			base.OnAppearing();

            var bluetoothDetector = DependencyService.Get<IBluetoothDetector>();
            if (firstAppearance && bluetoothDetector.MustShowWarningAlert())
                DisplayAlert(null, DefiantResources.TurnOnBluetoothMessage, DefiantResources.OK);

            if (_selectedViewModel != null)
            {
                // On Android this blocks for 100 ms before disconnecting the light that was opened
                // from this page.
                if (Device.OS == TargetPlatform.Android)
                    Task.Delay(100).Wait();
                // The light stored by OnItemSelected is disconnected when the user comes back to
                // this page.
                await _selectedViewModel.Disconnect();
                _selectedViewModel = null;
            }

            firstAppearance = false;
            this.OnPropertyChanged("Image");

            // Removing before adding keeps exactly one handler attached however often the page
            // appears.
            App.Current.DidSleep -= AppDidSleep;
            App.Current.DidSleep += AppDidSleep;
    	}

        void MyLightsClicked(object sender, EventArgs e)
        {
            SetButtonActive(MyLightsBtn);
            SetButtonInactive(AllLightsBtn);
            // Clearing the cache makes MyLights rebuild from the current _allLights.
            _myLights = null;
            listView.ItemsSource = MyLights;
        }

        void AllLightsClicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
                {
                    SetButtonActive(AllLightsBtn);
                    SetButtonInactive(MyLightsBtn);
                    listView.ItemsSource = AllLights;
                });
        }

        void StartScan()
        {
            var noViewModel = _allLights.FirstOrDefault(x => x is NoLightViewModel);
            if (noViewModel != null)
                _allLights.Remove(noViewModel);

            if (!_lightScanner.IsScanning)
                _lightScanner.Start();
        }

        void ScanTimeout(object sender, ScanTimeoutEventArgs args)
        {
            // On Android, if any light was ever connected, pruning is skipped entirely.
            bool deviceWasConnected = (Device.OS == TargetPlatform.Android && _allLights.Any(x => x.WasConnected));
            if (!deviceWasConnected)
            {
                // Candidates were never connected and were not seen in this scan. With saved A,
                // unsaved B and unsaved C, and only C found, B is removed, A stays but is
                // detached, and C is untouched.
                var lightsToRemove =
                    _allLights.Where(x => !x.WasConnected && args.DiscoveredDevices.All(y => y.ID != x.Id)).ToList();
                foreach (var light in lightsToRemove)
                {
                    if (!light.IsSaved)
                        _allLights.Remove(light);
                    else
                        light.BluetoothDevice = null;
                }
            }
            // The Scan button shows only when the list is empty; a height of -1 restores default
            // sizing and 0 collapses the view.
            ScanBtn.IsVisible = !_allLights.Any();
            ScanBtnView.HeightRequest = _allLights.Any() ? 0 : -1;
        }

        void WatchedScanTimeout(object sender, ScanTimeoutEventArgs args)
        {
            _lightScanner.ScanTimeout -= WatchedScanTimeout;

			Device.BeginInvokeOnMainThread(() => BusyIndicatorContainer.IsVisible = false);
            if (args.DiscoveredDevices.Count == 0)
                DisplayAlert(DefiantResources.NoLightsFoundTitle, DefiantResources.NoLightsFoundMessage, DefiantResources.OK);
        }

        bool ShowPromptPage()
        {
            // The prompt is pushed modally only while no scan is running.
            if (!_lightScanner.IsScanning)
                Device.BeginInvokeOnMainThread(() => Navigation.PushModalAsync(new PromptPage()));

            return false;
        }

        void SetButtonInactive(Button btn)
        {
            btn.BackgroundColor = Color.White;
            btn.TextColor = Color.Black;
        }

        void SetButtonActive(Button btn)
        {
            btn.BackgroundColor = Color.FromHex("#666");
            btn.TextColor = Color.White;
        }

        public async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Set before any check, so it holds even when the tap ends in an alert.
            App.ShouldHoldConnection = true;
            var viewModel = e.SelectedItem as LightViewModel;
            // Clearing the selection lets the same row be tapped again; the resulting null
            // selection event returns at the check below.
            listView.SelectedItem = null;
            if (viewModel == null)
                return;
            if (!viewModel.IsNearby)
            {
                viewModel.Disconnect();
                DisplayConnectionAlert();
                return;
            }

            Device.BeginInvokeOnMainThread(() => BusyIndicatorContainer.IsVisible = true);
            var checkTask = viewModel.CheckLightConfiguredAsync();
            // Races the configuration check against a timeout; if the delay finishes first, the
            // light is disconnected and the user is alerted.
            var timeoutFinished = await Task.WhenAny(checkTask, Task.Delay(TimeSpan.FromSeconds(Constants.ConnectionTimeoutSeconds)));
            if (checkTask != timeoutFinished)
            {
                Device.BeginInvokeOnMainThread(() => BusyIndicatorContainer.IsVisible = false);
                viewModel.Disconnect();
                DisplayConnectionAlert();
                return;
            }

            // Stored so OnAppearing disconnects this light when the user returns.
            _selectedViewModel = viewModel;

            // An unconfigured, connected light goes to setup. A saved light tries its stored
            // password and opens the menu on success. All other cases, including a failed password
            // or a lost connection, fall through to password entry.
            if (!(await checkTask) && viewModel.IsConnected)
            {
                Device.BeginInvokeOnMainThread(() => Navigation.PushAsync(new NewLightPage(viewModel)));
                Device.BeginInvokeOnMainThread(() => BusyIndicatorContainer.IsVisible = false);
                return;
            }
            else if (viewModel.IsSaved)
            {
                var passCheckTask = viewModel.CheckPasswordAsync(viewModel.SavedDevice.Password);
                var passTimeoutFinished = await Task.WhenAny(passCheckTask, Task.Delay(TimeSpan.FromSeconds(Constants.ConnectionTimeoutSeconds)));
                if (passCheckTask != passTimeoutFinished)
                {
                    Device.BeginInvokeOnMainThread(() => BusyIndicatorContainer.IsVisible = false);
                    viewModel.Disconnect();
                    DisplayConnectionAlert();
                    return;
                }

                if (await passCheckTask && viewModel.IsConnected)
                {
                    Device.BeginInvokeOnMainThread(() => Navigation.PushAsync(new MenuPage(viewModel)));
                    Device.BeginInvokeOnMainThread(() => BusyIndicatorContainer.IsVisible = false);
                    return;
                }
            }
            Device.BeginInvokeOnMainThread(() => Navigation.PushAsync(new EnterPasswordPage(viewModel)));
            Device.BeginInvokeOnMainThread(() => BusyIndicatorContainer.IsVisible = false);
        }

        void DisplayConnectionAlert()
        {
            DisplayAlert(DefiantResources.UnableToConnectTitle, DefiantResources.UnableToConnectMessage, DefiantResources.OK);
        }

		void RetrieveSavedLights()
		{
            // Select is lazy, so these handlers are attached when the collection constructor
            // enumerates it; each saved light gets the same four handlers as a discovered one.
            var selected = _db.GetDevices().Select(x =>
            {
                var viewModel = new LightViewModel(x);
                viewModel.Restored += LightRestored;
                viewModel.DeletePressed += OnDeleteLight;
                viewModel.LightToggleStarted += LightToggleStarted;
                viewModel.LightToggleEnded += LightToggleEnded;
                return viewModel;
            });
            _allLights = new ObservableCollection<LightViewModel>(selected);
            // Chooses the starting tab: my lights when anything is saved, all lights otherwise.
            if (_allLights.Any())
                MyLightsClicked(this, EventArgs.Empty);
            else
                AllLightsClicked(this, EventArgs.Empty);
		}

        void LightToggleStarted(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => BusyIndicatorContainer.IsVisible = true);
        }

        void LightToggleEnded(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => BusyIndicatorContainer.IsVisible = false);
        }

        void LightDiscovered(object sender, LightConnectedEventArgs args)
        {
            var iDev = args.Device;
            // Lights are matched by device ID, so a light already in the list is updated rather
            // than duplicated.
            var viewModel = _allLights.FirstOrDefault(x => x.Id == iDev.ID);

            if (viewModel == null)
            {
                viewModel = new LightViewModel(iDev);
                viewModel.DeletePressed += OnDeleteLight;
                viewModel.Restored += LightRestored;
                viewModel.LightToggleStarted += LightToggleStarted;
                viewModel.LightToggleEnded += LightToggleEnded;
                _allLights.Add(viewModel);
            }
            else if (viewModel.IsSaved && iDev.Name != viewModel.SavedDevice.Name && !viewModel.IsRenaming && !viewModel.IsConnected)
            {
                _db.DeleteDevice(viewModel.SavedDevice.Guid);
                viewModel.SavedDevice = null;
                viewModel.BluetoothDevice = iDev;
            }
            else  if (viewModel.BluetoothDevice == null || viewModel.Name != iDev.Name && !viewModel.IsRenaming && !viewModel.IsConnected)
            {
                viewModel.BluetoothDevice = iDev;
            }


            // While a toggle is running, the on/off state from the scan is ignored so it cannot
            // overwrite the change in progress.
            if(!viewModel.IsToggling)
                viewModel.SetOnQuietly(args.IsOn);

            Device.BeginInvokeOnMainThread(() =>
                {
                    ScanBtn.IsVisible = false;
                    ScanBtnView.HeightRequest = 0;
                });

            OnPropertyChanged("IsManualOverrideVisible");
        }

        void LightRestored(object sender, EventArgs args)
        {
            // Restoring a light removes it from the app through the same path as a plain delete.
            var viewModel = sender as LightViewModel;
            if(viewModel == null)
                return;

            Delete(viewModel);
            OnPropertyChanged("IsManualOverrideVisible");
        }

        void DeviceDisconnected(object sender, DeviceConnectionEventArgs args)
        {
            var viewModel = FindViewModel(args.Device);
            if (viewModel == null)
                return;

            // Disconnects during a toggle are ignored so the light keeps its device link.
            if (viewModel.IsToggling)
                return;
            
            // Saved lights stay listed without a device; unsaved ones are dropped.
            viewModel.BluetoothDevice = null;
            if (!viewModel.IsSaved)
            {
                _allLights.Remove(viewModel);
            }
            OnPropertyChanged("IsManualOverrideVisible");
        }

        async Task OnDeleteLight(object sender, DeleteLightEventArgs args)
        {
            // Falls back to the sender when the event's device is null or not listed.
            var viewModel = FindViewModel(args.Device) ?? (sender as LightViewModel);

            if(viewModel != null)
            {
                // Only a light in range can be restored, so only then is the restore option
                // offered; out of range it can only be removed from the app.
                if (viewModel.IsNearby)
                {
                    var response = await DisplayActionSheet(DefiantResources.DeleteLight, DefiantResources.Cancel, null, DefiantResources.DeleteAndRestore, DefiantResources.DeleteFromApp);
                    if (response == DefiantResources.DeleteAndRestore)
                        DeleteAndRestore(viewModel);
                    else if (response == DefiantResources.DeleteFromApp)
                        Delete(viewModel);
                }
                else
                {
                    var deleteFromApp = await DisplayAlert(DefiantResources.DeleteLight, DefiantResources.DeleteLightMessage, DefiantResources.Delete, DefiantResources.Cancel);
                    if (deleteFromApp)
                        Delete(viewModel);
                }
            }
        }

        async Task OnDeleteTriggered(object sender, DeleteLightEventArgs args)
        {
            var viewModel = FindViewModel(args.Device) ?? (sender as LightViewModel);

            if (viewModel != null)
            {
                Delete(viewModel);
            }
        }

        void DeleteAndRestore(LightViewModel viewModel)
        {
            // Nothing is deleted here; LightRestored deletes the light when its view model raises
            // Restored.
            Device.BeginInvokeOnMainThread(() =>
                {
                    BusyIndicatorContainer.IsVisible = true;
                    Navigation.PushAsync(new RestorePage(viewModel));
                    BusyIndicatorContainer.IsVisible = false;
                });
        }

		void Delete(LightViewModel viewModel)
		{
			// The database record is removed by Id. A nearby light stays in the all-lights list as
			// an unsaved entry, while an out-of-range one disappears entirely.
			_db.DeleteDevice (viewModel.Id);
            viewModel.SavedDevice = null;
		    if (!viewModel.IsNearby)
		    {
                _allLights.Remove(viewModel); 
		    }
            // Reading MyLights may first build the cache, so the light is then removed from a list
            // that includes it.
            MyLights.Remove(viewModel);
		    OnPropertyChanged("IsManualOverrideVisible");
		    viewModel.Disconnect();
		}

        LightViewModel FindViewModel(IDevice iDevice)
        {
            // A null device yields null, which lets callers use the ?? fallback to the sender.
            if (iDevice == null)
                return null;
			return _allLights.FirstOrDefault(x => x.Id == iDevice.ID);
        }
    }
}
