/*
 * Resolves XML external references to resource streams embedded in this assembly rather than
 * loading them from their URI.
 */
using System;
using System.Xml;
using System.Reflection;
using System.IO;

namespace MIREVEX.ReportManager
{
    public class EmbeddedResourceResolver : XmlUrlResolver
    {
        public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
        {
            Assembly _assembly = Assembly.GetExecutingAssembly();
            // Only the URI's file name is used, prefixed by this type's namespace; an unmatched
            // name yields a null stream.
            Stream _stream = _assembly.GetManifestResourceStream(this.GetType(), Path.GetFileName(absoluteUri.AbsolutePath));
            return _stream;
        }
    }
}
