using System;
using System.Xml;

namespace datalogic.datacapture
{
	/// <summary>
	/// Class for parsing the scanner configuration file. Each node will be passed to a class of type ApplyTo that
	/// will execute the scanner code in order to configure the scanner
	/// </summary>
	internal class CfgParser
	{
		public void Parse(string xmltext, ApplyTo applyTo)
		{
			applyTo.StartParsing();
			
			XmlDocument xmlDoc = new XmlDocument();
			// Null resolver, so no external DTDs or entities are fetched while parsing.
			xmlDoc.XmlResolver = null;
			xmlDoc.InnerXml = xmltext;

			Parse(xmlDoc.DocumentElement, applyTo);

			applyTo.FinishParsing();
		}

		private void Parse(XmlNode node, ApplyTo applyTo)
		{
			// Only FOLDER and ROOT nodes are containers; any other node, including text or
			// comments, is treated as a parameter.
			if (node.Name.Equals("FOLDER") || node.Name.Equals("ROOT"))
			{
				for (int i=0; i<node.ChildNodes.Count; i++)
				{
					XmlNode thisChild = node.ChildNodes[i];
					Parse(thisChild, applyTo);
				}
			}
			else
			{
				//Determines if parameter has to be evaluated:
				string strChecked = null;
				if  (node.Attributes!=null && node.Attributes.GetNamedItem("strChecked")!=null)
					strChecked = node.Attributes.GetNamedItem("strChecked").Value;
				
				bool paramChecked = true;
				// Only the exact text "False" disables a parameter; a missing attribute or any
				// other text counts as checked.
				if ( (strChecked!=null) && (bool.FalseString.Equals(strChecked)) )
					paramChecked = false;

				//if parameter should be evaluated
				if (paramChecked)
				{
					//Get parameter attributes from xml file
          			string id = null;
					if  (node.Attributes!=null && node.Attributes.GetNamedItem("strId")!=null)
						id = node.Attributes.GetNamedItem("strId").Value;

					if ( (id!=null) && id.Length>0)
					{						
						string value = null;
						if (node.Attributes.GetNamedItem("strValue")!=null)
							value = node.Attributes.GetNamedItem("strValue").Value;

						string valueNum = null;
						if (node.Attributes.GetNamedItem("strValueNum")!=null)
							valueNum =  node.Attributes.GetNamedItem("strValueNum").Value;

						bool typeIsString = false;
						if (node.Attributes.GetNamedItem("strParType")!=null)
							typeIsString = node.Attributes.GetNamedItem("strParType").Value.Equals("STRING");

						// The value attribute matching the type is required; a missing one aborts
						// the whole parse, and parameters applied before it stay applied.
						if ((typeIsString && value==null) || (!typeIsString && valueNum == null))
							throw (new Exception("Assertion: value cannot be null"));

						// The id may carry no value; a node without strId is skipped silently.
						applyTo.SetParameter(id, value, valueNum, typeIsString) ;
					}//if Id !=null					
				}//if checked
			}//else
		}//Parse
	}
}
