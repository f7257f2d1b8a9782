using System.IO;
using System.Text;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// A StringWriter that reports the given encoding, so that an XmlWriter over it declares that
    /// encoding (a plain StringWriter always reports UTF-16).
    /// </summary>
    public class StringWriterWithEncoding : StringWriter
    {
        #region Private Members

        private readonly Encoding _encoding;

        #endregion

        #region Constructors

        public StringWriterWithEncoding(StringBuilder builder, Encoding encoding)
            : base(builder)
        {
            _encoding = encoding;
        }

        #endregion

        #region Public Members

        public override Encoding Encoding
        {
            get { return _encoding; }
        }

        #endregion
    }
}
