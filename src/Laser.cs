namespace datalogic.datacapture
{	
	/// <summary>
	/// Scanner engine for the SE1200 laser reader.
	/// </summary>
	public class Laser : ScannerEngine
	{	
		protected override void initScannerObject()
		{				
			// Called from init, which already returns at design time; scanner stays null there.
			if (!myDesignMode)
				this.scanner = new datalogic.pdc.DLScanner();
		}
		
		/// <returns>int trick to hide timeout value by index</returns>
		protected override int[] getHiddenItems()
		{
			// The timeout is hidden from the grid by its parameter id because ScanTimeout already
			// exposes it with a checked range.
			return new int[]{(int)datalogic.pdc.SCAN_Parameters.SCAN_PARAM_TIMEOUT};
		}//getHiddenItems

		/// <returns>string to read the scanner type</returns>
		protected override string getScannerType()
		{
			// This string is passed to the configuration tool to pick the parameter set.
			return "SE1200";
		}//getScannerType

		public datalogic.pdc.DLScanner DLScanner
		{
			get { return scanner; }
		}
	}
}
