/*
 * Applies each parsed configuration parameter to the scanner setup given at construction. Ids and
 * numeric values are converted from text, and the start and finish callbacks do nothing.
 */
using System;
using datalogic.pdc;

namespace datalogic.datacapture
{
	/// <summary>
	/// This class implement all 3 methods of interface ApplyTo.
	/// </summary>
	internal class MyApply:ApplyTo
	{
		private DLScannerSetup _scannerSetup;
		public MyApply(DLScannerSetup scannersetup)
		{
			_scannerSetup = scannersetup;
		}

		public void StartParsing()
		{
		}
		
		public void FinishParsing()
		{
		}

		public void SetParameter(string id, string strValue, string valueNum, bool typeIsString)
		{	
			// Every exception is swallowed, including one from uint.Parse on text such as "-1", so
			// one bad parameter is skipped and parsing goes on with the rest.
			try
			{
				if (typeIsString)
				{
					_scannerSetup.setParameterString(uint.Parse(id), strValue);
				}
				else
				{
					_scannerSetup.setParameter(uint.Parse(id), uint.Parse(valueNum));
				}
			}
                        catch(datalogic.pdc.DLScannerSetupException) {		}
                        catch(Exception) {		}
		}
	}
}
