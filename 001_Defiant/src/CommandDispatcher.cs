using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Robotics.Mobile.Core.Bluetooth.LE;
using Xamarin.Forms;

namespace Defiant
{
	public class CommandDispatcher
	{
		/// <summary>
		/// The device given at construction; every command below is addressed to it, and the
		/// connection events in Connect are matched against its ID.
		/// </summary>
		IDevice _device;
		public CommandDispatcher (IDevice device)
		{
			_device = device;
		}

		/// <summary>
		/// Looks up the command characteristic through the light-command service on every call. It
		/// returns null when there is no device or the service is not found, and each write method
		/// below then sends nothing.
		/// </summary>
		async Task <ICharacteristic> GetCommandCharacteristic ()
		{
			if (_device == null)
				return null;

			var service = await _device.GetServiceAsync (Constants.Services.LightCommand);
			if (service == null)
				return null;

			return await service.GetCharacteristicAsync (Constants.Characteristics.Command);
		}

		public LightListener Listener { get; private set; }

		/// <summary>
		/// Turns the adapter's connection events into a task the caller can await. A
		/// DeviceConnected event for this device's ID completes it, a DeviceDisconnected event for
		/// the same ID faults it, and events for other devices are ignored.
		/// </summary>
		public async Task Connect ()
		{
			var adapter = App.GetAdapter ();
			var connected = new TaskCompletionSource<bool> ();
			// TrySetResult and TrySetException do not throw if a later event arrives after the
			// task has already finished.
			EventHandler<DeviceConnectionEventArgs> succeeded = (sender, e) => {
				if (e.Device.ID == _device.ID)
					connected.TrySetResult (true);
			};
			EventHandler<DeviceConnectionEventArgs> failed = (sender, e) => {
				if (e.Device.ID == _device.ID)
					connected.TrySetException (new Exception ("Unable to connect to light."));
			};
			adapter.DeviceConnected += succeeded;
			adapter.DeviceDisconnected += failed;
			// The handlers are removed in finally, so they detach whether the connection succeeds
			// or throws.
			try {
				adapter.ConnectToDevice (_device);
				await connected.Task;
			} finally {
				adapter.DeviceConnected -= succeeded;
				adapter.DeviceDisconnected -= failed;
			}
		}

		/// <summary>
		/// Builds a new listener on the listen characteristic and exposes it through Listener.
		/// </summary>
		public async Task Subscribe ()
		{
			var service = await _device.GetServiceAsync (Constants.Services.LightCommand);
			var characteristic = await service.GetCharacteristicAsync (Constants.Characteristics.Listen);
			Listener = new LightListener (_device);
			await Listener.StartListening (characteristic);
		}

		public async Task Disconnect ()
		{
			var characteristic = await GetCommandCharacteristic ();
			if (characteristic != null) {
				characteristic.Write (Constants.Commands.Disconnect);
			}
		}

		public async Task SetLightOn (bool on)
		{
			var characteristic = await GetCommandCharacteristic ();
			if (characteristic != null) {
				var bytes = on ? Constants.Commands.LightOn : Constants.Commands.LightOff;
				characteristic.Write (bytes);
			}
		}

		public async Task CheckLightConfigured ()
		{
			var characteristic = await GetCommandCharacteristic ();
			if (characteristic != null) {
				characteristic.Write (Constants.Commands.CheckDevice);
			}
		}

		/// <summary>
		/// Works on a copy, so the shared command template is never modified. Up to six password
		/// characters go into bytes 4 to 9, and extra characters are dropped. A null password
		/// leaves the template bytes unchanged. Each char cast to byte keeps only its low 8 bits.
		/// </summary>
		public async Task CheckPassword (string password)
		{
			var characteristic = await GetCommandCharacteristic ();
			if (characteristic != null) {
				var bytes = Constants.Commands.CheckPassword;
				var buffer = new byte [bytes.Length];
				bytes.CopyTo (buffer, 0);
				if (password != null) {
					for (int i = 0; i < Math.Min (password.Length, 6); i++) {
						char ch = password [i];
						buffer [4 + i] = (byte)ch;
					}
				}
				// The checksum is the sum of bytes 2 to 17 modulo 256, stored in byte 18; a sum of
				// 300 stores 44.
				int checkSum = 0;
				for (int i = 2; i <= 17; i++) {
					checkSum += buffer [i];
				}
				buffer [18] = (byte)(checkSum % 256);

				characteristic.Write (buffer);
			}
		}

		public async Task ReadStatus ()
		{
			var characteristic = await GetCommandCharacteristic ();
			if (characteristic != null) {
				characteristic.Write (Constants.Commands.ReadStatus);
			}
		}

		public async Task Restore ()
		{
			var characteristic = await GetCommandCharacteristic ();
			if (characteristic != null) {
				characteristic.Write (Constants.Commands.Restore);
			}
		}

		/// <summary>
		/// Splits the name across two copies of the template, with byte 3 set to 1 or 2 to mark the
		/// packet. Characters 0 to 8 go into bytes 4 to 12 of the first packet and characters 9 to
		/// 17 into the same bytes of the second. For example, a 12-character name fills the first
		/// packet and puts characters 9 to 11 into bytes 4 to 6 of the second. Characters past 18
		/// are dropped.
		/// </summary>
		public async Task SetName (string name)
		{
			var characteristic = await GetCommandCharacteristic ();
			if (characteristic != null) {
				var cmd = Constants.Commands.SetName;
				var buffer1 = new byte [cmd.Length];
				var buffer2 = new byte [cmd.Length];
				cmd.CopyTo (buffer1, 0);
				cmd.CopyTo (buffer2, 0);

				buffer1 [3] = 1;
				buffer2 [3] = 2;

				if (name != null) {
					for (int i = 0; i < Math.Min (name.Length, 18); i++) {
						char ch = name [i];
						if (i < 9)
							buffer1 [4 + i] = (byte)ch;
						else
							buffer2 [4 + i - 9] = (byte)ch;
					}
				}
				// Each packet gets its own checksum, the sum of bytes 2 to 12 modulo 256, stored
				// in byte 13.
				int checkSum1 = 0;
				int checkSum2 = 0;
				for (int i = 2; i <= 12; i++) {
					checkSum1 += buffer1 [i];
					checkSum2 += buffer2 [i];
				}
				buffer1 [13] = (byte)(checkSum1 % 256);
				buffer2 [13] = (byte)(checkSum2 % 256);

				characteristic.Write (buffer1);
				// The first packet is always written before the second.
				if (Device.OS == TargetPlatform.Android) {
					await Task.Delay (100);
				}
				characteristic.Write (buffer2);
			}
		}
			
		/// <summary>
		/// Uses the same layout and checksum as CheckPassword, built on the SetPassword template.
		/// </summary>
		public async Task SetPassword (string password)
		{
			var characteristic = await GetCommandCharacteristic ();
			if (characteristic != null) {
				var cmd = Constants.Commands.SetPassword;
				var buffer = new byte [cmd.Length];
				cmd.CopyTo (buffer, 0);

				if (password != null) {
					for (int i = 0; i < Math.Min (password.Length, 6); i++) {
						char ch = password [i];
						buffer [4 + i] = (byte)ch;
					}
				}
				int checkSum = 0;
				for (int i = 2; i <= 17; i++) {
					checkSum += buffer [i];
				}
				buffer [18] = (byte)(checkSum % 256);

				characteristic.Write (buffer);
			}
		}

		public async Task Save ()
		{
			var characteristic = await GetCommandCharacteristic ();
			if (characteristic != null) {
				characteristic.Write (Constants.Commands.Save);
			}
		}

		public async Task Discard ()
		{
			var characteristic = await GetCommandCharacteristic ();
			if (characteristic != null) {
				characteristic.Write (Constants.Commands.Discard);
			}
		}

		/// <summary>
		/// Type and value are truncated to their low 8 bits. Byte 5 holds 4 + type + value, also
		/// truncated: type 2 with value 100 gives 106, and value 300 stores 44 in byte 4 and 50 in
		/// byte 5.
		/// </summary>
		public async Task SetValue (int type, int value)
		{
			var characteristic = await GetCommandCharacteristic ();
			if (characteristic != null) {
				var cmd = Constants.Commands.SetValue;
				var buffer = new byte [cmd.Length];
				cmd.CopyTo (buffer, 0);
				buffer [3] = (byte)type;
				buffer [4] = (byte)value;
				buffer [5] = (byte)(4 + type + value);
				characteristic.Write (buffer);
			}
		}
	}
}
