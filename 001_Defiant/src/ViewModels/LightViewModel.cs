/*
 * View model for one light, combining a saved record (Data.Device) and a nearby Bluetooth LE
 * device, and driving the light through a CommandDispatcher and its LightListener. Connect builds
 * a fresh dispatcher, subscribes, and attaches listener and adapter-disconnect handlers;
 * Disconnect tears all of that down and notifies IsConnected. Most commands follow the same order:
 * Connect, send through the dispatcher, then RestartTimer so the link is dropped after a spell of
 * inactivity. The *Async variants attach a one-shot listener handler and return the value carried
 * by the light's reply. _cancellationTokenSource is shared by Connect and the inactivity timer, so
 * starting either one cancels the other.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Defiant.Events;
using Defiant.Resources;
using Robotics.Mobile.Core.Bluetooth.LE;
using Xamarin.Forms;
using XLabs.Ioc;
using XLabs.Platform.Device;
using XLabs.Platform.Services;

namespace Defiant.ViewModels
{
    public class LightViewModel : INotifyPropertyChanged
    {
        #region Delegates

        /// <summary>
        /// Public event signatures; most listener events are re-raised through them after the view
        /// model updates its own state.
        /// </summary>
        public delegate void ConfigurationDetectedEvent(object sender, LightConfigurationDetectedEventArgs args);

        public delegate Task DeletePressedEvent(object sender, DeleteLightEventArgs args);

        public delegate void LightToggledEvent(object sender, LightToggledEventArgs args);

        public delegate void PasswordCheckedEvent(object sender, PasswordCheckedEventArgs args);

        public delegate void RestoredEvent(object sender, EventArgs args);

        public delegate void SettingsDetectedEvent(object sender, SettingsDetectedEventArgs args);

        #endregion

        #region Private Fields

        /// <summary>
        /// Adapter taken from App in the protected constructor; the DeviceDisconnected handler is
        /// added on each successful Connect and removed on teardown.
        /// </summary>
        private readonly IAdapter _adapter;
        private Guid _id;
        private string _name;
        private ImageSource _image;
        private bool _on;
        private bool _isConfigured;
        /// <summary>
        /// Non-null means the light is saved; drives IsSaved, IsSwitchVisible, BorderColor and
        /// DeleteCommand.
        /// </summary>
        private Data.Device _savedDevice;
        private LightListener _lightListener;
        private CommandDispatcher _commandDispatcher;
        /// <summary>
        /// Set only after a connection attempt fully succeeds, so IsConnected stays false while
        /// Connect is still retrying.
        /// </summary>
        private IDevice _connectedDevice;
        private bool _isConnecting;
        /// <summary>
        /// True for a short platform-dependent window after each Disconnect; SetOnQuietly ignores
        /// status updates while it is set.
        /// </summary>
        private bool _wasConnected;
        private CancellationTokenSource _wasConnectedCancellationSource;
        /// <summary>
        /// Device seen while scanning; Connect always builds its dispatcher from this field, not
        /// from _connectedDevice.
        /// </summary>
        private IDevice _bluetoothDevice;
        private CancellationTokenSource _toggleCancellationTokenSource;
        private CancellationTokenSource _renameCancellationTokenSource;
        /// <summary>
        /// Shared by Connect (a retry cycle's token) and RestartTimer (the inactivity timer), so
        /// cancelling one also cancels the other.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        #endregion

        /// <summary>
        /// Builds a view model for a saved light; it starts as configured, and its IsNearby stays
        /// false until BluetoothDevice is set.
        /// </summary>
        public LightViewModel(Data.Device device)
            : this()
        {
            Id = device.Guid;
            Name = device.Name;
            IsConfigured = true;
            SavedDevice = device;
        }

        /// <summary>
        /// Builds a view model for a device found by scanning; Id and Name come from the device
        /// through the BluetoothDevice setter.
        /// </summary>
        public LightViewModel(IDevice device)
            : this()
        {
            BluetoothDevice = device;
        }

        private object _isConnectingLock = new object();
        public event EventHandler LightToggleStarted = (e, h) => { };

        /// <summary>
        /// Marks a toggle as running and returns its token source; SetLightOnAsync passes it to
        /// EndTogglingLight, and cancelling it also completes the pending result in
        /// SetLightOnAsync.
        /// </summary>
        CancellationTokenSource StartTogglingLight()
        {
            LightToggleStarted (this, EventArgs.Empty);
            this.IsToggling = true;
            // A newer toggle replaces the old one; cancelling the old source resolves its waiter
            // and stops its watchdog from ending the new toggle.
            if (_toggleCancellationTokenSource != null)
                _toggleCancellationTokenSource.Cancel ();

            var tokenSource = _toggleCancellationTokenSource = new CancellationTokenSource ();
            var token = _toggleCancellationTokenSource.Token;

            // Cancel the toggling so the user doesn't have to wait if Toggle doesn't finish
            #pragma warning disable
            Task.Factory.StartNew (async () => {				
                // Watchdog: if nothing ended this toggle within 30 seconds, end it here.
                // EndTogglingLight cancels the source, so once the toggle finishes normally the
                // check below skips this call.
                await Task.Delay(30000); 
                if(!token.IsCancellationRequested)
                    EndTogglingLight(tokenSource);
            });
            #pragma warning restore
            return tokenSource;
        }

        public event EventHandler LightToggleEnded = (e, h) => { };

        /// <summary>
        /// Cancelling first resolves the waiter registered in SetLightOnAsync with the current _on
        /// value; Disconnect is then started without being awaited.
        /// </summary>
        void EndTogglingLight(CancellationTokenSource cancellationTokenSource)
        {
            cancellationTokenSource.Cancel ();
            LightToggleEnded (this, EventArgs.Empty);
            this.IsToggling = false;
            if (this.IsConnected)
                this.Disconnect ();
        }

        protected LightViewModel()
        {
            _adapter = App.GetAdapter ();
        }

        /// <summary>
        /// Returns true or throws TimeoutException; it never returns false, so callers that test
        /// its result either proceed or receive the exception.
        /// </summary>
        public async Task<bool> Connect(int? timeoutSeconds = null)
        {
            if (IsConnected)
                return true;

            // OnPlatform<int> converts to the value for the running platform, giving a
            // per-platform default timeout.
            if (timeoutSeconds == null)
                timeoutSeconds = new OnPlatform<int>() {
                    WinPhone = Constants.WindowsPhoneTimeoutSeconds,
                    Android = Constants.AndroidTimeoutSeconds, iOS = Constants.AppleTimeoutSeconds
                };
            
            // just in case we are already running...
            if (_cancellationTokenSource != null)
                _cancellationTokenSource.Cancel();
            
            var currentTime = DateTime.UtcNow;
            // Example: with a 5 second timeout, attempts start near 0, 2 and 4 seconds. The fourth
            // waits the remaining ~1 second, tries again, then finds under 0.25 seconds left and
            // leaves the inner loop. The outer condition is now false and the method throws.
            var endTime = currentTime + TimeSpan.FromSeconds((int)timeoutSeconds);
            do
            {
                // Each pass of the outer loop gets a new token source, so a cancellation from
                // RestartTimer, CancelTimer or another Connect only ends the current retry cycle;
                // the outer loop retries until endTime.
                this._cancellationTokenSource = new CancellationTokenSource();
                var token = this._cancellationTokenSource.Token;
                var remainingSeconds = (endTime - DateTime.UtcNow).TotalSeconds;

                var tryCount = 0;
                while (true)
                {
                    ++tryCount;
                    try
                    {
                        // Disconnect checks this flag so it does not tear down a link that is
                        // being built; the finally block clears it after every attempt.
                        IsConnecting = true;
                        // A new dispatcher per attempt, so a failed attempt's half-open state is
                        // not reused.
                        _commandDispatcher = new CommandDispatcher(_bluetoothDevice);
                        await _commandDispatcher.Connect();
                        await _commandDispatcher.Subscribe();
                        _lightListener = _commandDispatcher.Listener;
                        _lightListener.LightToggled += OnLightToggled;
                        _lightListener.ConfigurationDetected += OnConfigurationDetected;
                        _lightListener.PasswordChecked += OnPasswordChecked;
                        _lightListener.Restored += OnRestored;
                        _lightListener.SettingsDetected += OnSettingsDetected;
                        // Assigned last, after subscriptions succeed; IsConnected needs this, the
                        // listener and the dispatcher all to be non-null.
                        _connectedDevice = _bluetoothDevice;
                        _adapter.DeviceDisconnected += DeviceDisconnected;
                        return true;
                    }
                    catch (Exception)
                    {
                        if (token.IsCancellationRequested)
                            break;

                        remainingSeconds = (endTime - DateTime.UtcNow).TotalSeconds;
                        if (remainingSeconds < 0.25)
                            break;
                        else
                        {
                            // Waits at most 2 seconds between attempts, or less when less time
                            // remains.
                            await Task.Delay(TimeSpan.FromSeconds(remainingSeconds > 2 ? 2 : remainingSeconds), token);
                        }
                    }
                    finally
                    {
                        IsConnecting = false;
                    }
                }
            } while (DateTime.UtcNow < endTime);
            throw new TimeoutException("Unable to connect to light.");
        }

        /// <summary>
        /// Works only during a toggle; it drops the current link without calling Disconnect, so
        /// SetWasConnected and the IsConnected notification are skipped, and then connects again.
        /// </summary>
        public async Task<bool> Reconnect()
        {
            if (!IsToggling)
                return false;

            if (_lightListener != null)
                _lightListener.Dispose();
            _adapter.DeviceDisconnected -= DeviceDisconnected;
            _adapter.DisconnectDevice(_connectedDevice);
            this._connectedDevice = null;
            this._commandDispatcher = null;
            this._lightListener = null;
            return await Connect();
        }

        /// <summary>
        /// Gives up at once if a connect attempt is running, so it never tears down a connection
        /// that is still being built.
        /// </summary>
        public async Task Disconnect()
        {
            if (IsConnecting)
                return;

            // Opens the just-disconnected window before teardown, so status arriving during
            // teardown is not applied by SetOnQuietly.
            SetWasConnected();

            // Attempt to disconnect nicely, but give up if it takes too long (30 seconds)
            if (_commandDispatcher != null)
            {
                Task disconnectTask = _commandDispatcher.Disconnect();

                // Whichever finishes first wins; if the 30 second delay wins, the dispatcher task
                // is left running and local teardown continues anyway.
                if (disconnectTask == await Task.WhenAny(
                    disconnectTask,
                    Task.Delay(TimeSpan.FromSeconds(30))))
                    await disconnectTask;
            }

            // Checked again because a Connect may have started during the await above; clearing
            // the fields now would destroy the new connection.
            if (IsConnecting)
                return;

            _commandDispatcher = null;
            if (_lightListener != null)
                _lightListener.Dispose();
            _lightListener = null;
            _adapter.DeviceDisconnected -= DeviceDisconnected;
            _adapter.DisconnectDevice(_connectedDevice);
            _connectedDevice = null;
            OnPropertyChanged("IsConnected");
            // Also cancels any pending inactivity timer, because it shares the token source.
            CancelTimer();
        }

        /// <summary>
        /// Each call restarts the window; cancelling the previous source keeps its timer from
        /// clearing the flag early.
        /// </summary>
        void SetWasConnected()
        {
            if (_wasConnectedCancellationSource != null)
                _wasConnectedCancellationSource.Cancel();
			
            _wasConnected = true;
            _wasConnectedCancellationSource = new CancellationTokenSource();
            var cancellationToken = _wasConnectedCancellationSource.Token;
            var wasConnectedTime = new OnPlatform<int>()
            {
                iOS = 10,
                Android = 5
            };
			
            #pragma warning disable
            Task.Factory.StartNew (async () => {
                await Task.Delay(TimeSpan.FromSeconds((int)wasConnectedTime));
                // After the delay the flag is cleared unless a newer call cancelled this token.
                // Example: Disconnect at t=0 and again at t=3 on Android; the first task sees
                // cancellation at t=5 and leaves the flag true, and the second clears it at t=8.
                _wasConnected &= cancellationToken.IsCancellationRequested;
            });
            #pragma warning restore
        }

        /// <summary>
        /// The adapter raises this for every device, so only the connected light's ID is handled.
        /// </summary>
        private void DeviceDisconnected(object sender, DeviceConnectionEventArgs e)
        {
            if (e.Device == null || _connectedDevice == null || e.Device.ID != _connectedDevice.ID)
            {
                // This event is for another device.
                return;
            }

            // During a toggle, drops are left to SetLightOnAsync, Reconnect or the toggle watchdog
            // rather than leaving the page.
            if (IsToggling)
                return;

#pragma warning disable
            Disconnect();
#pragma warning restore

            CancelTimer();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => App.Current.PopToRootAsync());
        }

        /// <summary>
        /// The On setter has already stored the requested value in _on. Every failure path here
        /// puts the switch back or ends the toggle, and success returns the state the light
        /// reports.
        /// </summary>
        public async Task<bool> SetLightOnAsync(bool on)
        {
            var cancellationTokenSource = StartTogglingLight ();

            App.ShouldHoldConnection = false;

            // If this isn't a saved device, or it can't be reached, let's not continue.
            if (_savedDevice == null || !await Connect().ContinueWith(t => t.Status == TaskStatus.RanToCompletion && t.Result))
            {
                // Reverts the value the On setter stored, so the switch shows the unchanged state.
                _on = !on;
                OnPropertyChanged("On");
                EndTogglingLight(cancellationTokenSource);
                return false;
            }

            // The toggle may already have ended, through the watchdog or a newer toggle, while
            // Connect was retrying.
            if (!IsToggling)
            {
                await Disconnect();
                return false;
            }

            // Assert that we are still configured.
            if (!await CheckPasswordAsync(_savedDevice.Password))
            {
                // A rejected stored password is handled like a restore: IsConfigured becomes false
                // and Restored is raised.
                await Disconnect();
                EndTogglingLight(cancellationTokenSource);
                OnRestored(this, EventArgs.Empty);
                return false;
            }

            // We don't care if we finished turning the light ON, we toggled, just disconnect
            if (!IsToggling)
            {
                await Disconnect();
                return false;
            }
            // Completed by the first of two sources: the LightToggled handler below with the
            // reported state, or cancellation of the toggle's source (watchdog, newer toggle or
            // EndTogglingLight) with the current _on.
            var tcs = new TaskCompletionSource<bool>();
            // The toggle can end without an answer (it timed out): keep the switch as it is
            cancellationTokenSource.Token.Register(() => tcs.TrySetResult(_on));
            // Handles an edge case with suspended Android apps having _lightListener == null
            EventHandler<LightToggledEventArgs> h = null;
            // One-shot handler: it detaches itself, disconnects, records the reported state and
            // ends the toggle; a failed disconnect faults the result instead.
            h = async (sender, e) => 
            {
                if (_lightListener != null)
                    _lightListener.LightToggled-=h;
                try
                {
                    await Disconnect();
                    tcs.TrySetResult(e.IsOn);
                    EndTogglingLight(cancellationTokenSource);
                }
                catch(Exception ex){
                    tcs.TrySetException(ex);
                }
            };

            await _commandDispatcher.SetLightOn(on);

            // On Android, waits 200 ms before attaching the handler and reading status.
            if (Xamarin.Forms.Device.OS == TargetPlatform.Android)
                await Task.Delay(200);
            
            // Attached after the command is sent and before ReadStatus, so the awaited result
            // comes from the status read.
            _lightListener.LightToggled+= h;
            await _commandDispatcher.ReadStatus();   // Update IsOn before we dispose the connection
            bool isOn = await tcs.Task;

            // If the light ends in a state other than requested, _on follows the light; setting
            // the field directly avoids the On setter sending another command.
            if(isOn != on){
                _on = isOn;
                OnPropertyChanged("On");
            }
            return isOn;
        }

        /// <summary>
        /// Sends the query only; the answer arrives later through OnConfigurationDetected.
        /// </summary>
        public async Task CheckLightConfigured()
        {
            if (await Connect())
            {
                await _commandDispatcher.CheckLightConfigured();
                RestartTimer();
            }
        }

        /// <summary>
        /// Attaches the one-shot handler before sending the query, so a fast reply cannot arrive
        /// before anyone is listening; the result is the IsConfigured flag carried by the reply.
        /// </summary>
        public async Task<bool> CheckLightConfiguredAsync()
        {
            if (await Connect())
            {
                var tcs = new TaskCompletionSource<bool>();
                EventHandler<LightConfigurationDetectedEventArgs> h = null;
                h = (sender, e) =>
                {
                    _lightListener.ConfigurationDetected -= h;
                    try
                    {
                        tcs.TrySetResult(e.IsConfigured);
                    }
                    catch(Exception ex)
                    {
                        tcs.TrySetException(ex);
                    }
                };
                if (_lightListener != null)
                {
                    _lightListener.ConfigurationDetected += h;

                    await CheckLightConfigured();
                }

                return await tcs.Task;
            }
            return false;
        }

        public async Task CheckPassword(string password)
        {
            if (await Connect())
            {
                await _commandDispatcher.CheckPassword(password);
                RestartTimer();
            }
        }

        /// <summary>
        /// Same pattern as CheckLightConfiguredAsync: the handler is attached before CheckPassword
        /// sends the command, and the reply's IsCorrect becomes the result.
        /// </summary>
        public async Task<bool> CheckPasswordAsync(string password)
        {
            if (await Connect())
            {
                var tcs = new TaskCompletionSource<bool>();
                EventHandler<PasswordCheckedEventArgs> h = null;
                h = (sender, e) => 
                {
                    _lightListener.PasswordChecked -= h;
                    try
                    {
                        tcs.TrySetResult(e.IsCorrect);
                    }
                    catch(Exception ex)
                    {
                        tcs.TrySetException(ex);
                    }
                };
                _lightListener.PasswordChecked += h;

                await CheckPassword(password);

                return await tcs.Task;
            }
            return false;
        }

        public async Task Restore()
        {
            if (await Connect())
            {
                await _commandDispatcher.Restore();
                RestartTimer();
            }
        }

        /// <summary>
        /// Resolves to true once the listener raises Restored after the command; the reply carries
        /// no value of its own.
        /// </summary>
        public async Task<bool> RestoreAsync()
        {
            if (await Connect())
            {
                var tcs = new TaskCompletionSource<bool>();
                EventHandler h = null;
                h = (sender, e) => 
                {
                    if (_lightListener != null) _lightListener.Restored -= h;
                    try
                    {
                        tcs.TrySetResult(true);
                    }
                    catch(Exception ex)
                    {
                        tcs.TrySetException(ex);
                    }
                };
                _lightListener.Restored += h;

                await Restore();

                return await tcs.Task;
            }
            return false;
        }

        /// <summary>
        /// Name is updated locally as soon as the command is sent; IsRenaming then stays true for
        /// 20 seconds unless a newer rename takes over.
        /// </summary>
        public async Task SetName(string name)
        {
            if (await Connect())
            {
                this.IsRenaming = true;
                await this._commandDispatcher.SetName(name);
                {
                    this.Name = name;
                    RestartTimer();

                    // A newer rename cancels the previous timer so it cannot clear IsRenaming
                    // during the new rename's window.
                    if (_renameCancellationTokenSource != null)
                        _renameCancellationTokenSource.Cancel();

                    _renameCancellationTokenSource = new CancellationTokenSource();
                    var token = _renameCancellationTokenSource.Token;
                    // Try to wait for confirmation of our setting
                    #pragma warning disable
                    Task.Factory.StartNew(async () =>
                    {
                        await Task.Delay(20000);

                        if (!token.IsCancellationRequested)
                        {
                            this.IsRenaming = false;
                        }
                    }, _renameCancellationTokenSource.Token);
                    #pragma warning restore
                }
            }
        }

        /// <summary>
        /// Each remaining command follows the same steps: connect (or throw from Connect), send
        /// through the dispatcher, then restart the inactivity timer.
        /// </summary>
        public async Task SetPassword(string password)
        {
            if (await Connect())
            {
                await _commandDispatcher.SetPassword(password);
                RestartTimer();
            }
        }

        public async Task Save()
        {
            if (await Connect())
            {
                await _commandDispatcher.Save();
                RestartTimer();
            }
        }

        public async Task Discard()
        {
            if (await Connect())
            {
                await _commandDispatcher.Discard();
                RestartTimer();
            }
        }

        public async Task SetValue(int type, int value)
        {
            if (await Connect())
            {
                await _commandDispatcher.SetValue(type, value);
                RestartTimer();
            }
        }

        public async Task ReadStatus()
        {
            if (await Connect())
            {
                await _commandDispatcher.ReadStatus();
                RestartTimer();
            }
        }

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Used for computed properties too (IsConnected, BorderColor, IsSwitchVisible), which only
        /// update in bindings when a setter raises their name.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Public Properties

        public Guid Id
        {
            get { return this._id; }
            set
            {
                this._id = value;
                OnPropertyChanged("Id");
            }
        }

        public virtual string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
                // The placeholder name "New Light" is replaced by the localized resource; any
                // other value is stored as given.
                if(value == "New Light")
                    this._name = DefiantResources.NewLight;
                OnPropertyChanged("Name");
            }
        }

        public bool IsNearby
        {
            get { return _bluetoothDevice != null; }
        }

        public bool IsSaved { get { return _savedDevice != null; } }

        /// <summary>
        /// With a saved image name the source is loaded once and cached in _image; otherwise a new
        /// default source is created on every read.
        /// </summary>
        public virtual ImageSource Image
        {
            get
            {
                if (_savedDevice != null && !string.IsNullOrEmpty(_savedDevice.ImageName))
                {
                    if (_image == null)
                        _image = ImageSource.FromFile(_savedDevice.ImageName);
                    return _image;
                }
                return ImageSource.FromFile("light.png");
            }
        }

        /// <summary>
        /// Cancels any load still in progress and clears the cache, so the next Image read loads
        /// the saved device's current file.
        /// </summary>
        public void FireImageChanged()
        {
            if (_image != null)
                _image.Cancel();
            _image = null;
            OnPropertyChanged("Image");
        }

        /// <summary>
        /// Example: a saved light that is not in range is red, a light in range but not saved is
        /// yellow, and one both in range and saved is green.
        /// </summary>
        public virtual Color BorderColor
        {
            get
            {
                if (!IsNearby)
                    return Constants.Colors.Red;
                if (!IsSaved)
                    return Constants.Colors.Yellow;
                return Constants.Colors.Green;
            }
        }

        public bool On
        {
            get { return _on; }
            set
            {
                // The field is set before the asynchronous toggle starts, so SetLightOnAsync can
                // revert to !value if the light cannot be reached.
                if (_on == value)
                    return;
                _on = value;
                #pragma warning disable
                SetLightOnAsync(value);
                #pragma warning restore
                OnPropertyChanged("On");
            }
        }

        /// <summary>
        /// Applies a status update without sending a command; skipped during the window after a
        /// disconnect so a stale reading cannot flip the switch back.
        /// </summary>
        public void SetOnQuietly(bool on)
        {
            if (_wasConnected)
            {
                return;
            }
            _on = on;
            OnPropertyChanged("On");
        }

        public bool IsToggling
        {
            get;
            private set;
        }

        public bool IsSwitchVisible { get { return IsSaved && IsNearby; } }

        public bool IsConfigured
        {
            get { return _isConfigured; }
            set
            {
                _isConfigured = value;
                // Name is raised too, for bindings that depend on both.
                OnPropertyChanged("Name");
                OnPropertyChanged("IsConfigured");
            }
        }

        public Data.Device SavedDevice
        {
            get { return _savedDevice; }
            set
            {
                // Setting this also changes IsSaved, which affects border color, delete
                // availability and switch visibility, so each is raised.
                _savedDevice = value;
                FireImageChanged();
                OnPropertyChanged("IsSaved");
                OnPropertyChanged("BorderColor");
                OnPropertyChanged("DeleteCommand");
                OnPropertyChanged("IsSwitchVisible");
            }
        }

        public bool IsRenaming
        {
            get;
            private set;
        }

        public bool IsConnected { get { return _connectedDevice != null && _lightListener != null && _commandDispatcher != null; } }

        public bool IsConnecting
        {
            get
            {
                // Guarded by a lock because Connect, Disconnect and background timer tasks can
                // read or write this flag.
                lock(_isConnectingLock)
                    return _isConnecting;
            }
            set
            {
                lock(_isConnectingLock)
                    _isConnecting = value;
            }
        }

        /// <summary>
        /// Stays true for a few seconds after a disconnect so the UI can still treat the light as
        /// recently connected.
        /// </summary>
        public bool WasConnected
        {
            get
            {
                return IsConnected || _wasConnected;
            }
        }

        public IDevice BluetoothDevice
        {
            // Prefers the connected device while a link is up, and otherwise returns the device
            // from scanning.
            get { return _connectedDevice ?? _bluetoothDevice; }
            set
            {
                _bluetoothDevice = value;
                // The old device's listener is disposed; the dispatcher and connected device are
                // left as they are.
                if (_lightListener != null)
                    _lightListener.Dispose();
                _lightListener = null;
                // A null device keeps the existing Id and Name, so a saved light keeps its
                // identity when it goes out of range.
                if (_bluetoothDevice != null)
                {
                    Id = value.ID;
                    Name = value.Name;
                }
                OnPropertyChanged("Name");
                OnPropertyChanged("IsNearby");
                OnPropertyChanged("BorderColor");
                OnPropertyChanged("IsSwitchVisible");
            }
        }
        #endregion

        #region Event Handlers

        public event LightToggledEvent LightToggled;

        /// <summary>
        /// Writes the field instead of the On property so that a reported state does not send a new
        /// command back to the light.
        /// </summary>
        private void OnLightToggled(object sender, LightToggledEventArgs args)
        {
            _on = args.IsOn;
            OnPropertyChanged("On");

            if (LightToggled != null)
                LightToggled(sender, args);
        }

        public event ConfigurationDetectedEvent ConfigurationDetected;

        private void OnConfigurationDetected(object sender, LightConfigurationDetectedEventArgs args)
        {
            IsConfigured = args.IsConfigured;

            if (ConfigurationDetected != null)
                ConfigurationDetected(sender, args);
        }

        public event PasswordCheckedEvent PasswordChecked;

        private void OnPasswordChecked(object sender, PasswordCheckedEventArgs args)
        {
            if (PasswordChecked != null)
                PasswordChecked(sender, args);
        }

        public event DeletePressedEvent DeletePressed;

        private void OnDeletePressed(DeleteLightEventArgs args)
        {
            if (DeletePressed != null)
                DeletePressed(this, args);
        }

        public event RestoredEvent Restored;

        /// <summary>
        /// Unlike the other forwarders, this raises Restored with the view model as sender, since
        /// it is also called directly from SetLightOnAsync.
        /// </summary>
        private void OnRestored(object sender, EventArgs args)
        {
            IsConfigured = false;

            if (Restored != null)
                Restored(this, args);
        }

        public event SettingsDetectedEvent SettingsDetected;

        private void OnSettingsDetected(object sender, SettingsDetectedEventArgs args)
        {
            if (SettingsDetected != null)
                SettingsDetected(sender, args);
        }

        #endregion

        #region Commands
        /// <summary>
        /// Null for unsaved lights, so a binding gets no command; a saved light gets a new Command
        /// on each read, with the args carrying the scanned device, which can be null when the
        /// light is out of range.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                if (!IsSaved)
                    return null;
                return new Command(() =>
                {
                    DeleteLightEventArgs args = new DeleteLightEventArgs
                    {
                        Device = this._bluetoothDevice
                    };
                    OnDeletePressed(args);
                });

            }
        }
        #endregion

        #region Timeout/Disconnect functionality
        /// <summary>
        /// Cancels whatever _cancellationTokenSource now holds, which may be the inactivity timer
        /// or a running Connect cycle.
        /// </summary>
        private void CancelTimer()
        {
            if(_cancellationTokenSource != null)
                _cancellationTokenSource.Cancel();
        }

        #pragma warning disable
        /// <summary>
        /// Each command that succeeds calls this, so the link drops only after
        /// Constants.TimeoutMinutes without another command. The token is also passed to StartNew
        /// so a timer cancelled before it starts never runs.
        /// </summary>
        public void RestartTimer()
        {
            CancelTimer();
            _cancellationTokenSource = new CancellationTokenSource();
            var token = _cancellationTokenSource.Token;

            // disconnect after 3 minutes of inactivity
            Task.Factory.StartNew(async () => {
                await Task.Delay(TimeSpan.FromMinutes(Constants.TimeoutMinutes));
                if(token.IsCancellationRequested)
                    return;
                // After an idle timeout the light is disconnected and navigation returns to the
                // root page on the main thread.
                await Disconnect();
                Xamarin.Forms.Device.BeginInvokeOnMainThread(()=>{
                    App.Current.PopToRootAsync();
                });
            }, token);
        }
        #pragma warning restore
        #endregion
    }
}
