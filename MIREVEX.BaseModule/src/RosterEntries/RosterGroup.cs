/*
 * Holds a named tree of roster groups and entries, and reads or writes it as nested XML elements.
 * Deserialize builds a group from one element and links it to its parent. It recurses into child
 * group elements before it reads entry elements through a factory. Serialize writes the same shape
 * back in the same order, groups before entries, so a written tree reads back with the same
 * nesting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using MIREVEX.BaseDAL;

namespace MIREVEX.BaseModule.RosterEntries
{
  public class RosterGroup : IComparable<RosterGroup>
  {
    public string Name { get; private set; }

    public List<RosterEntryBase> Entries = new List<RosterEntryBase>();
    public List<RosterGroup> Groups = new List<RosterGroup>();

    public Type ParentType;
    public RosterGroup ParentGroup;

    public const string RosterGroupElementName = "RosterGroup";
    private const string _rosterGroupNameAttributeName = "Name";

    public RosterGroup(string name)
    {
      Name = name;
    }

    public static RosterGroup Deserialize( XPathNavigator nav )
    {
      return Deserialize( nav, null );
    }

    public static RosterGroup Deserialize( XPathNavigator nav, RosterGroup parent )
    {
      // A missing Name attribute gives an empty name, because GetAttribute returns an empty string
      // when the attribute is absent.
      RosterGroup group = new RosterGroup( nav.GetAttribute( _rosterGroupNameAttributeName, "" ) );
      group.ParentGroup = parent;

      // Deserialize RosterGroup Groups First
      XPathNodeIterator iter = nav.Select( RosterGroupElementName );
      // Select with a bare element name matches only direct children, so deeper groups are reached
      // through the recursive call.
      while ( iter.MoveNext() )
      {
        group.Groups.Add( RosterGroup.Deserialize( iter.Current, group ) );
      }

      // Deserialize RosterEntries
      iter = nav.Select("RosterEntry");
      while( iter.MoveNext() )
      {
        group.Entries.Add( RosterEntryCreator.FactoryMethod( iter.Current ) );
      }

      return group;
    }

    public void Serialize( XmlWriter writer )
    {
      writer.WriteStartElement( RosterGroup.RosterGroupElementName );
      writer.WriteAttributeString( _rosterGroupNameAttributeName, Name );

      foreach ( RosterGroup g in Groups )
      {
        g.Serialize( writer );
      }

      foreach ( RosterEntryBase reb in Entries )
      {
        reb.Serialize( writer );
      }

      writer.WriteEndElement();
    }

    /// <summary>
    /// Returns 0 for the same group by Equals and -1 when other is a direct child in Groups. It
    /// returns 1 otherwise, including when other is the parent, a deeper descendant or null.
    /// </summary>
    public int CompareTo( RosterGroup other )
    {
      int result = 1;

      if ( this.Equals( other ) )
      {
        result = 0;
      }
      else
      {
        if ( this.Groups.Contains( other ) )
        {
          result = -1;
        }
      }
      return result;
    }

    public override string ToString()
    {
      return Name;
    }
  }
}
