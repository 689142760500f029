// Stand-in for the desktop configuration tool (ScanConfig.dll, class Mobile.ScanConfig) that the
// designer loads from its install path; only what ScannerEngine.initConfiguration reaches.
using System.Xml;

namespace Mobile
{
	/// <summary>
	/// Gives the default configuration of a scanner type, as a document that CfgParser reads.
	/// </summary>
	public class ScanConfig
	{
		private string scannerType;

		public void init(string scannerType, object owner)
		{
			this.scannerType = scannerType;
		}

		/// <returns>ROOT with a FOLDER of parameters for each part of the scanner type; a type the
		/// tool does not know gets an empty ROOT</returns>
		public string GetConfigString()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("ROOT");
			root.SetAttribute("strName", scannerType);
			doc.AppendChild(root);

			// The SE1200 laser is a reader of the CCD_SE12000_SE10 family.
			if (scannerType == "SE1200")
			{
				XmlElement folder = addFolder(root, "Scanning");
				addParameter(folder, datalogic.pdc.SCAN_Parameters.SCAN_PARAM_TIMEOUT, "5000", false);
				addParameter(folder, datalogic.pdc.SCAN_Parameters.SCAN_PARAM_KEYBOARD_EMULATION, "0", false);
				folder = addFolder(root, "Label formatting");
				addParameter(folder, datalogic.pdc.BCD_Parameters.BCD_PARAM_PREAMBLE_STRING, "", true);
				addParameter(folder, datalogic.pdc.BCD_Parameters.BCD_PARAM_POSTAMBLE_STRING, "", true);
			}
			return doc.OuterXml;
		}

		private static XmlElement addFolder(XmlElement parent, string name)
		{
			XmlElement folder = parent.OwnerDocument.CreateElement("FOLDER");
			folder.SetAttribute("strName", name);
			parent.AppendChild(folder);
			return folder;
		}

		private static void addParameter(XmlElement folder, uint id, string value, bool typeIsString)
		{
			XmlElement parameter = folder.OwnerDocument.CreateElement("PARAMETER");
			parameter.SetAttribute("strId", id.ToString());
			parameter.SetAttribute("strParType", typeIsString ? "STRING" : "NUMBER");
			parameter.SetAttribute(typeIsString ? "strValue" : "strValueNum", value);
			folder.AppendChild(parameter);
		}
	}
}
