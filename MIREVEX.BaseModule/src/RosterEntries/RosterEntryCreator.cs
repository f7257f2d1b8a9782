/*
 * Builds a roster entry from an XML element: the Type attribute in the roster namespace picks the
 * Info, Meas or Param subclass, and that new object then reads itself from the same navigator.
 */
using System;

using System.Xml.XPath;

namespace MIREVEX.BaseModule.RosterEntries
{
    //********************************************************************************
    // RosterEntryCreator is a factory class for creating RosterEntry objects based
    // on the Type attribute value in the XML element.  
    //********************************************************************************
        
    public class RosterEntryCreator
    {
        public static RosterEntryBase FactoryMethod(XPathNavigator nav)
        {
            RosterEntryBase rosterEntry = null;

            // GetAttribute returns an empty string when the attribute is missing, and the match
            // below is exact and case-sensitive, so a missing or misspelled type ends in the
            // default branch and an exception.
            string type = nav.GetAttribute("Type", RosterEntryBase.nsURL);

            switch (type)
            {
                case "Info" :
                    rosterEntry = new RosterEntryInfo();
                    break;

                case "Meas" :
                    rosterEntry = new RosterEntryMeas();
                    break;

                case "Param" :
                    rosterEntry = new RosterEntryParam();
                    break;

                default :
                        throw new Exception("Unknown roster entry type: " + type);
            }

            rosterEntry.Deserialize(nav);

            return rosterEntry;
        }
    }
}
