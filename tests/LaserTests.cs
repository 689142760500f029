/*
 * xUnit tests that drive a Laser against the handheld engine and check events, parameters, trigger
 * reads, timeouts, configuration and engine ownership. Each test gets a new class instance, so the
 * constructor powers the handheld on afresh. That clears the parameter tables, the queued labels
 * and the engine owner. A few tests power on again with another reader type, or power off to reach
 * the design-time path.
 */
using System;
using System.IO;
using System.Threading;
using datalogic.datacapture;
using datalogic.pdc;
using Xunit;

// The handheld's OS and engine are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
	/// <summary>
	/// The jobs of the library, through a Laser as an application on the handheld uses it.
	/// </summary>
	public class LaserTests
	{
		private Laser laser;

		public LaserTests()
		{
			Handheld.PowerOn(ReaderTypeProductionID.CCD_SE12000_SE10_READER_ID);
			laser = new Laser();
		}

		/// <summary>
		/// Asserts that the read succeeded, so a failed read fails the test instead of yielding 0.
		/// </summary>
		private uint parameter(uint id)
		{
			uint value = 0;
			Assert.True(laser.GetParameter(id, ref value));
			return value;
		}

		[Fact]
		public void StartGivesTheScannerAndAbout()
		{
			Assert.NotNull(laser.DLScanner);
			Assert.Equal("Laser3.0.2", laser.About);
		}

		[Fact]
		public void EnableAndDisableWriteBothParametersAndRaiseTheEngineEvents()
		{
			int started = 0, stopped = 0;
			laser.EngineStartedEvent += delegate { started++; };
			laser.EngineStoppedEvent += delegate { stopped++; };

			laser.ScannerEnabled = true;
			Assert.True(laser.ScannerEnabled);
			// Enabling is expected to set both SCAN_ALWAYS_ENABLED and SOFT_TRIGGER to 1, and
			// disabling to set both back to 0.
			Assert.Equal(1u, parameter(SCAN_Parameters.SCAN_PARAM_SCAN_ALWAYS_ENABLED));
			Assert.Equal(1u, parameter(SCAN_Parameters.SCAN_PARAM_SOFT_TRIGGER));
			Assert.Equal(1, started);

			laser.ScannerEnabled = false;
			Assert.False(laser.ScannerEnabled);
			Assert.Equal(0u, parameter(SCAN_Parameters.SCAN_PARAM_SCAN_ALWAYS_ENABLED));
			Assert.Equal(0u, parameter(SCAN_Parameters.SCAN_PARAM_SOFT_TRIGGER));
			Assert.Equal(1, stopped);
		}

		[Fact]
		public void PressTriggerReadsThePresentedLabel()
		{
			ScannerEngine read = null;
			laser.GoodReadEvent += delegate(ScannerEngine sender) { read = sender; };
			laser.ScannerEnabled = true;
			Handheld.Present("ABC-123", BARCODE_Identifier.CODE128);

			laser.PressTrigger();

			Assert.Same(laser, read);
			Assert.Equal("ABC-123", laser.BarcodeDataAsText);
			// These are the ASCII codes of "ABC-123", one byte per character.
			Assert.Equal(new byte[]{65, 66, 67, 45, 49, 50, 51}, laser.BarcodeDataAsByteArray);
			Assert.Equal(BARCODE_Identifier.CODE128, laser.BarcodeTypeAsIdentifier);
			// CODE128 is index 4 in AIM_IDENTIFIERS and NAMES, giving "]C0" and "Code 128".
			Assert.Equal("]C0", laser.BarcodeTypeAsAIMIdentifier);
			Assert.Equal("Code 128", laser.BarcodeTypeAsText);
		}

		[Fact]
		public void PressTriggerWithNoLabelTimesOutUnlessReleased()
		{
			ManualResetEvent timedOut = new ManualResetEvent(false);
			laser.EngineTimeoutEvent += delegate { timedOut.Set(); };
			// 500 ms is the lowest value the range test accepts, which keeps the wait short.
			laser.ScanTimeout = 500;
			laser.ScannerEnabled = true;

			laser.PressTrigger();
			laser.ReleaseTrigger();
			// The release disposes the 500 ms beam timer before it fires, so no timeout may come
			// within 1500 ms.
			Assert.False(timedOut.WaitOne(1500));

			// With the queue still empty, this press starts a new 500 ms beam; the 5000 ms wait
			// leaves room for timer delay.
			laser.PressTrigger();
			Assert.True(timedOut.WaitOne(5000));
		}

		[Fact]
		public void ScanTimeoutKeepsThePreviousValueOutOfRange()
		{
			laser.ScanTimeout = 500;
			Assert.Equal(500, laser.ScanTimeout);
			laser.ScanTimeout = 10000;
			Assert.Equal(10000, laser.ScanTimeout);
			// 499 and 10001 fall just outside 500..10000, so both are expected to leave 10000 in
			// place.
			laser.ScanTimeout = 499;
			Assert.Equal(10000, laser.ScanTimeout);
			laser.ScanTimeout = 10001;
			Assert.Equal(10000, laser.ScanTimeout);
		}

		[Fact]
		public void RawParametersAndFailureLeavesTheValueUntouched()
		{
			Assert.True(laser.SetParameter(SCAN_Parameters.SCAN_PARAM_TIMEOUT, 1234));
			Assert.Equal(1234u, parameter(SCAN_Parameters.SCAN_PARAM_TIMEOUT));
			Assert.True(laser.SetParameterString(BCD_Parameters.BCD_PARAM_PREAMBLE_STRING, "pre"));
			string text = null;
			Assert.True(laser.GetParameterString(BCD_Parameters.BCD_PARAM_PREAMBLE_STRING, ref text));
			Assert.Equal("pre", text);

			uint value = 7;
			text = "kept";
			// Each call fails a different way: an unknown id, a string write to a number id, a
			// number read of a string id, and an unknown id again. The setup throws for an id
			// missing from the matching table, and Laser is expected to return false.
			Assert.False(laser.SetParameter(9999, 1));
			Assert.False(laser.SetParameterString(SCAN_Parameters.SCAN_PARAM_TIMEOUT, "x"));
			Assert.False(laser.GetParameter(BCD_Parameters.BCD_PARAM_PREAMBLE_STRING, ref value));
			Assert.False(laser.GetParameterString(9999, ref text));
			// The ref arguments must keep the values they held before the failed reads.
			Assert.Equal(7u, value);
			Assert.Equal("kept", text);
		}

		[Fact]
		public void KeyboardEmulationByBothNames()
		{
			Assert.True(laser.EnableKeyboardEmulation(true));
			Assert.Equal(1u, parameter(SCAN_Parameters.SCAN_PARAM_KEYBOARD_EMULATION));
			// The second method name is expected to write the same parameter.
			Assert.True(laser.EnableKeyboarEmulation(false));
			Assert.Equal(0u, parameter(SCAN_Parameters.SCAN_PARAM_KEYBOARD_EMULATION));
		}

		[Fact]
		public void PreambleAndPostambleGoToTheReaderFamilysParameter()
		{
			ReaderTypeProductionID[] types = {ReaderTypeProductionID.CCD_SE12000_SE10_READER_ID,
				ReaderTypeProductionID.IMAGER_SE44_READER_ID, ReaderTypeProductionID.BBCR_SE44_READER_ID};
			uint[,] ids = {{BCD_Parameters.BCD_PARAM_PREAMBLE_STRING, BCD_Parameters.BCD_PARAM_POSTAMBLE_STRING},
				{IMAGER_Parameters.IMAGER_PARAM_PREAMBLE_STRING, IMAGER_Parameters.IMAGER_PARAM_POSTAMBLE_STRING},
				{BBCR_Parameters.BBCR_PARAM_PREAMBLE_STRING, BBCR_Parameters.BBCR_PARAM_POSTAMBLE_STRING}};
			// Each reader family gets a fresh engine and Laser. Checking "<>" confirms that both
			// strings reached that family's pair and in the right order.
			for (int i = 0; i < types.Length; i++)
			{
				Handheld.PowerOn(types[i]);
				laser = new Laser();
				Assert.True(laser.SetPreambleString("<"));
				Assert.True(laser.SetPostambleString(">"));
				string pre = null, post = null;
				laser.GetParameterString(ids[i, 0], ref pre);
				laser.GetParameterString(ids[i, 1], ref post);
				Assert.Equal("<>", pre + post);
			}

			// 99 names no reader family, so there is no preamble parameter to write.
			Handheld.PowerOn((ReaderTypeProductionID)99);
			laser = new Laser();
			Assert.False(laser.SetPreambleString("<"));
			Assert.False(laser.SetPostambleString(">"));
		}

		[Fact]
		public void GetCurrentReaderTypeIsTheHandhelds()
		{
			Handheld.PowerOn(ReaderTypeProductionID.IMAGER_SE44_READER_ID);
			Assert.Equal(ReaderTypeProductionID.IMAGER_SE44_READER_ID, new Laser().GetCurrentReaderType());
		}

		[Fact]
		public void ConfigurationIsAppliedOnlyWhenAskedAndWhole()
		{
			// The first parameter sits in a nested FOLDER. It is followed by one with the id
			// "bad", one with strChecked='False', and a STRING parameter.
			string xml = string.Format("<ROOT><FOLDER><FOLDER><P strId='{0}' strValueNum='2500'/></FOLDER>"
				+ "<P strId='bad' strValueNum='1'/><P strId='{1}' strValueNum='1' strChecked='False'/>"
				+ "<P strId='{2}' strParType='STRING' strValue='pre'/></FOLDER></ROOT>",
				SCAN_Parameters.SCAN_PARAM_TIMEOUT, SCAN_Parameters.SCAN_PARAM_KEYBOARD_EMULATION, BCD_Parameters.BCD_PARAM_PREAMBLE_STRING);

			laser.Configuration = xml;
			// Without ApplyDesignTimeConfiguration the text is not kept and the 5000 ms default
			// stays.
			Assert.Equal("", laser.Configuration);
			Assert.Equal(5000, laser.ScanTimeout);

			laser.ApplyDesignTimeConfiguration = true;
			laser.Configuration = xml;
			Assert.Equal(xml, laser.Configuration);
			Assert.Equal(2500, laser.ScanTimeout);
			// The keyboard emulation parameter, with strChecked='False', is expected to stay 0.
			Assert.Equal(0u, parameter(SCAN_Parameters.SCAN_PARAM_KEYBOARD_EMULATION));
			string pre = null;
			laser.GetParameterString(BCD_Parameters.BCD_PARAM_PREAMBLE_STRING, ref pre);
			Assert.Equal("pre", pre);

			// A configuration that fails to apply must throw and leave the previous accepted text
			// in place.
			Assert.ThrowsAny<Exception>(delegate { laser.Configuration = "<ROOT><P strId='1'/></ROOT>"; });
			Assert.Equal(xml, laser.Configuration);
		}

		[Fact]
		public void InitGivesTheEngineToOneLaserAtATime()
		{
			// Engine ownership is process-wide: the first Init takes it, and DeInit hands it back
			// for the other Laser.
			Laser other = new Laser();
			Assert.True(laser.Init());
			Assert.False(other.Init());
			laser.DeInit();
			Assert.True(other.Init());
		}

		[Fact]
		public void DesignerGetsTheToolsDefaultConfiguration()
		{
			// The host installs the tool where ScannerEngine looks for it; on Mono under Linux
			// that path is one file name in the working directory.
			File.Copy(typeof(Mobile.ScanConfig).Assembly.Location,
				"C:\\Program Files\\Datalogic\\Datalogic Mobile Developer Assistant\\ScanConfig.dll", true);
			Mobile.ScanConfig tool = new Mobile.ScanConfig();
			tool.init("SE1200", null);
			// Gives back the real OS, so the next Laser takes the designer path and asks the tool
			// for its default.
			Handheld.PowerOff();

			string configuration = new Laser().Configuration;

			Assert.Equal(tool.GetConfigString(), configuration);
			// Back on the handheld, the tool's default must apply and read back unchanged.
			Handheld.PowerOn(ReaderTypeProductionID.CCD_SE12000_SE10_READER_ID);
			laser = new Laser();
			laser.ApplyDesignTimeConfiguration = true;
			laser.Configuration = configuration;
			Assert.Equal(configuration, laser.Configuration);
		}
	}
}
