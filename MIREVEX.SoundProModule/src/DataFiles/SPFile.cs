/*
 * Reads and writes the meters' binary data files through a single backing stream. UseMemoryStream
 * selects either a FileStream opened from FileName or the MemoryStream held in memoryStream. Every
 * read, write, seek, position and length call goes to whichever stream the flag selects at that
 * moment. Subclasses open the stream, pull raw bytes with ReadFile and Seek, and convert them to
 * sequential structures with CopyBytesToStructure; writing runs the reverse way through
 * CopyStructureToBytes and WriteFile. The header holds a two-byte type at offset 0 and a two-byte
 * version at offset 2, each with the high byte first.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using BralaNex.Diagnostics;

namespace MIREVEX.SoundProModule.DataFiles
{
    /// <summary>
    /// An SPFile is a base class that represents all of the lower level logic to 
    /// read and write SLM files created by SLIII devices.
    /// 
    /// </summary>
    public class SPFile
    {
        /// <summary>
        /// Stays null until OpenFile runs with memory mode off. Every stream-using member
        /// dereferences it in file mode, so OpenFile must come first.
        /// </summary>
        private FileStream _FileStream;

		private bool _UseMemoryStream;
		protected MemoryStream _MemoryStream;

		/// <summary>
		/// Constructor for the object.
		/// </summary>
        public SPFile()
        {
			_FileName = "";

			_UseMemoryStream = false;
			// An empty in-memory stream is created here, but memory mode is off until
			// UseMemoryStream is set.
			_MemoryStream = new MemoryStream();
		}

        /// <summary>
        /// Given a specified structure type, this function will be used to return a structure with 
        /// the specified data data.
        /// </summary>
        /// <param name="Data">Data to copy to the returned structure.</param>
        /// <param name="Offset">Offset in the data.</param>
        /// <param name="type">Type structure to create.</param>
        /// <returns>Structure filled with the specified data.</returns>
        protected object CopyBytesToStructure(ref byte[] Data, int Offset, Type type)
        {
            // Allocates an unmanaged block of the structure's marshalled size, copies bytes into
            // it starting at Offset, and lets PtrToStructure build the result. The finally block
            // frees the block on success and on failure.
            int iStructSize = Marshal.SizeOf(type);
            IntPtr lpStruct = Marshal.AllocHGlobal(iStructSize);
            object objStructure = Activator.CreateInstance(type);

            try
            {
                // When fewer bytes than the structure's size remain after Offset, only those are
                // copied. Any exception is reported through ExTrace and rethrown.
                Marshal.Copy(new byte[iStructSize], 0, lpStruct, iStructSize);
                Marshal.Copy(Data, Offset, lpStruct, (iStructSize > Data.Length - Offset ? Data.Length - Offset : iStructSize));
                objStructure = Marshal.PtrToStructure(lpStruct, type);
            }
            catch (Exception e)
            {
                ExTrace.ShowException(e);
                throw;
            }
            finally
            {
                //We no longer need the unmanaged memory
                Marshal.FreeHGlobal(lpStruct);
            }

            return objStructure;
        }

        /// <summary>
        /// Returns an empty structure of the specified type populated with zeros.
        /// </summary>
        /// <param name="type">Type to populate as a structure.</param>
        /// <returns>Initialized structure of the specified type.</returns>
        protected object GetEmptyStructure(Type type)
        {
            // The zero buffer is copied into unmanaged memory, and the structure is built from it;
            // the type may be a class with sequential or explicit layout or a value type.
            int iStructSize = Marshal.SizeOf(type);
            object objStructure = Activator.CreateInstance(type);
            IntPtr lpData = Marshal.AllocCoTaskMem(iStructSize);
            byte[] cBuffer = new byte[iStructSize];

            cBuffer.Initialize();
            Marshal.Copy(cBuffer, 0, lpData, iStructSize);
            objStructure = Marshal.PtrToStructure(lpData, type);
            Marshal.FreeCoTaskMem(lpData);
            return objStructure;
        }

        /// <summary>
        /// Given an object of a specified type, this function will convert that object to an array of 
        /// bytes.
        /// </summary>
        /// <param name="objStructure">Structure of the specified type to convert to a byte array.</param>
        /// <param name="type">Type of the structure.</param>
        /// <returns>Byte array resulting from the converted structure.</returns>
        protected byte[] CopyStructureToBytes(object objStructure, Type type)
        {
            // Inverse of CopyBytesToStructure: the result is always exactly Marshal.SizeOf(type)
            // bytes in marshalled layout.
            int iStructSize = Marshal.SizeOf(type);
            IntPtr lpData = Marshal.AllocCoTaskMem(iStructSize);

            // Marshal the bytes and copy everything into buffer
            Marshal.StructureToPtr(objStructure, lpData, true);

            byte[] cBuffer = new byte[iStructSize];
            Marshal.Copy(lpData, cBuffer, 0, iStructSize);

            // We no longer need the unmanaged memory
            Marshal.FreeCoTaskMem(lpData);

            return cBuffer;
        }

		/// <summary>
		/// Function Open/Creates a file for the project.
		/// 
		/// bWrite Determines whether the file is to be opened for 
		/// reading or writing
		/// </summary>
		protected void OpenFile(bool bWrite) 
		{
			// In memory mode this does nothing. In file mode it throws ArgumentException when
			// FileName is empty.
			if (!_UseMemoryStream)
			{
				if (_FileName == "")
					throw new ArgumentException("File name not set");
				// Write mode uses FileMode.Create, which truncates an existing file. Read mode
				// uses FileMode.Open, which throws if the file is missing.
				if (bWrite)
					_FileStream = System.IO.File.Open(_FileName, FileMode.Create, FileAccess.Write);
				else
					_FileStream = System.IO.File.Open(_FileName, FileMode.Open, FileAccess.Read);
			}
		}

        /// <summary>
        /// Opens for reading only. Any exception is reported through ExTrace and turned into a
        /// false return.
        /// </summary>
        public bool Open()
        {
            bool bOK = false;

            try
            {
                OpenFile(false);
                bOK = true;
            }
            catch (Exception e)
            {
                ExTrace.ShowException(e);
            }
            return bOK;
        }

		/// <summary>
		/// Function CloseFile closes an opened filestream.
		/// </summary>
		protected void CloseFile() 
		{
			// The memory stream is left open. In file mode, calling this before OpenFile throws
			// NullReferenceException.
			if (!_UseMemoryStream)
			{
				_FileStream.Close();
			}
		}

        public void Close()
        {
            CloseFile();
        }

		/// <summary>
		/// Function ReadFile reads the entire file into an array of bytes and return them.
		/// </summary>
		protected byte[] ReadFile()
		{
			Stream strm = (_UseMemoryStream) ? ((Stream)_MemoryStream) : (Stream)_FileStream;

			// Reads the whole stream from offset 0. Convert.ToInt32 throws OverflowException for
			// streams longer than int.MaxValue bytes.
			byte[] Buffer = this.ReadFile(0, Convert.ToInt32(strm.Length));
			return Buffer;
		}

		/// <summary>
		/// Function ReadFile reads a section of the file at the requested offset 
		/// for the requested size and returns the bytes read.
		/// </summary>
		/// <param name="iOffset">Where to start reading the file</param> 
		/// <param name="iSize">How many bytes to read</param>

		protected byte[] ReadFile(Int32 iOffset, Int32 iSize) 
		{
			Stream strm = (_UseMemoryStream) ? ((Stream)_MemoryStream) : (Stream)_FileStream;

			strm.Seek(iOffset, System.IO.SeekOrigin.Begin);

			byte[] Buffer = this.ReadFile(iSize);
			return Buffer;
		}


		/// <summary>
		/// Same as above except reads from the current offset rather than starting over 
		/// at the beginning.
		/// </summary>
		protected byte[] ReadFile(Int32 iSize) 
		{
			Stream strm = (_UseMemoryStream) ? ((Stream)_MemoryStream) : (Stream)_FileStream;
			byte[] Buffer = new byte[iSize];

			// A single Read call may return fewer bytes than asked for. The buffer is still iSize
			// long, and its unread tail stays zero.
			Int32 NumRead = strm.Read(Buffer, 0, Buffer.Length);
			if (strm.Length == 0)
			{
				throw new System.Exception("Zero length data file detected");
			}

			// A short read throws only when the position has reached the end. For example, with a
			// 10-byte stream at position 8, ReadFile(4) reads 2 bytes, reaches position 10 and
			// throws.
			if (NumRead != Buffer.Length && (strm.Position >= strm.Length))
			{
				throw new System.Exception("An attempt was made to read beyond the end of the file");
			}

			return Buffer;
		}


		/// <summary>
		/// Function WriteFile takes in a byte array and writes that data 
		/// with no processing to the file at the current offset.
		/// </summary>
		protected void WriteFile(Byte[] Data) 
		{
			Stream strm = (_UseMemoryStream) ? ((Stream) _MemoryStream) : (Stream)_FileStream;
			
			strm.Write(Data, 0, Data.Length);
		}

        protected void Seek(long lOffset, SeekOrigin Origin)
        {
            Stream strm = (_UseMemoryStream) ? ((Stream)_MemoryStream) : (Stream)_FileStream;

            strm.Seek(lOffset, Origin);
        }

		public int GetFileType()
		{
			int type;

			// Moves the stream to offset 0 and leaves it at offset 2 afterwards.
			this.Seek(0, SeekOrigin.Begin);
			byte [] bytes = this.ReadFile(2);


			if (bytes.Length != 2)
			{
				type = -1;
			}
			else
			{
				// The first byte is the high byte: bytes 0x01, 0x02 give 258.
				type = ((int)bytes[0] << 8 | (int)bytes[1]);
			}
			return type;
		}

		public int GetFileVersion()
		{
			int type;

			// Same decoding as GetFileType at offset 2, which leaves the stream at offset 4.
			this.Seek(2, SeekOrigin.Begin);
			byte [] bytes = this.ReadFile(2);


			if (bytes.Length != 2)
			{
				type = -1;
			}
			else
			{
				type = ((int)bytes[0] << 8 | (int)bytes[1]);
			}
			return type;
		}

		/// <summary>
		/// Empty virtual hook; subclasses override it to decode their own file layout.
		/// </summary>
		public virtual void Parse()
		{

		}



		protected void ValidateDateTime(DateTime dt, string timeTypePrompt, int studyIndex)
		{
		}


		
      #region Properties

		public string FileName
		{
			get{return _FileName;}
			set{_FileName=value;}
		}

		protected long CurrentOffset
		{
			get
			{
                Stream strm = (_UseMemoryStream) ? ((Stream)_MemoryStream) : (Stream)_FileStream;
				return strm.Position;
			}
		}

        protected long Size
        {
            get
            {
                Stream strm = (_UseMemoryStream) ? ((Stream)_MemoryStream) : (Stream)_FileStream;
                return strm.Length;
            }
        }

		/// <summary>
		/// Switching this flag redirects all later stream calls. Each stream keeps its own
		/// position.
		/// </summary>
		public bool UseMemoryStream
		{
			get{return _UseMemoryStream;}
			set{_UseMemoryStream=value;}
		}

		/// <summary>
		/// Setting this replaces the stream the constructor created.
		/// </summary>
		public MemoryStream memoryStream
		{
			get{return _MemoryStream;}
			set{_MemoryStream = value;}
		} 

		#endregion

        #region Member Variables

        private string _FileName;
        #endregion
    }

    /// <summary>
    /// The exception specific for object size problems.
    /// </summary>
    public class SLMObjectException : System.ApplicationException 
    {
        public SLMObjectException(string message) : base(message) 
        {
        }	
    }

    /// <summary>
    /// The exception specific for checksum problems.
    /// </summary>
    public class ChecksumException : System.ApplicationException 
    {
        public ChecksumException(string message) : base(message)
        {
        }
    }
}
