/*
 * Base for roster entries stored as RosterEntry XML elements, holding the name, display name, data
 * type and session flag shared by each kind. Deserialize reads these from attributes and Serialize
 * writes them back, tagging the element with the subclass's ClassIDName and letting SerializeChild
 * add subclass output before the element closes.
 */
using MIREVEX.BaseDAL;
using MIREVEX.CommonClasses;
using System;
using System.Xml;
using System.Xml.XPath;

namespace MIREVEX.BaseModule.RosterEntries
{
	public abstract class RosterEntryBase
	{
		#region the real "constant"
		#region Xml attribute names for the roster entry

		public const string RosterEntryTypeAttributeName = "Type";
		public const string RosterEntryFieldTypeAttributeName = "FieldType";
		public const string RosterEntryElementName = "RosterEntry";
		public const string RosterEntryNameAttributeName = "Name";
		public const string RosterEntryPrettyNameAttributeName = "PrettyName";
		public const string RosterEntryIsSessionAttributeName = "IsSession";

		#endregion
		#endregion
		public static readonly string nsURL = string.Empty;
		public string Name { get; set; }
		public string PrettyName { get; set; }
		public ALLELIN_DataType FieldType { get; set; }
		public bool IsSession { get; set; }

		public abstract string ClassIDName { get; }
		public virtual void Deserialize(XPathNavigator nav)
		{
			// GetAttribute returns an empty string for a missing attribute, so Name and PrettyName
			// are not null after this call.
			Name = nav.GetAttribute(RosterEntryNameAttributeName, nsURL);
			PrettyName = nav.GetAttribute(RosterEntryPrettyNameAttributeName, nsURL);
			string str = "";
			str = nav.GetAttribute(RosterEntryFieldTypeAttributeName, nsURL);
			// A missing or unrecognized FieldType falls back to VARIANT, which is passed as the
			// helper's default.
			FieldType = (ALLELIN_DataType) EnumHelper.TryParse(typeof(ALLELIN_DataType), str, ALLELIN_DataType.VARIANT);
			str = nav.GetAttribute(RosterEntryIsSessionAttributeName, nsURL);
			bool result = true;
			// IsSession defaults to true when the attribute is missing or not boolean text;
			// TryParse accepts the "True" or "False" that Serialize writes, so the value
			// round-trips.
			if (!bool.TryParse(str, out result)) result = true;
			IsSession = result;
		}

		public virtual void SerializeChild(XmlWriter writer)
		{
			// This is intentionally left empty
		}

		public void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement(RosterEntryElementName); 
			writer.WriteAttributeString(RosterEntryTypeAttributeName, ClassIDName);
			writer.WriteAttributeString(RosterEntryNameAttributeName, Name);
			writer.WriteAttributeString(RosterEntryPrettyNameAttributeName, PrettyName);
			writer.WriteAttributeString(RosterEntryFieldTypeAttributeName, FieldType.ToString());
			writer.WriteAttributeString(RosterEntryIsSessionAttributeName, IsSession.ToString());

			// Runs before WriteEndElement so that subclass attributes land on this same
			// RosterEntry element.
			SerializeChild(writer);
			writer.WriteEndElement();
		}
	    
		public override string ToString()
		{
			return string.Format("Base: {0}", PrettyName);
		}
	}
}
