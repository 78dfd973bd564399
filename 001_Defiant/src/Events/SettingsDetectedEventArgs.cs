/*
 * Carries the detected light settings as raw integers, which the settings page loads into its
 * controls.
 */
using System;

namespace Defiant.Events
{
	public class SettingsDetectedEventArgs : EventArgs
	{

		public SettingsDetectedEventArgs() { }
		public int OnTime { get; set; }
		public int FullOnLevel { get; set; }
		public int Sensitivity { get; set; }
		public int DualLevel { get; set; }
		public int DualBriteTime { get; set; }
	}
}
