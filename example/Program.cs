/*
 * Prints the configuration a Laser reports before the handheld is powered on, then powers the
 * engine on and hooks the four engine events. It applies the configuration file and enables
 * scanning, then presents each TYPE:DATA argument and presses and releases the trigger to read it.
 * A final press with no label left runs until the engine times out, and only then does Main
 * disable the scanner and let the engine go.
 */
using System;
using System.IO;
using System.Threading;
using datalogic.datacapture;
using datalogic.pdc;

namespace example
{
	/// <summary>
	/// Plays the host of a Laser: first the designer, then an application on the handheld.
	/// Arguments: a configuration file, then labels as TYPE:DATA (TYPE a BARCODE_Identifier).
	/// </summary>
	class Program
	{
		static Laser laser;
		static ManualResetEvent timedOut = new ManualResetEvent(false);

		static void Main(string[] args)
		{
			// Runs before PowerOn, while the process still reports its real OS.
			Console.WriteLine("Designer configuration: " + new Laser().Configuration);

			Handheld.PowerOn(ReaderTypeProductionID.CCD_SE12000_SE10_READER_ID);
			laser = new Laser();
			laser.EngineStartedEvent += new ScannerEngine.LaserEventHandler(started);
			laser.EngineStoppedEvent += new ScannerEngine.LaserEventHandler(stopped);
			laser.EngineTimeoutEvent += new ScannerEngine.LaserEventHandler(timeout);
			laser.GoodReadEvent += new ScannerEngine.LaserEventHandler(goodRead);

			// The tests expect a Configuration set without this flag to be ignored and to read
			// back as "".
			laser.ApplyDesignTimeConfiguration = true;
			laser.Configuration = File.ReadAllText(args[0]);
			Console.WriteLine("Scan timeout: " + laser.ScanTimeout + " ms");
			Console.WriteLine("Preamble set: " + laser.SetPreambleString("*"));
			laser.ScannerEnabled = true;

			for (int i = 1; i < args.Length; i++)
			{
				// A count of 2 keeps later colons in the data, so "CODE128:A:B" gives type
				// "CODE128" and data "A:B". Enum.Parse throws on a name that BARCODE_Identifier
				// lacks.
				string[] label = args[i].Split(new char[]{':'}, 2);
				Handheld.Present(label[1], (BARCODE_Identifier)Enum.Parse(typeof(BARCODE_Identifier), label[0]));
				// The press reads the queued label at once and raises the good read; the release
				// right after stops any beam.
				laser.PressTrigger();
				laser.ReleaseTrigger();
			}
			// No label is queued now, so the beam stays on until ScanTimeout passes.
			laser.PressTrigger();
			// No limit is given, so this blocks until the timeout handler calls Set.
			timedOut.WaitOne();

			laser.ScannerEnabled = false;
			laser.DeInit();
		}

		static void started(ScannerEngine sender)
		{
			Console.WriteLine("Engine started");
		}

		static void stopped(ScannerEngine sender)
		{
			Console.WriteLine("Engine stopped");
		}

		static void timeout(ScannerEngine sender)
		{
			Console.WriteLine("Engine timed out");
			timedOut.Set();
		}

		static void goodRead(ScannerEngine sender)
		{
			// Reads the label from the shared laser field, which holds the last label read.
			Console.WriteLine("Good read: " + laser.BarcodeDataAsText + " (" + laser.BarcodeTypeAsText + ", " + laser.BarcodeTypeAsAIMIdentifier + ")");
		}
	}
}
