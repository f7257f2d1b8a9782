/*
 * Provides the stream and byte layer for file parsers: every read, write and seek goes through
 * GetDataStream, which returns either the file stream opened by OpenFile or the in-memory stream,
 * depending on UseMemoryStream. In file mode FileName must be set and OpenFile or Open called
 * before any read, with CloseFile afterwards; in memory mode both leave the stream alone and the
 * caller fills MemoryStream instead. The marshalling helpers turn byte arrays into layout-defined
 * structures and back, GetFileType and GetFileVersion read the first two big-endian 16-bit words,
 * and derived classes put their parsing in Parse.
 */
using System;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;

using BralaNex.Diagnostics;

namespace MIREVEX.BaseModule.DataFiles
{
    public class ChecksumException : System.ApplicationException
    {
        public ChecksumException(string message)
            : base(message)
        {
        }
    }

    //
    // Use to inform our routine that this file object is invalid
    //
    public class SLMObjectException : System.ApplicationException
    {
        public SLMObjectException(string message)
            : base(message)
        {
        }
    }

    /**************************************************************************/
    /*! \brief    This is the Base Class For all other file parsing classes	
        **************************************************************************/

    public class SPFile
    {
        #region Constants                
        private const int SizeofUshort = 2;

        #endregion
        #region Fields
        private string _fileName;                    //!m_FileName      the filename under analysis
        /// <summary>
        /// Stays null until OpenFile runs in file mode, so reads through it need the file to be
        /// opened first.
        /// </summary>
        private System.IO.FileStream _stream;        //!m_FileStream    the file stream 
        
        // If MemoryStream is true then reading SQL records, don't actually read from disk
        private bool _useMemoryStream;               //!m_UseMemoryStream  Flag to use memory streams                           
        /// <summary>
        /// Created empty in the constructor, so memory mode works even when no stream is assigned.
        /// </summary>
        protected MemoryStream _memoryStream;
        #endregion

        /////////////////////////////////////////////////////////////////////////
        //
        // Constructors
        //
        #region Constructors
        public SPFile()
        {
            _fileName = string.Empty;
            _useMemoryStream = false;
            _memoryStream = new MemoryStream();            
        }
        #endregion
        #region Properties        
        /////////////////////////////////////////////////////////////////////////
        //
        // Public properties accessors
        //        
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }
        /// <summary>
        /// Both values come from whichever stream UseMemoryStream currently selects.
        /// </summary>
        protected long CurrentOffset
        {
            get
            {
                Stream stream = this.GetDataStream();
                return stream.Position;
            }
        }
        protected long Size
        {
            get
            {
                Stream stream = this.GetDataStream();
                return stream.Length;
            }
        }
        /// <summary>
        /// Set this before opening and reading: it decides whether OpenFile touches the disk and
        /// which stream every later read uses.
        /// </summary>
        public bool UseMemoryStream
        {
            get { return _useMemoryStream; }
            set { _useMemoryStream = value; }
        }
        public MemoryStream MemoryStream
        {
            get { return _memoryStream; }
            set { _memoryStream = value; }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////////
        //
        // Protected Helper Methods
        //
    
        /**************************************************************************/
        /*! \brief    Copies the data bytes into an instance of a structure
         *
         * Description: The caller passes in the data bytes, an offset and the
         *  type of the structure.  This method then copies the bytes from
         *  the offset into a new instance of that structure.
         **************************************************************************/
        protected Object CopyBytesToStructure(ref byte[] Data, int Offset, Type type)
        {
            // At most the structure's size is copied; when fewer bytes remain after Offset, only
            // those are copied, so a 16-byte structure read from a 10-byte array copies 10 bytes.
            int iSize = Marshal.SizeOf(type);

            IntPtr ptr = Marshal.AllocHGlobal(iSize);
            Object test = Activator.CreateInstance(type);
            try
            {
                Marshal.Copy(new byte[iSize], 0, ptr, iSize);
                Marshal.Copy(Data, Offset, ptr, iSize > Data.Length - Offset ? Data.Length - Offset : iSize);

			    test = Marshal.PtrToStructure( ptr, type );
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown, and the finally block frees the unmanaged
                // block either way.
                ExTrace.ShowException(ex);
                throw;
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return test;
        }
        protected object GetEmptyStructure(Type type)
        {
            // Same zero-filling approach as in SESParser: an all-zero block of the marshalled size
            // is read into a new instance of the type.
            int iSize = Marshal.SizeOf(type);
            object obj = Activator.CreateInstance(type);
		    IntPtr ptr = Marshal.AllocCoTaskMem(iSize);
            byte[] buffer = new byte[iSize];
            buffer.Initialize();
		    Marshal.Copy( buffer, 0, ptr, iSize );	    
            obj = Marshal.PtrToStructure( ptr, type );
		    Marshal.FreeCoTaskMem(ptr);
            return obj;
        }
        /**************************************************************************/
        /*! \brief   This is the method that copies the data based upon 
         *            a structure to the byte array
         **************************************************************************/
        protected byte[] CopyStructureToBytes(object objStructure, System.Type type)
        {						
        	// The returned array has exactly Marshal.SizeOf(type) bytes, laid out as the
        	// marshaller arranges the structure.
        	int iSize = Marshal.SizeOf(type);
		
		    IntPtr ptr = Marshal.AllocCoTaskMem(iSize);

		    Marshal.StructureToPtr(objStructure, ptr, true);
		
            byte[] bytes = new byte[iSize];
		    Marshal.Copy( ptr, bytes, 0, iSize );
		
		    Marshal.FreeCoTaskMem(ptr);
            return bytes;
        }
        /**************************************************************************/
        /*! \brief    This is the method that manages the opening of 
         *             the datafile
         **************************************************************************/
        protected void OpenFile(bool openAsWrite)
        {
            // In memory mode nothing is opened and FileName is not checked.
            if (!_useMemoryStream)
            {
                // Make sure a file name was provided
                if (string.IsNullOrEmpty(_fileName))
                {
                    throw new System.ArgumentException("File name not set");
                }
                // open the file and set the stream object
                if (openAsWrite)
                {
                    // FileMode.Create replaces any existing file with an empty one.
                    _stream =
                        System.IO.File.Open(_fileName, System.IO.FileMode.Create,
                                            System.IO.FileAccess.Write);
                }
                else
                {

                    // Read mode needs the file to exist already.
                    _stream =
                        System.IO.File.Open(_fileName, System.IO.FileMode.Open,
                                            System.IO.FileAccess.Read);
                }
            }
        }
        /**************************************************************************/
        /*! \brief    This is the method that manages the opening of 
         *             the datafile
         * 
         * Description: Use to open the file for the Points button and Import Button
         **************************************************************************/
        public bool Open()
        {
            bool bReturn = false;

            // Any failure is logged and reported as false instead of being thrown.
            try
            {
                this.OpenFile(false);
                bReturn = true;
            }
            catch (Exception ex)
            {
                ExTrace.ShowException(ex);                
            }
            return bReturn;
        }
        /**************************************************************************/
        /*! \brief    This is the method that closes the file
         **************************************************************************/
        protected void CloseFile()
        {
            // The memory stream is never closed here, so its contents stay readable after Close.
            if (!_useMemoryStream)
            {
                _stream.Close();
            }
        }
        /**************************************************************************/
        /*! \brief    This is the method that manages the closing the
         *             the datafile
         * 
         * Description: Use to close the file for the Points button and Import Button
         **************************************************************************/
        public void Close()
        {
            this.CloseFile();
        }
        /**************************************************************************/
        /*! \brief    This is the method that reads the whole data file
         *            from its beginning
         **************************************************************************/
        protected byte[] ReadFile()
        {
            Stream fs = this.GetDataStream();
            // Reads the whole stream from offset 0; Convert.ToInt32 throws OverflowException when
            // the length exceeds int.MaxValue.
            return this.ReadFile(0, Convert.ToInt32(fs.Length));
        }
        /**************************************************************************/
        /*! \brief    This is the method that does the actual reading of the 
         *            data file from the provided offet
         **************************************************************************/
        protected byte[] ReadFile(int offset, int size)
        {            
            Stream fs = this.GetDataStream();
            // The offset is always counted from the start of the stream, whatever the current
            // position.
            fs.Seek(offset, System.IO.SeekOrigin.Begin);
            return ReadFile(size);
        }
        protected byte[] ReadFile(int size)
        {
            Stream fs = this.GetDataStream();            
            byte[] buffer = new byte[size];
            int iReadCount = fs.Read(buffer, 0, buffer.Length);
            // The zero-length check runs after the read, so an empty stream throws here for any
            // size.
            if (fs.Length == 0)
            {
                throw new System.Exception("Zero length data file detected");
            }
            // A short read throws only when the stream has reached its end: with 10 bytes,
            // position 8 and size 4, two bytes are read, position becomes 10 and the call throws.
            // A short read before the end returns the full-size buffer with zeros at the tail.
            if (iReadCount != buffer.Length && fs.Position >= fs.Length)
            {
                throw new System.Exception("An attempt was made to read beyond the end of the file");
            }
            return (buffer);
        }
        /**************************************************************************/
        /*! \brief    This is the method that does the actual writing of the 
         *            data file
         *
         * Description:  This method assumes that the calling method
         *   had already positioned the file to the proper offset 
         **************************************************************************/
        protected void WriteFile(byte[] data)
        {
            // Writes at the current position; the caller seeks first.
            Stream fs = this.GetDataStream();
            fs.Write(data, 0, data.Length);
        }
        /**************************************************************************/
        /*! \brief    Seek past the number of bytes specified by the Value
         *            parameter from the point of reference 
         **************************************************************************/
        protected void Seek(long lOffset, System.IO.SeekOrigin Origin)
        {
            Stream fs = this.GetDataStream();
            fs.Seek(lOffset, Origin);
        }

        //
        // These two methods can be reused for all headers
        //
        /**************************************************************************/
        /*! \brief   Method to retrieve the file version ID 
        **************************************************************************/
        public int GetFileType()
        {
            // Always reads from the start of the stream, whatever the current position.
            this.Seek(0, SeekOrigin.Begin);
            byte[] data = ReadFile(SizeofUshort);
            if (data.Length != 2)
            {
                return (-1);
            }
            // The two bytes are combined big-endian: bytes 0x12 then 0x34 give 0x1234, which is
            // 4660.
            return Convert.ToInt32((data[0] << 8) | data[1]);
        }
        /**************************************************************************/
        /*! \brief    This is the method that returns the data file version
         **************************************************************************/
        public int GetFileVersion()
        {
            // The version is the second 16-bit word, bytes 2 and 3, combined big-endian in the
            // same way as the file type.
            this.Seek(SizeofUshort, SeekOrigin.Begin);
            byte[] data = ReadFile(SizeofUshort);
            if (data.Length != 2)
            {
                return (-1);
            }
            return Convert.ToInt32((data[0] << 8) | data[1]);
        }
        /**************************************************************************/
        /*! \brief   Virtual function overridden by derived classes
         *		
         * Description: 	Parse through the data file and 
         *	  retrieving the relevant data.
         **************************************************************************/
        public virtual void Parse()
        {
        }

        #region Helper Methods
        protected void ValidateDateTime(DateTime dt, string timeTypePrompt, int studyIndex)
        {
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Chooses the stream on every call, so changing UseMemoryStream redirects all later reads,
        /// writes and seeks.
        /// </summary>
        private System.IO.Stream GetDataStream()
        {
            System.IO.Stream retObj;
            if (!_useMemoryStream)
            {
                retObj = _stream;
            }
            else
            {
                retObj = _memoryStream;
            }
            return retObj;
        }
        #endregion        
    }
}
