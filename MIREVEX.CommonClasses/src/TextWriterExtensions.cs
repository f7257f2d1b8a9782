using System.IO;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// Writes XML (and XAML) markup straight to a TextWriter. The text and attribute values are written as given:
    /// the caller escapes them where they may hold markup characters.
    /// </summary>
    public static class TextWriterExtensions
    {
        public static void WriteStartDocument(this TextWriter writer)
        {
            writer.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
        }

        /// <summary>
        /// Opens a start tag ("&lt;name") so that attributes can follow; close it with WriteStartElementEnd.
        /// </summary>
        public static void WriteStartElementStart(this TextWriter writer, string name)
        {
            writer.Write("<" + name);
        }

        public static void WriteAttributeString(this TextWriter writer, string name, string value)
        {
            writer.Write(" " + name + "=\"" + value + "\"");
        }

        public static void WriteStartElementEnd(this TextWriter writer)
        {
            writer.Write(">");
        }

        public static void WriteStartElement(this TextWriter writer, string name)
        {
            writer.Write("<" + name + ">");
        }

        public static void WriteElementString(this TextWriter writer, string name, string value)
        {
            writer.Write("<" + name + ">" + value + "</" + name + ">");
        }

        public static void WriteEmptyElement(this TextWriter writer, string name)
        {
            writer.Write("<" + name + " />");
        }

        public static void WriteEndElement(this TextWriter writer, string name)
        {
            writer.Write("</" + name + ">");
        }

        public static void WriteEndDocument(this TextWriter writer)
        {
            writer.WriteLine();
            writer.Flush();
        }
    }
}
