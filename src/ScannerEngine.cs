using System;
using System.Threading;

namespace datalogic.datacapture
{
	#region ScannerEngine base class
	/// <summary>
	/// Summary description for ScannerEngine.
	/// ScannerEngine is an inherited class of Component;
	/// thus, you can see the corresponding icon within the 
	/// Designer panel.
	/// </summary>
	public abstract  class ScannerEngine : System.ComponentModel.Component
	{	
		#region Variables
		/// <summary>
		/// Handles the event thrown when scanner finishes. Named GoodRead due to Compatibility Issues
		/// </summary>
		public  event LaserEventHandler GoodReadEvent;
		/// <summary>
		/// Handles the event thrown when the scanner engine (HW laser) starts.
		/// </summary>
		public  event LaserEventHandler EngineStartedEvent;
		/// <summary>
		/// Handles the event thrown when the scanner engine (HW laser) stops.
		/// </summary>
		public  event LaserEventHandler EngineStoppedEvent;
		/// <summary>
		/// Handles the event thrown when the scanner engine (HW laser) times out.
		/// </summary>
		public  event LaserEventHandler EngineTimeoutEvent;

		/// <summary> 
		/// Delegate we execute when the laser object is done
		/// This is for instances that are running scans asynch from the app
		/// </summary>
		public delegate void LaserEventHandler(ScannerEngine sender);

		/// <summary>
		/// This is an enum for the Event Types for the Laser Classes
		/// </summary>
		public enum LaserEventType
		{
			LaserStarted=0,
			LaserStopped=1,
			LaserTimeout=2,
			LaserGoodRead=3
		}
		
		protected datalogic.pdc.DLScannerSetup scannerSetup;

		/// <summary>
		/// The scanner object inside of the laser object
		/// </summary>
		protected datalogic.pdc.DLScanner scanner;	

		/// <summary>
		/// The listener object for the scanner
		/// </summary>
		protected datalogic.pdc.DLScannerListener listener;

		/// <summary>
		/// Sentinel meaning "no parameter id for this reader type"; the postamble and preamble
		/// setters skip the write when the id is still this value.
		/// </summary>
		protected static uint m_invalidParameterValue = 0xFFFFFFFF;

		/// <summary>
		/// Timeout in mS to wait for getting a barcode data.
		/// </summary>
		private uint scanTimeout = 5000;

		/// <summary>
		/// Laser Scanner ON (True) / OFF (False)
		/// </summary>
		private bool scannerEnabled;

		/// <summary>
		/// True if we need to apply the configuration to the scanner in initialization step
		/// </summary>
		private bool applyDesignTimeCfg = false;

		/// <summary>
		/// Scanner configuration xml string 
		/// </summary>
		private string configuration = null;

		#endregion //variables

		#region Methods
		/// <summary>
		/// Constructor: build a new <c>ScannerEngine</c> object.
		/// </summary>
		public ScannerEngine()
		{
			//In design time do nothing
			if (myDesignMode)
				return;

			//Creates the components
			init();
		}

		/// <summary>
		/// Performs no cleanup in either mode; scanner and listener are not released here, so
		/// callers use DeInit for that.
		/// </summary>
		~ScannerEngine()
		{
			//In design time do nothing
			if (myDesignMode)
				return;		
		}

		public void scanner_notify(datalogic.pdc.DLScannerEvent scannerEvent, datalogic.pdc.DLScanner sender)
		{
			// The handler is copied to a local first so a subscriber removed between the null
			// check and the call cannot cause a null invocation.
			LaserEventHandler fire;

			// see what is attached to our event types, and say you did so
			switch (scannerEvent)
			{
				// Each hardware event maps to exactly one public event; event values not listed
				// here are ignored.
				case datalogic.pdc.DLScannerEvent.SCAN_SUCCESS :
					fire = GoodReadEvent; 
					if (fire != null)
						fire(this);
					break;
				  
				case datalogic.pdc.DLScannerEvent.SCAN_ENABLED :
					fire = EngineStartedEvent;
					if (fire!=null)
						fire(this);	
					break;
				case datalogic.pdc.DLScannerEvent.SCAN_TIMEOUT :
					fire = EngineTimeoutEvent;
					if (fire!=null)
						fire(this);
					break;

				case datalogic.pdc.DLScannerEvent.SCAN_DISABLED :
					fire = EngineStoppedEvent;
					if (fire!=null)
						fire(this);
					break;
			}			
			return;
		}

		//SETPARAMETER / GETPARAMETER
		public bool SetParameter(System.UInt32 ParameterIdentifier, System.UInt32 ParameterValue)
		{
			// Every failure, including the case where scannerSetup has not been created yet, is
			// reported as false rather than thrown.
			bool returnValue = false;
			try
			{
				scannerSetup.setParameter(ParameterIdentifier, ParameterValue);
				returnValue = true;
			}
			catch(datalogic.pdc.DLScannerSetupException)
			{
				returnValue = false;
			}
			catch(System.Exception)
			{
				returnValue = false;
			}
			return returnValue;
		}

		public bool SetParameterString(System.UInt32 ParameterIdentifier, System.String ParameterStringValue)
		{
			bool returnValue = false;
			try
			{
				scannerSetup.setParameterString(ParameterIdentifier, ParameterStringValue);
				returnValue = true;
			}
			catch(datalogic.pdc.DLScannerSetupException)
			{
				returnValue = false;
			}
			catch(System.Exception)
			{
				returnValue = false;
			}
			return returnValue;
		}

		public bool GetParameter(System.UInt32 ParameterIdentifier, ref System.UInt32 ParameterValue)
		{
			bool returnValue = false;
			try
			{
				// On failure ParameterValue keeps whatever the caller passed in, so check the
				// return value before using it.
				ParameterValue = scannerSetup.getParameter(ParameterIdentifier);
				returnValue = true;
			}
                        catch(datalogic.pdc.DLScannerSetupException)
			{
				returnValue = false;
			}
                        catch(System.Exception)
			{
				returnValue = false;
			}
			return returnValue;
		}

		public bool GetParameterString(System.UInt32 ParameterIdentifier, ref System.String ParameterStringValue)
		{
			bool returnValue = false;
			try
			{
				ParameterStringValue = scannerSetup.getParameterString(ParameterIdentifier);
				returnValue = true;
			}
                        catch(datalogic.pdc.DLScannerSetupException)
			{
				returnValue = false;
			}
                        catch(System.Exception)
			{
				returnValue = false;
			}
			return returnValue;
		}
		
		public datalogic.pdc.ReaderTypeProductionID GetCurrentReaderType()
		{
			// Unlike the Set/Get parameter methods this call is not wrapped, so exceptions reach
			// the caller, and it does not call init first.
			return scannerSetup.GetCurrentReaderType();
		}

		//SETPARAMETERS shortcuts
		public bool EnableKeyboarEmulation(bool enable)
		{
			uint keyemulation;

			if (enable)
				keyemulation = 1;
			else 
				keyemulation = 0;
			
			return SetParameter(datalogic.pdc.SCAN_Parameters.SCAN_PARAM_KEYBOARD_EMULATION, keyemulation);
		}

		/// <summary>
		/// Correctly spelled alias; both names must keep working because either may be called from
		/// existing code.
		/// </summary>
		public bool EnableKeyboardEmulation(bool enable)
		{
			return EnableKeyboarEmulation(enable);
		}

		public bool SetPostambleString(System.String Postamble)
		{
			bool returnValue = false;
			
			uint param = m_invalidParameterValue;
			datalogic.pdc.ReaderTypeProductionID reader_type;
			
			// The postamble parameter id differs per reader family; any reader type not listed
			// leaves param at the sentinel and the method returns false without writing.
			reader_type = scannerSetup.GetCurrentReaderType();
			
			if(reader_type == datalogic.pdc.ReaderTypeProductionID.CCD_SE12000_SE10_READER_ID)
				param = datalogic.pdc.BCD_Parameters.BCD_PARAM_POSTAMBLE_STRING;
			else if(reader_type == datalogic.pdc.ReaderTypeProductionID.IMAGER_SE44_READER_ID)
				param = datalogic.pdc.IMAGER_Parameters.IMAGER_PARAM_POSTAMBLE_STRING;
			else if(reader_type == datalogic.pdc.ReaderTypeProductionID.BBCR_SE44_READER_ID)
				param = datalogic.pdc.BBCR_Parameters.BBCR_PARAM_POSTAMBLE_STRING;

			if (param != m_invalidParameterValue)
			{
				returnValue = SetParameterString(param, Postamble);
			}

			return returnValue;
		}

		public bool SetPreambleString(System.String Preamble)
		{
			bool returnValue = false;
			
			uint param = m_invalidParameterValue;
			datalogic.pdc.ReaderTypeProductionID reader_type;
			
			// Same reader-type mapping as SetPostambleString; both lists have to be kept in step
			// when a reader family is added.
			reader_type = scannerSetup.GetCurrentReaderType();
			
			if(reader_type == datalogic.pdc.ReaderTypeProductionID.CCD_SE12000_SE10_READER_ID)
				param = datalogic.pdc.BCD_Parameters.BCD_PARAM_PREAMBLE_STRING;
			else if(reader_type == datalogic.pdc.ReaderTypeProductionID.IMAGER_SE44_READER_ID)
				param = datalogic.pdc.IMAGER_Parameters.IMAGER_PARAM_PREAMBLE_STRING;
			else if(reader_type == datalogic.pdc.ReaderTypeProductionID.BBCR_SE44_READER_ID)
				param = datalogic.pdc.BBCR_Parameters.BBCR_PARAM_PREAMBLE_STRING;

			if (param != m_invalidParameterValue)
			{
				returnValue = SetParameterString(param, Preamble);
			}
			return returnValue;
		}
		#endregion //methods

		#region Properties

		public string About
		{
			// No separator is inserted, so a class named Laser yields "Laser3.0.2".
			get { return this.GetType().Name + "3.0.2"; }
		}

		/// <summary>
		/// Check / Set if the scanner engine is enabled or not.
		/// </summary>
		public bool ScannerEnabled
		{
			get
			{
				// At design time only the cached field is returned; on the device the live
				// hardware state is read, so the cached field can differ from it.
				init();
				if (myDesignMode)
					return scannerEnabled;
				
				return scanner.isScanEnabled();
			}
			set
			{
				scannerEnabled = value;

				init();

				if (myDesignMode)
					return;

				if (value)
				{
					// Both parameters are written before scanEnable; their failures are ignored,
					// so the enable still happens even if they cannot be set.
					SetParameter(datalogic.pdc.SCAN_Parameters.SCAN_PARAM_SCAN_ALWAYS_ENABLED, 1);
					SetParameter(datalogic.pdc.SCAN_Parameters.SCAN_PARAM_SOFT_TRIGGER, 1);
					scanner.scanEnable();
				}
				else
				{
					SetParameter(datalogic.pdc.SCAN_Parameters.SCAN_PARAM_SCAN_ALWAYS_ENABLED, 0);
					SetParameter(datalogic.pdc.SCAN_Parameters.SCAN_PARAM_SOFT_TRIGGER, 0);
					scanner.scanDisable();
				}
			}//set
		}//Scanner Enabled

		/// <summary>
		/// Press manually the soft trigger of the laser
		/// </summary>
		public void PressTrigger()
		{
			init();
			// init runs first so the trigger can be pressed before any other member has created
			// the scanner object.
			scanner.pressSoftTrigger();
		}

		/// <summary>
		/// Release manually the soft trigger of the laser
		/// </summary>
		public void ReleaseTrigger()
		{
			init();
			scanner.releaseSoftTrigger();
		}

		/// <summary>
		/// Init the laser engine process
		/// </summary>
		/// <returns>True if we've got the laser engine access (Stand Alone Only)</returns>
		public bool Init()
		{
			// Unlike the other members this does not call init, so scanner must already exist or a
			// NullReferenceException follows.
			return scanner.init();
		}

		/// <summary>
		/// Deinit the laser engine process
		/// </summary>
		public void DeInit()
		{
			scanner.deinit();
		}

		/// <summary>
		/// Define / Get the scanner timeout value (500-10000 mS)
		/// </summary>
		public int ScanTimeout
		{
			get
			{
				init();

				if (myDesignMode)
					return (int)scanTimeout;
				try
				{
					// A read failure returns 0, which is outside the 500 to 10000 range and so can
					// be told apart from a real timeout.
					return (int)scannerSetup.getParameter(datalogic.pdc.SCAN_Parameters.SCAN_PARAM_TIMEOUT);
				}
                                catch(datalogic.pdc.DLScannerSetupException) 
				{ 
					return 0;
				}
                                catch(System.Exception)
				{
					return 0;
				}
			}
			set
			{
				init();

				// Values outside 500 to 10000 are ignored and the previous value is written again;
				// for example 200 leaves 5000 in place.
				if ( (value >=500) && (value <=10000) )
				{
					scanTimeout = (uint)value;
				}

				if (myDesignMode)
					return;
			  
				try
				{
					scannerSetup.setParameter(datalogic.pdc.SCAN_Parameters.SCAN_PARAM_TIMEOUT, scanTimeout);
				}
                                catch(datalogic.pdc.DLScannerSetupException) 
				{ 
				}
                                catch(System.Exception)
				{
				}
			}//set
		}//ScanTimeout

		///<summary>
		///<para>True if we need to apply the configuration to the scanner in initialization step</para>
		/// Not have any effect when in design mode.
		///</summary>
		public bool ApplyDesignTimeConfiguration
		{
			get {return applyDesignTimeCfg;}
			set {applyDesignTimeCfg = value;}
		}

		///<summary>
		///<para>Get or Set the scanner configuration in Xml file format.</para>
		///</summary>
		public string Configuration
		{
			get
			{
				// Lazy: at design time the default text comes from the external tool for this
				// scanner type; on the device it starts as an empty string.
				if (configuration==null)
				{
					if (myDesignMode)
						configuration = initConfiguration(getScannerType());
					else
						configuration = "";
				}

				return configuration;
			}
			set
			{
				init();

				if (myDesignMode)
				{
					configuration = value;
					return;
				}

				// At run time the XML is applied only when ApplyDesignTimeConfiguration is already
				// true, so that property has to be set before this one; otherwise the value is
				// dropped and not stored.
				if (!applyDesignTimeCfg)
					return;

				MyApply apply = new MyApply(scannerSetup);
				CfgParser parser = new CfgParser();
				// A malformed document or a checked node without a value makes Parse throw, and
				// then configuration keeps its old value.
				parser.Parse(value, apply);

				configuration = value;
			}
		}

		/// <summary>
		/// Barcode data represented in a text format
		/// </summary>
		public string BarcodeDataAsText
		{
			get { return scanner.BarcodeDataAsText; }
		}

		/// <summary>
		/// Barcode data represented in a byte array format
		/// </summary>
		public byte[] BarcodeDataAsByteArray
		{
			get { return scanner.BarcodeDataAsByteArray; }
		}

		/// <summary>
		/// Barcode type represented in a BARCODE_Identifier format
		/// </summary>
		public datalogic.pdc.BARCODE_Identifier BarcodeTypeAsIdentifier
		{
			get { return scanner.BarcodeTypeAsIdentifier; }
		}

		/// <summary>
		/// Barcode type represented in a AIMIdentifier format
		/// </summary>
		public string BarcodeTypeAsAIMIdentifier
		{
			get { return scanner.BarcodeTypeAsAIMIdentifier; }
		}

		/// <summary>
		/// Barcode type represented in a text format
		/// </summary>
		public string BarcodeTypeAsText
		{
			get { return scanner.BarcodeTypeAsText; }
		}


		#endregion

		#region Abstract methods
		/// <summary>
		/// This method initializes the DLScanner variable
		/// </summary>
		protected abstract void initScannerObject();

		///<summary>
		///This method returns an array of integers corresponding to item numbers in the PropertyGrid that should be hidden.
		///</summary>
		/// <returns>int[] Items to be hidden in the PropertyGrid</returns>
		protected abstract int[] getHiddenItems();

		///<summary>
		///This method returns the scanner type.
		///</summary>
		/// <returns>scanner type</returns>
		protected abstract string getScannerType();

		#endregion

		#region Protected methods
		/// <summary>
		/// This method does initial initializations.
		/// </summary>
		protected void init()
		{
			//In design time do nothing
			if (myDesignMode)
				return;

			// scanner null is the marker for "not yet initialised"; the setup object and listener
			// are created only once together with it.
			if (scanner==null)
			{
				initScannerObject();
				scannerSetup = new datalogic.pdc.DLScannerSetup();
				listener = new datalogic.pdc.DLScannerListener(scanner_notify);
				// The listener is added to any handlers already on the scanner instead of
				// replacing them.
				scanner.Listeners += listener;
			}
		}//init

		protected bool myDesignMode
		{
			get
			{
				// Design mode is inferred from the OS only: anything that is not Windows CE counts
				// as the designer, so desktop runs never touch the hardware.
				string platform = Environment.OSVersion.Platform.ToString();
				platform = platform.ToUpper();

				if (platform.IndexOf("WINCE") != -1)
					return false;
				else
					return true;
			}
		}
		
		#endregion

		#region ScannerEngine statics methods
		static bool ASSEMBLY_LOAD_FROM_FILE = true;
		static string DATALOGIC_PART_PATH = "\\Datalogic\\Datalogic Mobile Developer Assistant\\ScanConfig.dll";
		static string PATH_32 = "C:\\Program Files";
		static string PATH_64 = "C:\\Program Files (x86)";

		static System.Reflection.Assembly loadedAssembly = null;
		static Type ObjType = null;

		static bool loadAssemblyAndType()
		{
			// Cached statically for the process; once the type is found the tool is not loaded
			// again.
			if (loadedAssembly != null ||  ObjType != null)
				return true;
				
			if(ASSEMBLY_LOAD_FROM_FILE)
			{
				try 
				{
					// Tries the 32-bit Program Files location first; any failure falls back to the
					// x86 folder, and a failure there propagates to the caller.
					loadedAssembly = System.Reflection.Assembly.LoadFrom(PATH_32 + DATALOGIC_PART_PATH);
				}
				catch (Exception)
				{
					loadedAssembly = System.Reflection.Assembly.LoadFrom(PATH_64 + DATALOGIC_PART_PATH); 
				}
			} 
			else
			{
				// Alternative path that loads the tool from an embedded resource; it is used only
				// when ASSEMBLY_LOAD_FROM_FILE is false.
				System.IO.Stream assemblyFile = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream( "datalogic.datacapture.ScanConfig.dll");
				int len = (int) assemblyFile.Length;
				byte[] cfgBuffer = new byte[len];
				assemblyFile.Read(cfgBuffer, 0, len);
				assemblyFile.Close();

				Type assemblyType = Type.GetType("System.Reflection.Assembly");
				byte[] ebytes = new byte[0]{};
				System.Reflection.MethodInfo loadmethod = assemblyType.GetMethod("Load",new Type[1]{ebytes.GetType()});
				loadedAssembly = (System.Reflection.Assembly)loadmethod.Invoke(null, new object[]{cfgBuffer});
			}
			if (loadedAssembly == null)
			{
				return false;
			}
			
			ObjType = loadedAssembly.GetType("Mobile.ScanConfig");
			if (ObjType != null)
				return true;

                        // Cleared so that the next call retries the load instead of returning true
                        // for an assembly without the type.
                        loadedAssembly = null;
			return false;
		}

		static string initConfiguration(string SCANNER_TYPE)
		{			     
            try 
			{
				// Load errors are shown in a message box and then ObjType stays null, so an empty
				// configuration is returned.
				loadAssemblyAndType();
			}
			catch (Exception e)
			{
				System.Windows.Forms.MessageBox.Show("Exception in loadAssemblyAndType : " + e.Message);
			}

			if (ObjType != null)
			{
				object o = Activator.CreateInstance(ObjType);
				
                                System.Reflection.MethodInfo setMethodInit = ObjType.GetMethod("init");
				// init takes the scanner type and a second argument passed as null, and it must
				// run before the configuration string is requested.
				setMethodInit.Invoke(o, new object[]{SCANNER_TYPE, null});	
				
				System.Reflection.MethodInfo setMethodGetConfigString = ObjType.GetMethod("GetConfigString");
				return (string)setMethodGetConfigString.Invoke(o, null);
			}
			return "";
		} //initConfiguration

		static string showPropertyEditor(string initCfg, string SCANNER_TYPE)
		{
			loadAssemblyAndType();
			
			object o;
			if (ObjType != null)
			{
				o = Activator.CreateInstance(ObjType);
				
				System.Reflection.MethodInfo setMethodInit = ObjType.GetMethod("init");
				setMethodInit.Invoke(o, new object[]{SCANNER_TYPE, null});	

				System.Reflection.MethodInfo setMethodConfigString = ObjType.GetMethod("SetConfigString");
				// The current configuration is pushed in before the editor is shown, so the user
				// edits it rather than starting from defaults.
				setMethodConfigString.Invoke(o, new object[]{initCfg});	
			}
			else
			{
				return null;
			}
			
			System.Reflection.MethodInfo setMethodShowConfig = ObjType.GetMethod("ShowConfig");
			// ShowConfig is called before GetConfigString, so the returned text includes the
			// user's edits.
			setMethodShowConfig.Invoke(o, null);	
			
			System.Reflection.MethodInfo setMethodGetConfigString = ObjType.GetMethod("GetConfigString");
			return (string)setMethodGetConfigString.Invoke(o, null);
		} //showPropertyEditor

		static string getCallingMethod(int backLevel)
		{
			string result = "";
			loadAssemblyAndType();
			
			if (ObjType != null)
			{
				object o = Activator.CreateInstance(ObjType);
			
				System.Reflection.MethodInfo setMethodUtilities = ObjType.GetMethod("UtilityGetCallingMethod");
				result = (string)setMethodUtilities.Invoke(o, new object[]{backLevel});				
			}
			else
			{
				// Null is returned instead of an empty string when the tool cannot be loaded.
				return null;
			}
			return result;
		} //getCallingMethod
		#endregion
	}//class



	#endregion //ScannerEngine
}//namespace datalogic.datacapture
