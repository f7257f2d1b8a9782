/*
 * Provides per-screen help content as RTF text, plus a help icon. The static constructor fills a
 * keyword array whose positions match the QuickHelpSelection values, then reads an embedded binary
 * resource into a keyword-to-content dictionary. GetContentText turns an enum value into an array
 * index, takes the keyword there and looks it up, falling back to a localized "not found" RTF
 * document. If loading fails, only the entries read before the failure stay in the dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
                        using System.Windows.Controls;
                        using MIREVEX.CommonClasses;

namespace QuickHelpManager
{
    #region Enums
    /// <summary>
    /// Each member's numeric value is used as an index into Keywords, so members and keywords must
    /// stay in the same order.
    /// </summary>
    public enum QuickHelpSelection
    {
        None = 0                        //No support, empty document
        , LicenseAndRegister
        , AboutDMSSoftwareSuite
        , DataViewer
        , CommunicationSetup
        , LogData
        , PanelManager
        , PanelManager_PanelArea
        , SessionDownloadDispatcher
        , FirmwareUpdate
    }
    #endregion //Enums

    public class QuickHelpEngine
    {
        #region Constants
        private const string IMAGE_FILE_NAME = "HelpIcon.png";  //The name of the embedded help-icon.
        private const string IMAGE16_FILE_NAME = "HelpIcon16.png";  //The name of the embedded help-icon.
        private const string NoneSelectedKeyword = "__NoneSelected__";
        /// <summary>
        /// Minimal RTF document shown as fallback content; \fs40 sets the font size in half-points,
        /// so the message appears at 20 pt.
        /// </summary>
        private static readonly string EmptyRTF = string.Format(@"{{\rtf  {{\fonttbl {{\f0 Times New Roman;}}}} \f0\fs40 {0} }}", MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Content not found!"));
        private const string resourceName = @"DMS_HelpLookup.bin";

        #region Keywords
        private static Dictionary<string, string> _lookup = new Dictionary<string, string>();
        private static string[] Keywords { get; set; }
        static QuickHelpEngine()
        {
            // Each position must match the enum value it serves, e.g. PanelManager = 6 maps to
            // "Panel Manager"; a new enum member needs a keyword at the same index.
            Keywords = new string[]
            {
                NoneSelectedKeyword,
                "License And Register",
                "About DMS Software Suite",
                "DataViewer",
                "Communication Setup",
                "Logged Data",
                "Panel Manager",
                "Panel Manager - Panel Area",
                "Session Download Dispatcher",
                "Firmware Update"
            };

            // Exceptions are swallowed so the type still initializes and lookups just return the
            // fallback text.
            try
            {
                //Loading help-material from the embedded resource.
                Type type = typeof(QuickHelpEngine);
                String name = type.Namespace;
                Assembly assembly = type.Assembly;
                // If no resource has this name the stream is null, and the resulting exception in
                // BuildLookupList is caught below.
                using (Stream stream = assembly.GetManifestResourceStream(name + "." + resourceName))
                {
                    BuildLookupList(stream);
                }
            }
            catch
            {
            }
        }
        #endregion //Keywords
        #endregion //Constants

        #region PublicMethods
        public static string GetContentText(QuickHelpSelection value)
        {
            String content = EmptyRTF;

            Int32 indexOfKeyword = (Int32)value;
            // Guards against integers cast to QuickHelpSelection that have no keyword.
            if (indexOfKeyword >= 0 && indexOfKeyword < Keywords.Length)
            {
                String keyword = Keywords[indexOfKeyword];
                if (_lookup.ContainsKey(keyword))
                {
                    content = _lookup[keyword];
                }
            }

            return content;
        }
        #region QuickHelpIcon
        public static Image FetchQuickHelpIcon(Int32 size)
        {
            string assemblyName = typeof(QuickHelpEngine).Namespace;
            // Any size other than 16 gets the default icon.
            string imageFileName = size == 16 ? IMAGE16_FILE_NAME : IMAGE_FILE_NAME;

            return ImageUtils.LoadImage(assemblyName, imageFileName);
        }
        #endregion //QuickHelpIcon
        #endregion //PublicMethods

        #region PrivateMethods
        #region Help Resources
        /// <summary>
        /// The resource is a sequence of keyword/content string pairs read until the stream ends.
        /// The first entry for a keyword wins, and the none keyword is seeded first so the resource
        /// cannot replace it.
        /// </summary>
        private static void BuildLookupList(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            _lookup.Clear();
            _lookup.Add(NoneSelectedKeyword, EmptyRTF);
            long length = stream.Length;
            while (stream.Position < length)
            {
                String keyword = ReadString(reader);
                String content = ReadString(reader);
                if (keyword != null && content != null && _lookup.ContainsKey(keyword) == false)
                {
                    _lookup.Add(keyword, content);
                }
            }
        }
        private static String ReadString(BinaryReader reader)
        {
            // Each string is a little-endian 4-byte byte count followed by that many UTF-8 bytes;
            // a truncated pair throws, and the static constructor catches it.
            Int32 length = reader.ReadInt32();
            Byte[] textBytes = reader.ReadBytes(length);
            return System.Text.Encoding.UTF8.GetString(textBytes, 0, length);
        }
        #endregion
        #endregion
    }
}
