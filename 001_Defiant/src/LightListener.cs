/*
 * Decodes notification bytes from one light device and turns them into typed events.
 * StartListening attaches a shared handler to a characteristic and starts its updates. Each
 * incoming value is dispatched on value[1] (message group) and value[2] (subtype) to a decoder
 * that reads fixed byte positions and raises the matching event. Dispose must come last: it clears
 * every subscriber and stops the characteristics that started.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Robotics.Mobile.Core.Bluetooth.LE;
using Defiant.Events;

namespace Defiant
{
	public class LightListener : IDisposable
	{
		/// <summary>
		/// Holds only characteristics whose StartUpdates call returned without throwing, so Dispose
		/// stops just those.
		/// </summary>
		private readonly IList<ICharacteristic> _updatingCharacteristics;
		private readonly IDevice _device;

		private IService _lightService;

		public LightListener (IDevice device)
		{
			if (device == null)
				throw new ArgumentNullException ("device");
			_device = device;
			_updatingCharacteristics = new List<ICharacteristic> ();
		}

		public event EventHandler<LightToggledEventArgs> LightToggled;
		/// <summary>
		/// LightToggled and SettingsDetected start as null, and Dispose sets every event to null.
		/// These null checks therefore keep a late notification from throwing.
		/// </summary>
		private void OnLightToggled(LightToggledEventArgs args) {
			if (LightToggled != null)
				LightToggled (this, args);
		}

		public event EventHandler<LightConfigurationDetectedEventArgs> ConfigurationDetected = delegate { };
		private void OnConfigurationDetected(LightConfigurationDetectedEventArgs args) {
			if (ConfigurationDetected != null)
				ConfigurationDetected (this, args);
		}

		public event EventHandler<PasswordCheckedEventArgs> PasswordChecked = delegate { };
		private void OnPasswordChecked(PasswordCheckedEventArgs args) {
			if (PasswordChecked != null)
				PasswordChecked (this, args);
		}

		public event EventHandler Restored = delegate { };
		private void OnRestored(EventArgs args) {
			if (Restored != null)
				Restored (this, args);
		}

		public delegate void SettingsDetectedEvent(object sender, SettingsDetectedEventArgs args);

		public event SettingsDetectedEvent SettingsDetected;
		private void OnSettingsDetected(SettingsDetectedEventArgs args) {
			if (SettingsDetected != null)
				SettingsDetected (this, args);
		}

		/// <summary>
		/// Returns true only when the characteristic supports updates and StartUpdates does not
		/// throw. The handler is attached before starting so updates that arrive at once are not
		/// lost. On failure it is detached again, leaving no subscription behind.
		/// </summary>
		public async Task<bool> StartListening (ICharacteristic characteristic)
		{
			// Runs on every call, even when the characteristic cannot update.
			_lightService = await _device.GetServiceAsync (Constants.Services.LightCommand);
			if (characteristic.CanUpdate) {
				characteristic.ValueUpdated += CharacteristicValueUpdated;
				try {
					characteristic.StartUpdates ();
					_updatingCharacteristics.Add (characteristic);
					await Task.Delay (100);

					return true;
				} catch (Exception) {
					characteristic.ValueUpdated -= CharacteristicValueUpdated;
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// The characteristic stays in _updatingCharacteristics, so Dispose calls this again for
		/// it.
		/// </summary>
		public void StopListening(ICharacteristic characteristic) {
			characteristic.StopUpdates ();
			characteristic.ValueUpdated -= CharacteristicValueUpdated;
		}

		/// <summary>
		/// For example, the bytes [x, 0x02, 0x02, x, 0x02] reach DeterminePasswordCorrect, where
		/// bit 1 of byte 4 is set, so IsCorrect is true. Groups not listed here, and group 0x03,
		/// raise nothing.
		/// </summary>
		private void CharacteristicValueUpdated (object sender, CharacteristicReadEventArgs args) {
			var value = args.Characteristic.Value;

			switch (value [1]) {
			case 0x02: // Authentication Messages
				switch (value [2]) {
				case 0x01: // Configuration State
					DetermineLightConfigured (value);
					break;
				case 0x02: // Password Entered
					DeterminePasswordCorrect (value);
					break;
				case 0x07: // Reset to Default
					OnRestored (EventArgs.Empty);
					break;
				default:
					break;
				}
				break;
			case 0x03:
				break;
			case 0x07: // Device Controls
				// Every Device Controls message updates the on state first, whatever its subtype.
				// Settings messages are then also parsed.
				DetermineLightOn (value);
				switch (value [2]) {
				case 0x03: // LightSettings
					ParseSettings (value);
					break;
				}
				break;
			}
		}

		/// <summary>
		/// Needs at least 9 bytes. Any nonzero byte 8 means on: 0x01 gives true and 0x00 gives
		/// false. Shorter messages raise no event.
		/// </summary>
		private void DetermineLightOn(byte[] value) {
			if (value.Length > 8) {
				var statusValue = value [8];
				var isOn = Convert.ToBoolean (statusValue);

				var args = new LightToggledEventArgs () {
					Device = _device,
					IsOn = isOn
				};
				OnLightToggled (args);
			}
		}

		/// <summary>
		/// Only bit 0 of byte 4 counts: 0x03 gives configured, 0x02 gives not configured.
		/// </summary>
		private void DetermineLightConfigured(byte[] value) {
			if (value.Length >= 5) {
				var configuredValue = value [4];
				var isConfigured = Convert.ToBoolean (configuredValue & 1);

				var args = new LightConfigurationDetectedEventArgs () {
					Device = _device,
					IsConfigured = isConfigured
				};
				OnConfigurationDetected (args);
			}
		}

		/// <summary>
		/// Reads the same byte 4 as DetermineLightConfigured but masks bit 1: 0x02 or 0x03 gives
		/// correct, 0x01 gives incorrect.
		/// </summary>
		private void DeterminePasswordCorrect(byte[] value) {
			if (value.Length >= 5) {
				var correctValue = value [4];
				var isCorrect = Convert.ToBoolean (correctValue & 2);

				var args = new PasswordCheckedEventArgs () {
					Device = _device,
					IsCorrect = isCorrect
				};

				OnPasswordChecked (args);
			}
		}

		/// <summary>
		/// Byte order is sensitivity at 3, on time at 4, full-on level at 5, dual level at 6 and
		/// dual brite time at 7. This reads up to index 7.
		/// </summary>
		private void ParseSettings (byte[] value) {
			var onTime = value [4];
			var fullOnLevel = value [5];
			var sensitivity = value [3];
			var dualLevel = value [6];
			var dualBriteTime = value [7];

			var args = new SettingsDetectedEventArgs () {
				OnTime = onTime,
				FullOnLevel = fullOnLevel,
				Sensitivity = sensitivity,
				DualLevel = dualLevel,
				DualBriteTime = dualBriteTime
			};

			OnSettingsDetected (args);
		}

		/// <summary>
		/// Subscribers are cleared before updates stop, so no event reaches a caller during
		/// teardown.
		/// </summary>
		public void Dispose()
		{
			LightToggled = null;
			ConfigurationDetected = null;
			PasswordChecked = null;
			Restored = null;
			SettingsDetected = null;
			foreach (var characteristic in _updatingCharacteristics)
				StopListening(characteristic);
		}
	}
}
