// Stand-in for Robotics.Mobile.Core.Bluetooth.LE (Monkey.Robotics): the BLE interfaces and event args the project uses.
using System;
using System.Threading.Tasks;

namespace Robotics.Mobile.Core.Bluetooth.LE
{
    public interface IAdapter
    {
        event EventHandler<DeviceDiscoveredEventArgs> DeviceDiscovered;
        event EventHandler<DeviceConnectionEventArgs> DeviceConnected;
        event EventHandler<DeviceConnectionEventArgs> DeviceDisconnected;
        event EventHandler ScanTimeoutElapsed;

        bool IsScanning { get; }

        void StartScanningForDevices(Guid serviceUuid);
        void StopScanningForDevices();
        void ConnectToDevice(IDevice device);
        void DisconnectDevice(IDevice device);
    }

    public interface IDevice
    {
        Guid ID { get; }
        string Name { get; }

        Task<IService> GetServiceAsync(Guid id);
    }

    public interface IService
    {
        Task<ICharacteristic> GetCharacteristicAsync(Guid id);
    }

    public interface ICharacteristic
    {
        event EventHandler<CharacteristicReadEventArgs> ValueUpdated;

        byte[] Value { get; }
        bool CanUpdate { get; }

        void Write(byte[] data);
        void StartUpdates();
        void StopUpdates();
        Task<ICharacteristic> ReadAsync();
    }

    public class DeviceDiscoveredEventArgs : EventArgs
    {
        public IDevice Device { get; set; }
    }

    public class DeviceConnectionEventArgs : EventArgs
    {
        public IDevice Device { get; set; }
    }

    public class CharacteristicReadEventArgs : EventArgs
    {
        public ICharacteristic Characteristic { get; set; }
    }
}
