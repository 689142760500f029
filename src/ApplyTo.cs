namespace datalogic.datacapture
{
	/// <summary>
	/// Receives the parameters that CfgParser reads from a scanner configuration, one call per
	/// parameter node, between StartParsing and FinishParsing.
	/// </summary>
	internal interface ApplyTo
	{
		void StartParsing();

		void FinishParsing();

		void SetParameter(string id, string strValue, string valueNum, bool typeIsString);
	}
}
