// Stand-in for Android.Bluetooth over simulated lights: the phone's adapter, LE scan and GATT.
// There is no radio; callbacks come back on the thread that made the call (the main thread), as posted work.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Android.Content;
using Java.Util;

namespace Android.Bluetooth
{
    public enum GattStatus { Success = 0, Failure = 257 }

    public enum ProfileState { Disconnected = 0, Connected = 2 }

    [Flags]
    public enum GattProperty { Read = 2, Write = 8, Notify = 16 }

    public sealed class BluetoothAdapter
    {
        // The phone's adapter: the lights near the phone and whether Bluetooth is on come from the host's settings.
        internal static readonly BluetoothAdapter Phone = new BluetoothAdapter();
        internal readonly List<SimulatedLight> Lights = new List<SimulatedLight>();

        public static BluetoothAdapter DefaultAdapter
        {
            get { return Phone; }
        }

        public bool IsEnabled { get; internal set; } = true;

        public interface ILeScanCallback
        {
            void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord);
        }

        // Each nearby light that advertises one of the service UUIDs is reported once.
        public bool StartLeScan(UUID[] serviceUuids, ILeScanCallback callback)
        {
            if (!IsEnabled)
                return false;
            var context = SynchronizationContext.Current;
            foreach (var light in Lights.Where(x => x.IsNearby && serviceUuids.Contains(SimulatedLight.ServiceUuid)))
                context.Post(_ => callback.OnLeScan(new BluetoothDevice(light), -60, light.ScanRecord()), null);
            return true;
        }

        /// <summary>
        /// Does nothing, so reports that StartLeScan already posted still arrive, whereas Android
        /// ends the scan.
        /// </summary>
        public void StopLeScan(ILeScanCallback callback)
        {
        }
    }

    public sealed class BluetoothDevice
    {
        readonly SimulatedLight _light;

        internal BluetoothDevice(SimulatedLight light)
        {
            _light = light;
        }

        public string Address
        {
            get { return _light.Address; }
        }

        public string Name
        {
            get { return _light.Name; }
        }

        public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback)
        {
            // The context and autoConnect are ignored, and callbacks are posted to the calling
            // thread's context, whereas Android delivers GATT callbacks on a binder thread.
            return new BluetoothGatt(_light, callback);
        }
    }

    public abstract class BluetoothGattCallback : Java.Lang.Object
    {
        public virtual void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
        {
        }

        public virtual void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
        {
        }

        public virtual void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
        {
        }

        public virtual void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
        {
        }
    }

    public sealed class BluetoothGattService : Java.Lang.Object
    {
        readonly List<BluetoothGattCharacteristic> _characteristics;

        internal BluetoothGattService(UUID uuid, params BluetoothGattCharacteristic[] characteristics)
        {
            Uuid = uuid;
            _characteristics = characteristics.ToList();
        }

        public UUID Uuid { get; }

        public BluetoothGattCharacteristic GetCharacteristic(UUID uuid)
        {
            return _characteristics.FirstOrDefault(x => x.Uuid.Equals(uuid));
        }
    }

    public sealed class BluetoothGattCharacteristic : Java.Lang.Object
    {
        readonly BluetoothGattDescriptor[] _descriptors;
        byte[] _value = new byte[0];

        internal BluetoothGattCharacteristic(UUID uuid, GattProperty properties, params BluetoothGattDescriptor[] descriptors)
        {
            Uuid = uuid;
            Properties = properties;
            _descriptors = descriptors;
        }

        public UUID Uuid { get; }
        public GattProperty Properties { get; }
        internal bool Notifying { get; set; }

        public byte[] GetValue()
        {
            return _value;
        }

        public bool SetValue(byte[] value)
        {
            _value = value;
            return true;
        }

        public BluetoothGattDescriptor GetDescriptor(UUID uuid)
        {
            return _descriptors.FirstOrDefault(x => x.Uuid.Equals(uuid));
        }
    }

    public sealed class BluetoothGattDescriptor : Java.Lang.Object
    {
        public static readonly byte[] EnableNotificationValue = { 1, 0 };

        internal BluetoothGattDescriptor(UUID uuid)
        {
            Uuid = uuid;
        }

        public UUID Uuid { get; }
        internal byte[] Value { get; private set; } = new byte[0];

        public bool SetValue(byte[] value)
        {
            Value = value;
            return true;
        }
    }

    // A connection to one light: its service ffb0 takes commands on ffb1 and answers on ffb2, once the phone has
    // written 01 00 to ffb2's client configuration descriptor (2902) and enabled the notification on its side.
    public sealed class BluetoothGatt : Java.Lang.Object
    {
        readonly SimulatedLight _light;
        readonly BluetoothGattCallback _callback;
        readonly SynchronizationContext _context = SynchronizationContext.Current;
        readonly BluetoothGattService _service;
        readonly BluetoothGattCharacteristic _answers;
        readonly BluetoothGattDescriptor _answersConfiguration;
        bool _connected;
        bool _closed;
        bool _lightNotifies;

        internal BluetoothGatt(SimulatedLight light, BluetoothGattCallback callback)
        {
            _light = light;
            _callback = callback;
            _answersConfiguration = new BluetoothGattDescriptor(UUID.FromString("00002902-0000-1000-8000-00805f9b34fb"));
            _answers = new BluetoothGattCharacteristic(UUID.FromString("0000ffb2-0000-1000-8000-00805f9b34fb"), GattProperty.Read | GattProperty.Notify, _answersConfiguration);
            _service = new BluetoothGattService(UUID.FromString("0000ffb0-0000-1000-8000-00805f9b34fb"),
                new BluetoothGattCharacteristic(UUID.FromString("0000ffb1-0000-1000-8000-00805f9b34fb"), GattProperty.Read | GattProperty.Write), _answers);
            _connected = BluetoothAdapter.Phone.IsEnabled && light.IsNearby;
            var connected = _connected;
            Post(() => _callback.OnConnectionStateChange(this, connected ? GattStatus.Success : GattStatus.Failure,
                connected ? ProfileState.Connected : ProfileState.Disconnected));
        }

        public bool DiscoverServices()
        {
            if (_connected)
                Post(() => _callback.OnServicesDiscovered(this, GattStatus.Success));
            return _connected;
        }

        public BluetoothGattService GetService(UUID uuid)
        {
            // Gives the service as soon as the device is connected, whereas Android returns null
            // until service discovery has completed.
            return _connected && _service.Uuid.Equals(uuid) ? _service : null;
        }

        public bool WriteCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            // The light receives the value within this call and no write-completion callback
            // follows. Android writes asynchronously, reports OnCharacteristicWrite, and returns
            // false for a characteristic without the write property.
            if (_connected && characteristic.Properties.HasFlag(GattProperty.Write))
                _light.Receive(characteristic.GetValue(), this);
            return _connected;
        }

        public bool ReadCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            // Succeeds for any characteristic, including one without the read property, for which
            // Android returns false.
            if (_connected)
                Post(() => _callback.OnCharacteristicRead(this, characteristic, GattStatus.Success));
            return _connected;
        }

        public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable)
        {
            characteristic.Notifying = enable;
            return _connected;
        }

        public bool WriteDescriptor(BluetoothGattDescriptor descriptor)
        {
            // No descriptor-write callback follows, unlike Android's OnDescriptorWrite.
            if (_connected && descriptor == _answersConfiguration)
                _lightNotifies = descriptor.Value.SequenceEqual(BluetoothGattDescriptor.EnableNotificationValue);
            return _connected;
        }

        public void Disconnect()
        {
            if (_connected)
                EndSession();
        }

        public void Close()
        {
            // Only suppresses posted callbacks that have not yet run, whereas Android's Close
            // releases the GATT client.
            _closed = true;
        }

        internal void Answer(byte group, byte code, params byte[] data)
        {
            var body = new[] { group, code }.Concat(data).ToArray();
            var frame = new byte[] { 0xfe }.Concat(body).Concat(new[] { (byte)(body.Sum(x => x) % 256), (byte)0xfb }).ToArray();
            if (_answers.Notifying && _lightNotifies)
                Post(() =>
                {
                    _answers.SetValue(frame);
                    _callback.OnCharacteristicChanged(this, _answers);
                });
        }

        internal void EndSession()
        {
            _connected = false;
            Post(() => _callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Disconnected));
        }

        void Post(Action callback)
        {
            if (_context == null)
                ThreadPool.QueueUserWorkItem(_ => { if (!_closed) callback(); });
            else
                _context.Post(_ => { if (!_closed) callback(); }, null);
        }
    }

    // A Defiant light near the phone (stand-in for the device): it advertises its address, name, service and
    // whether it is on, and answers the frames written to it: fe <len> <payload> <sum> fb, sum of the payload mod 256.
    public sealed class SimulatedLight
    {
        internal static readonly UUID ServiceUuid = UUID.FromString("8a0d7e33-b80c-4335-8e5f-630031c8c091");
        static readonly byte[] DefaultSettings = { 2, 1, 49, 19, 0 };
        byte[] _savedSettings;
        string _firstNamePart = "";

        public SimulatedLight(string address, string name, string password, bool isOn)
        {
            Restore();
            Address = address;
            Name = name;
            IsOn = isOn;
            if (password != null)
            {
                Password = password;
                IsConfigured = true;
            }
        }

        public string Address { get; }
        public string Name { get; private set; }
        public string Password { get; private set; }
        public bool IsConfigured { get; private set; }
        public bool IsOn { get; private set; }
        public bool IsNearby { get; set; } = true;
        // Sensitivity, ON time, full-on level, DualBrite level, DualBrite time: SetValue's types 1 to 5.
        public byte[] Settings { get; private set; }

        void Restore()
        {
            Name = "New Light";
            Password = "0000";
            IsConfigured = false;
            IsOn = false;
            Settings = (byte[])DefaultSettings.Clone();
            _savedSettings = (byte[])DefaultSettings.Clone();
        }

        internal byte[] ScanRecord()
        {
            var name = Encoding.ASCII.GetBytes(Name);
            return new byte[] { 2, 0x01, 0x06, 17, 0x07 }.Concat(Guid.Parse(ServiceUuid.ToString()).ToByteArray().Reverse())
                .Concat(new[] { (byte)(name.Length + 1), (byte)0x09 }).Concat(name)
                .Concat(new byte[] { 4, 0xff, 0xff, 0xff, (byte)(IsOn ? 1 : 0) }).ToArray();
        }

        internal void Receive(byte[] frame, BluetoothGatt gatt)
        {
            if (frame.Length < 5 || frame[0] != 0xfe || frame[frame.Length - 1] != 0xfb || frame[1] != frame.Length - 4)
                return;
            var payload = frame.Skip(2).Take(frame[1]).ToArray();
            if (payload.Sum(x => x) % 256 != frame[frame.Length - 2])
                return;
            switch (payload[0])
            {
                case 0x01:
                    gatt.Answer(0x02, 0x01, 0, (byte)(IsConfigured ? 1 : 0));
                    break;
                case 0x02:
                    var password = Text(payload).Trim();
                    if (payload[1] == 0x01)
                    {
                        Password = password;
                        IsConfigured = true;
                    }
                    else
                        gatt.Answer(0x02, 0x02, 0, (byte)(password == Password ? 2 : 0));
                    break;
                case 0x03:
                    gatt.Answer(0x07, 0x03, Settings.Concat(new[] { (byte)(IsOn ? 1 : 0) }).ToArray());
                    break;
                case 0x04:
                    if (payload[1] == 6)
                        IsOn = payload[2] == 1;
                    else if (payload[1] >= 1 && payload[1] <= 5)
                        Settings[payload[1] - 1] = payload[2];
                    break;
                case 0x05:
                    if (payload[1] == 0x01)
                        _firstNamePart = Text(payload);
                    else
                        Name = (_firstNamePart + Text(payload)).Trim();
                    break;
                case 0x06:
                    _savedSettings = (byte[])Settings.Clone();
                    break;
                case 0x07:
                    Restore();
                    gatt.Answer(0x02, 0x07);
                    break;
                case 0x08:
                    Settings = (byte[])_savedSettings.Clone();
                    break;
                case 0x0b:
                    gatt.EndSession();
                    break;
            }
        }

        static string Text(byte[] payload)
        {
            return Encoding.ASCII.GetString(payload, 2, payload.Length - 2);
        }
    }
}
