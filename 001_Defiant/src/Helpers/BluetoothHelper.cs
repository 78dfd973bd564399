/*
 * Flips a Bluetooth LE light by reading a characteristic's current value and writing the opposite
 * command back to it. It also holds private helpers that convert a string to and from the raw
 * bytes of its UTF-16 chars.
 */
using Defiant.Resources;
using Robotics.Mobile.Core.Bluetooth.LE;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Defiant
{
    public class BluetoothHelper
    {
        public BluetoothHelper()
        {
        }

        // This function converts a string into a byte array
        private static byte[] GetBytes(string str)
        {
            // Two bytes per char, so "ab" becomes 4 bytes.
            byte[] bytes = new byte[str.Length * sizeof(char)];
            System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        private static string GetString(byte[] bytes)
        {
            // Two bytes make one char, so 4 bytes yield 2 chars.
            char[] chars = new char[bytes.Length / sizeof(char)];
            System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }

        /// <summary>
        /// Toggles a light on or off.
        /// </summary>
        /// <param name="iDev"></param>
        public async Task<bool> ToggleLight(IDevice iDev, ICharacteristic iChar)
        {
            try
            {
                var getChar = await iChar.ReadAsync();
                // Only an exact match with LightOn leads to writing LightOff; LightOff or any
                // other value writes LightOn.
                byte[] toggleValue = getChar.Value.SequenceEqual(Constants.Commands.LightOn) ? Constants.Commands.LightOff : Constants.Commands.LightOn;
                // Write is not awaited, so true means only that no exception was thrown.
                iChar.Write(toggleValue);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
