/*
 * Roster entry kind tagged "Info" that adds an InResults flag, read and written as an extra
 * attribute on the base RosterEntry element.
 */
using System.Xml;
using System.Xml.XPath;

namespace MIREVEX.BaseModule.RosterEntries
{
	// Information Only entry in a roster
	public class RosterEntryInfo : RosterEntryBase
	{
		#region the real "constant"
		#region Xml attribute names for the roster entry

		private const string RosterEntryInResultsAttributeName = "InResults";

		public const string IDName = "Info";
		#endregion
		#endregion
		public override string ClassIDName
		{
			get { return IDName; }
		}
		public bool InResults { get; set; }

		public override void Deserialize(XPathNavigator nav)
		{
			base.Deserialize(nav);
			bool result = false;
			string str = nav.GetAttribute(RosterEntryInResultsAttributeName, nsURL);
			// TryParse leaves result false on failure, so a missing or malformed InResults
			// attribute yields false, unlike IsSession which defaults to true.
			bool.TryParse(str, out result);
			InResults = result;
		}

		public override void SerializeChild(XmlWriter writer)
		{
			writer.WriteAttributeString(RosterEntryInResultsAttributeName, InResults.ToString());
		}
	
			
		public override string ToString()
		{
			// E.g. PrettyName "Speed" with InResults true gives "Info: Speed(X)", otherwise "Info:
			// Speed( )".
			return string.Format("Info: {0}({1})", PrettyName, InResults ? "X" : " ") ;
		}
		
	}
}
