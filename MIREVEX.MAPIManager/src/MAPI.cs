/*
 * Sends e-mail through the system's Simple MAPI (MAPI32.DLL, MAPISendMail): the user's mail program opens a new
 * message with the given subject, text and attached files, for the user to address and send. Windows only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace MIREVEX.MAPIManager
{
    /// <summary>
    /// Keeps attachment paths across calls, and every SendMailPopup attaches the whole list.
    /// Nothing in this class removes entries, so files added for one message are still attached to
    /// any later message sent from the same instance.
    /// </summary>
    public class MAPI
    {
        #region Simple MAPI

        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG = 0x00000008;

        /// <summary>
        /// The sequential ANSI layout lets the marshaller pass this class as the native
        /// MapiMessage, with its strings as ANSI pointers. RecipCount and Recips stay zero, so the
        /// user addresses the message in the mail program.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int Reserved;
            public string Subject;
            public string NoteText;
            public string MessageType;
            public string DateReceived;
            public string ConversationID;
            public int Flags;
            public IntPtr Originator;
            public int RecipCount;
            public IntPtr Recips;
            public int FileCount;
            public IntPtr Files;
        }

        /// <summary>
        /// This is one element of the native attachment array. Position -1 tells MAPI not to place
        /// the attachment inside the message text, and FileName is the name shown for the
        /// attachment.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int Reserved;
            public int Flags;
            public int Position;
            public string PathName;
            public string FileName;
            public IntPtr FileType;
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        #endregion

        #region Fields

        private readonly List<string> _attachments = new List<string>();
        private int _lastError;

        /// <summary>
        /// The table is indexed by the Simple MAPI return code: code 0 is "OK", 1 is "User abort",
        /// and so on up to 26, "Not supported".
        /// </summary>
        private static readonly string[] _errors =
        {
            "OK", "User abort", "General MAPI failure", "MAPI login failure", "Disk full", "Insufficient memory",
            "Access denied", "-unknown-", "Too many sessions", "Too many files were specified",
            "Too many recipients were specified", "A specified attachment was not found", "Attachment open failure",
            "Attachment write failure", "Unknown recipient", "Bad recipient type", "No messages", "Invalid message",
            "Text too large", "Invalid session", "Type not supported", "A recipient was specified ambiguously",
            "Message in use", "Network failure", "Invalid edit fields", "Invalid recipients", "Not supported"
        };

        #endregion

        #region Public Members

        /// <summary>
        /// Attaches a file to the message.
        /// </summary>
        public void AddAttachment(string path)
        {
            _attachments.Add(path);
        }

        /// <summary>
        /// Opens the mail program's window for a new message with the subject, text and attachments.
        /// </summary>
        /// <returns>0 when the message was handed on; else the Simple MAPI error (GetLastError tells it).</returns>
        public int SendMailPopup(string subject, string body)
        {
            MapiMessage message = new MapiMessage { Subject = subject, NoteText = body };
            // This is the unmanaged size of one file entry. Entry i starts i * size bytes into the
            // block.
            int size = Marshal.SizeOf(typeof(MapiFileDesc));
            IntPtr files = IntPtr.Zero;
            try
            {
                if (_attachments.Count > 0)
                {
                    // All entries go into one contiguous block, because MAPI reads Files as an
                    // array of FileCount entries.
                    files = Marshal.AllocHGlobal(size * _attachments.Count);
                    for (int index = 0; index < _attachments.Count; index++)
                    {
                        MapiFileDesc file = new MapiFileDesc { Position = -1, PathName = _attachments[index], FileName = Path.GetFileName(_attachments[index]) };
                        // Passing false means nothing is freed first, since the block is freshly
                        // allocated.
                        Marshal.StructureToPtr(file, new IntPtr(files.ToInt64() + index * size), false);
                    }
                    message.FileCount = _attachments.Count;
                    message.Files = files;
                }

                // A zero session lets MAPI log on by itself. MAPI_LOGON_UI allows it to prompt for
                // that, and MAPI_DIALOG opens the message window for the user.
                _lastError = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
                return _lastError;
            }
            finally
            {
                // This cleanup also runs when MAPISendMail throws, for example when MAPI32.DLL
                // cannot be loaded.
                if (files != IntPtr.Zero)
                {
                    for (int index = 0; index < _attachments.Count; index++)
                    {
                        // This frees the ANSI strings that StructureToPtr allocated for PathName
                        // and FileName, which must happen before the block holding their pointers
                        // is released.
                        Marshal.DestroyStructure(new IntPtr(files.ToInt64() + index * size), typeof(MapiFileDesc));
                    }
                    Marshal.FreeHGlobal(files);
                }
            }
        }

        /// <summary>
        /// The text of the last error of SendMailPopup.
        /// </summary>
        public string GetLastError()
        {
            // Codes outside 0..26 get a generic text; for example, 30 gives "MAPI error 30".
            // Before any send, _lastError is 0 and this returns "OK".
            return (_lastError >= 0 && _lastError < _errors.Length) ? _errors[_lastError] : "MAPI error " + _lastError;
        }

        #endregion
    }
}
