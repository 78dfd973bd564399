/*
 * Wraps an Android Bluetooth device and its GATT connection as the IDevice, IService and
 * ICharacteristic types. Service and Characteristic objects are built on demand from the Gatt that
 * the adapter stores on the Device, so GetServiceAsync gives null until a connection exists. The
 * adapter's GATT callback calls OnValueUpdated and OnValueRead, and the Device re-raises them as
 * internal events. Each Characteristic subscribes to these and keeps only the events whose UUID
 * matches its own, so several characteristic objects share one connection. Every Task-returning
 * method except ReadAsync completes at once.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Bluetooth;
using Java.Util;
using Robotics.Mobile.Core.Bluetooth.LE;

namespace Defiant.Droid.Implementation.LE
{
    public class Device : IDevice
    {
        public Device(BluetoothDevice nativeDevice)
        {
            NativeDevice = nativeDevice;
            // The Bluetooth address fills the last GUID group. Example: AA:BB:CC:DD:EE:FF becomes
            // AABBCCDDEEFF, which gives 00000000-0000-0000-0000-aabbccddeeff.
            ID = Guid.Parse("00000000-0000-0000-0000-" + nativeDevice.Address.Replace(":", ""));
        }

        public BluetoothDevice NativeDevice { get; }
        public BluetoothGatt Gatt { get; set; }
        public Guid ID { get; }

        public string Name
        {
            get { return NativeDevice.Name; }
        }

        /// <summary>
        /// The empty delegates let these events be raised without a null check.
        /// </summary>
        internal event EventHandler<BluetoothGattCharacteristic> ValueUpdated = delegate { };
        internal event EventHandler<BluetoothGattCharacteristic> ValueRead = delegate { };

        internal void OnValueUpdated(BluetoothGattCharacteristic characteristic)
        {
            ValueUpdated(this, characteristic);
        }

        internal void OnValueRead(BluetoothGattCharacteristic characteristic)
        {
            ValueRead(this, characteristic);
        }

        public Task<IService> GetServiceAsync(Guid id)
        {
            var service = Gatt?.GetService(UUID.FromString(id.ToString()));
            return Task.FromResult<IService>(service == null ? null : new Service(this, service));
        }
    }

    public class Service : IService
    {
        readonly Device _device;
        readonly BluetoothGattService _nativeService;

        public Service(Device device, BluetoothGattService nativeService)
        {
            _device = device;
            _nativeService = nativeService;
        }

        public Task<ICharacteristic> GetCharacteristicAsync(Guid id)
        {
            var characteristic = _nativeService.GetCharacteristic(UUID.FromString(id.ToString()));
            return Task.FromResult<ICharacteristic>(characteristic == null ? null : new Characteristic(_device, characteristic));
        }
    }

    public class Characteristic : ICharacteristic
    {
        /// <summary>
        /// This is the standard Client Characteristic Configuration descriptor, 0x2902 in the
        /// Bluetooth base UUID.
        /// </summary>
        static readonly UUID ClientConfiguration = UUID.FromString("00002902-0000-1000-8000-00805f9b34fb");
        readonly Device _device;
        readonly BluetoothGattCharacteristic _nativeCharacteristic;

        public Characteristic(Device device, BluetoothGattCharacteristic nativeCharacteristic)
        {
            _device = device;
            _nativeCharacteristic = nativeCharacteristic;
        }

        public event EventHandler<CharacteristicReadEventArgs> ValueUpdated = delegate { };

        public byte[] Value
        {
            get { return _nativeCharacteristic.GetValue(); }
        }

        public bool CanUpdate
        {
            // Only the notify property counts here; indicate does not.
            get { return _nativeCharacteristic.Properties.HasFlag(GattProperty.Notify); }
        }

        public void Write(byte[] data)
        {
            _nativeCharacteristic.SetValue(data);
            // Requires a connected device, since Gatt is used directly.
            _device.Gatt.WriteCharacteristic(_nativeCharacteristic);
        }

        public void StartUpdates()
        {
            _device.Gatt.SetCharacteristicNotification(_nativeCharacteristic, true);
            // The peripheral notifies only once its client configuration descriptor says so
            var descriptor = _nativeCharacteristic.GetDescriptor(ClientConfiguration);
            descriptor.SetValue(BluetoothGattDescriptor.EnableNotificationValue.ToArray());
            _device.Gatt.WriteDescriptor(descriptor);
            // Each call adds one more subscription, so calling StartUpdates twice without
            // StopUpdates raises ValueUpdated twice per notification.
            _device.ValueUpdated += Updated;
        }

        public void StopUpdates()
        {
            _device.ValueUpdated -= Updated;
            // This can run after a disconnect: it then only unsubscribes.
            if (_device.Gatt != null)
                _device.Gatt.SetCharacteristicNotification(_nativeCharacteristic, false);
        }

        void Updated(object sender, BluetoothGattCharacteristic characteristic)
        {
            if (characteristic.Uuid.Equals(_nativeCharacteristic.Uuid))
                ValueUpdated(this, new CharacteristicReadEventArgs { Characteristic = this });
        }

        public Task<ICharacteristic> ReadAsync()
        {
            var read = new TaskCompletionSource<ICharacteristic>();
            // The handler is declared first so that the lambda can unsubscribe itself.
            EventHandler<BluetoothGattCharacteristic> h = null;
            h = (sender, characteristic) =>
            {
                if (!characteristic.Uuid.Equals(_nativeCharacteristic.Uuid))
                    return;
                _device.ValueRead -= h;
                read.TrySetResult(this);
            };
            // The handler subscribes before the read starts, so a read callback cannot arrive
            // unheard. There is no timeout: if no callback arrives, the task never completes.
            _device.ValueRead += h;
            // A read that cannot start fails the task at once and removes the handler. Otherwise
            // the first matching read callback completes the task with this characteristic, whose
            // Value then holds what was read.
            if (!_device.Gatt.ReadCharacteristic(_nativeCharacteristic))
            {
                _device.ValueRead -= h;
                read.TrySetException(new Exception("Unable to read the characteristic."));
            }
            return read.Task;
        }
    }
}
