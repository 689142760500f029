// Stand-in for the scanner driver library datalogic.pdc of the Windows CE handheld, which can't be
// had here: only what datalogic.datacapture calls, working on the engine that Handheld.cs plays.
using System;
using System.Text;
using System.Threading;

namespace datalogic.pdc
{
	/// <summary>
	/// What the engine reports to the listeners of a scanner.
	/// </summary>
	public enum DLScannerEvent
	{
		SCAN_SUCCESS,
		SCAN_ENABLED,
		SCAN_TIMEOUT,
		SCAN_DISABLED
	}

	public delegate void DLScannerListener(DLScannerEvent scannerEvent, DLScanner sender);

	/// <summary>
	/// Thrown by DLScannerSetup for a parameter id the engine does not define.
	/// </summary>
	public class DLScannerSetupException : Exception
	{
		public DLScannerSetupException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// The reader families whose parameter ids ScannerEngine knows.
	/// </summary>
	public enum ReaderTypeProductionID
	{
		CCD_SE12000_SE10_READER_ID = 1,
		IMAGER_SE44_READER_ID = 2,
		BBCR_SE44_READER_ID = 3
	}

	/// <summary>
	/// Symbologies, in the order of AIM_IDENTIFIERS and NAMES of DLScanner.
	/// </summary>
	public enum BARCODE_Identifier
	{
		EAN13,
		EAN8,
		UPCA,
		CODE39,
		CODE128
	}

	public class SCAN_Parameters
	{
		public const uint SCAN_PARAM_TIMEOUT = 0x101;
		public const uint SCAN_PARAM_KEYBOARD_EMULATION = 0x102;
		public const uint SCAN_PARAM_SCAN_ALWAYS_ENABLED = 0x103;
		public const uint SCAN_PARAM_SOFT_TRIGGER = 0x104;
	}

	public class BCD_Parameters
	{
		public const uint BCD_PARAM_PREAMBLE_STRING = 0x201;
		public const uint BCD_PARAM_POSTAMBLE_STRING = 0x202;
	}

	public class IMAGER_Parameters
	{
		public const uint IMAGER_PARAM_PREAMBLE_STRING = 0x301;
		public const uint IMAGER_PARAM_POSTAMBLE_STRING = 0x302;
	}

	public class BBCR_Parameters
	{
		public const uint BBCR_PARAM_PREAMBLE_STRING = 0x401;
		public const uint BBCR_PARAM_POSTAMBLE_STRING = 0x402;
	}

	/// <summary>
	/// Reads and writes the engine's parameter table; numbers and strings are kept apart.
	/// </summary>
	public class DLScannerSetup
	{
		public uint getParameter(uint id)
		{
			check(Handheld.numbers.ContainsKey(id), id);
			return (uint)Handheld.numbers[id];
		}

		public void setParameter(uint id, uint value)
		{
			check(Handheld.numbers.ContainsKey(id), id);
			Handheld.numbers[id] = value;
		}

		public string getParameterString(uint id)
		{
			check(Handheld.strings.ContainsKey(id), id);
			return (string)Handheld.strings[id];
		}

		public void setParameterString(uint id, string value)
		{
			check(Handheld.strings.ContainsKey(id), id);
			Handheld.strings[id] = value;
		}

		public ReaderTypeProductionID GetCurrentReaderType()
		{
			return Handheld.readerType;
		}

		private static void check(bool defined, uint id)
		{
			if (!defined)
				throw new DLScannerSetupException("Parameter " + id + " is not defined");
		}
	}

	/// <summary>
	/// One scanner on the engine: enable, soft trigger, and the last label read.
	/// </summary>
	public class DLScanner
	{
		/// <summary>
		/// Symbology identifiers of ISO/IEC 15424, by BARCODE_Identifier.
		/// </summary>
		private static readonly string[] AIM_IDENTIFIERS = new string[]{"]E0", "]E4", "]E0", "]A0", "]C0"};
		private static readonly string[] NAMES = new string[]{"EAN-13", "EAN-8", "UPC-A", "Code 39", "Code 128"};

		private DLScannerListener listeners;
		private Timer beam;
		private string data;
		private BARCODE_Identifier type;

		public DLScannerListener Listeners
		{
			get { return listeners; }
			set { listeners = value; }
		}

		/// <returns>True if this scanner now holds the engine; false while another one does</returns>
		public bool init()
		{
			if (Handheld.owner != null && Handheld.owner != this)
				return false;
			Handheld.owner = this;
			return true;
		}

		public void deinit()
		{
			if (Handheld.owner == this)
				Handheld.owner = null;
		}

		public bool isScanEnabled()
		{
			return Handheld.enabled;
		}

		public void scanEnable()
		{
			Handheld.enabled = true;
			notify(DLScannerEvent.SCAN_ENABLED);
		}

		public void scanDisable()
		{
			releaseSoftTrigger();
			Handheld.enabled = false;
			notify(DLScannerEvent.SCAN_DISABLED);
		}

		/// <summary>
		/// Reads the next label in front of the window at once; with none, the beam stays on
		/// until the engine's timeout passes or the trigger is released.
		/// </summary>
		public void pressSoftTrigger()
		{
			if (!Handheld.enabled)
				return;
			lock (this)
			{
				if (Handheld.labels.Count == 0)
				{
					if (beam == null)
					{
						beam = new Timer(new TimerCallback(timedOut));
						beam.Change((uint)Handheld.numbers[SCAN_Parameters.SCAN_PARAM_TIMEOUT], Timeout.Infinite);
					}
					return;
				}
				object[] label = (object[])Handheld.labels.Dequeue();
				data = (string)label[0];
				type = (BARCODE_Identifier)label[1];
			}
			notify(DLScannerEvent.SCAN_SUCCESS);
		}

		public void releaseSoftTrigger()
		{
			lock (this)
			{
				if (beam != null)
					beam.Dispose();
				beam = null;
			}
		}

		private void timedOut(object timer)
		{
			lock (this)
			{
				// A beam released, or released and pressed again, is no longer this timer.
				if (timer != beam)
					return;
				beam.Dispose();
				beam = null;
			}
			notify(DLScannerEvent.SCAN_TIMEOUT);
		}

		private void notify(DLScannerEvent scannerEvent)
		{
			DLScannerListener fire = listeners;
			if (fire != null)
				fire(scannerEvent, this);
		}

		public string BarcodeDataAsText
		{
			get { return data; }
		}

		public byte[] BarcodeDataAsByteArray
		{
			get { return Encoding.ASCII.GetBytes(data); }
		}

		public BARCODE_Identifier BarcodeTypeAsIdentifier
		{
			get { return type; }
		}

		public string BarcodeTypeAsAIMIdentifier
		{
			get { return AIM_IDENTIFIERS[(int)type]; }
		}

		public string BarcodeTypeAsText
		{
			get { return NAMES[(int)type]; }
		}
	}
}
