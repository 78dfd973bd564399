/*
 * Scans for Bluetooth LE lights that advertise a given service, reports each find with whether the
 * light is on, and opens and closes GATT connections to them for the IAdapter contract. A scan
 * stops itself after ten seconds and raises ScanTimeoutElapsed, unless a newer scan or a
 * StopScanningForDevices call came first. ConnectToDevice stores the new BluetoothGatt on the
 * Device. The nested callback then discovers services and raises DeviceConnected only when
 * discovery succeeds. On any other state it closes the connection, clears the Device's Gatt and
 * raises DeviceDisconnected. Notifications and reads are passed to the Device, which raises them
 * to its Characteristic objects.
 */
using System;
using System.Threading.Tasks;
using Android.Bluetooth;
using Java.Util;
using Robotics.Mobile.Core.Bluetooth.LE;
using Xamarin.Forms;

namespace Defiant.Droid.Implementation.LE
{
    public class Adapter : Java.Lang.Object, IAdapter, BluetoothAdapter.ILeScanCallback
    {
        static readonly TimeSpan ScanTime = TimeSpan.FromSeconds(10);
        readonly BluetoothAdapter _adapter = BluetoothAdapter.DefaultAdapter;
        /// <summary>
        /// Counts scans started, so that a timer from an earlier scan can tell it was superseded.
        /// </summary>
        int _scan;

        public event EventHandler<DeviceDiscoveredEventArgs> DeviceDiscovered = delegate { };
        public event EventHandler<DeviceConnectionEventArgs> DeviceConnected = delegate { };
        public event EventHandler<DeviceConnectionEventArgs> DeviceDisconnected = delegate { };
        public event EventHandler ScanTimeoutElapsed = delegate { };

        public bool IsScanning { get; private set; }

        public async void StartScanningForDevices(Guid serviceUuid)
        {
            var scan = ++_scan;
            IsScanning = true;
            _adapter.StartLeScan(new[] { UUID.FromString(serviceUuid.ToString()) }, this);
            await Task.Delay(ScanTime);
            // Example: scan 1 starts, and scan 2 starts within ten seconds; when scan 1's delay
            // ends, 1 != 2, so only scan 2's timer stops scanning and raises the timeout.
            if (!IsScanning || scan != _scan)
                return;
            StopScanningForDevices();
            ScanTimeoutElapsed(this, EventArgs.Empty);
        }

        public void StopScanningForDevices()
        {
            IsScanning = false;
            _adapter.StopLeScan(this);
        }

        public void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord)
        {
            DeviceDiscovered(this, new LightDiscoveredEventArgs { Device = new Device(device), IsOn = IsOn(scanRecord) });
        }

        // The light's manufacturer-specific data (advertising type 0xff) ends with 1 when it is on.
        static bool IsOn(byte[] scanRecord)
        {
            var isOn = false;
            // Walks the advertising structures: each is a length byte L, a type byte and L-1 data
            // bytes, so the next one starts at i + L + 1. A zero length, or no room for a type
            // byte, ends the walk.
            for (var i = 0; i + 1 < scanRecord.Length && scanRecord[i] > 0; i += scanRecord[i] + 1)
            {
                if (scanRecord[i + 1] == 0xff)
                    isOn = scanRecord[i + scanRecord[i]] == 1;
            }
            return isOn;
        }

        public void ConnectToDevice(IDevice device)
        {
            // The device must be a Device made by this adapter's scan; any other IDevice makes the
            // cast throw InvalidCastException.
            var light = (Device)device;
            light.Gatt = light.NativeDevice.ConnectGatt(Forms.Context, false, new GattCallback(this, light));
        }

        public void DisconnectDevice(IDevice device)
        {
            var light = device as Device;
            if (light == null || light.Gatt == null)
                return;
            light.Gatt.Disconnect();
            light.Gatt.Close();
            light.Gatt = null;
        }

        class GattCallback : BluetoothGattCallback
        {
            readonly Adapter _adapter;
            readonly Device _device;

            public GattCallback(Adapter adapter, Device device)
            {
                _adapter = adapter;
                _device = device;
            }

            /// <summary>
            /// Every state other than Connected, including a failed connection attempt, is handled
            /// as a disconnection.
            /// </summary>
            public override void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
            {
                if (newState == ProfileState.Connected)
                {
                    gatt.DiscoverServices();
                    return;
                }
                gatt.Close();
                // The Device may already hold a newer Gatt from a later ConnectToDevice, so only
                // this connection's own Gatt is cleared.
                if (_device.Gatt == gatt)
                    _device.Gatt = null;
                _adapter.DeviceDisconnected(_adapter, new DeviceConnectionEventArgs { Device = _device });
            }

            public override void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
            {
                // Disconnecting leads to OnConnectionStateChange, which closes the connection and
                // raises DeviceDisconnected.
                if (status != GattStatus.Success)
                {
                    gatt.Disconnect();
                    return;
                }
                _adapter.DeviceConnected(_adapter, new DeviceConnectionEventArgs { Device = _device });
            }

            public override void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
            {
                _device.OnValueUpdated(characteristic);
            }

            public override void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
            {
                _device.OnValueRead(characteristic);
            }
        }
    }
}
