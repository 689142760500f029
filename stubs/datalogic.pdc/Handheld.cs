// Stand-in for the Windows CE handheld itself, host side: the tests and the example power it on
// and off and hold labels in front of its window. The library never calls this class.
using System;
using System.Collections;
using System.Reflection;

namespace datalogic.pdc
{
	/// <summary>
	/// The handheld and its one scanner engine, shared by the whole process.
	/// </summary>
	public static class Handheld
	{
		internal static ReaderTypeProductionID readerType;
		internal static Hashtable numbers = new Hashtable();
		internal static Hashtable strings = new Hashtable();
		internal static Queue labels = new Queue();
		internal static bool enabled;
		internal static DLScanner owner;

		private static OperatingSystem desktop;

		/// <summary>
		/// Makes the process report Windows CE and starts the engine afresh with its defaults.
		/// </summary>
		public static void PowerOn(ReaderTypeProductionID type)
		{
			if (desktop == null)
				desktop = Environment.OSVersion;
			setOs(new OperatingSystem(PlatformID.WinCE, new Version(5, 0)));

			readerType = type;
			numbers.Clear();
			numbers[SCAN_Parameters.SCAN_PARAM_TIMEOUT] = 5000u;
			numbers[SCAN_Parameters.SCAN_PARAM_KEYBOARD_EMULATION] = 0u;
			numbers[SCAN_Parameters.SCAN_PARAM_SCAN_ALWAYS_ENABLED] = 0u;
			numbers[SCAN_Parameters.SCAN_PARAM_SOFT_TRIGGER] = 0u;
			strings.Clear();
			foreach (uint id in new uint[]{BCD_Parameters.BCD_PARAM_PREAMBLE_STRING, BCD_Parameters.BCD_PARAM_POSTAMBLE_STRING,
				IMAGER_Parameters.IMAGER_PARAM_PREAMBLE_STRING, IMAGER_Parameters.IMAGER_PARAM_POSTAMBLE_STRING,
				BBCR_Parameters.BBCR_PARAM_PREAMBLE_STRING, BBCR_Parameters.BBCR_PARAM_POSTAMBLE_STRING})
				strings[id] = "";
			labels.Clear();
			enabled = false;
			owner = null;
		}

		/// <summary>
		/// Gives the process its real OS back, so the library is in design mode again.
		/// </summary>
		public static void PowerOff()
		{
			if (desktop != null)
				setOs(desktop);
		}

		/// <summary>
		/// Holds a label in front of the window; the next trigger press reads it.
		/// </summary>
		public static void Present(string data, BARCODE_Identifier type)
		{
			labels.Enqueue(new object[]{data, type});
		}

		private static void setOs(OperatingSystem os)
		{
			// Mono keeps Environment.OSVersion in this private static field.
			typeof(Environment).GetField("os", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, os);
		}
	}
}
