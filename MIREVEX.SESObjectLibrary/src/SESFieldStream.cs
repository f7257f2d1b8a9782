namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System;
    using System.IO;
    using System.Text;
    #endregion

    /// <summary>
    /// Reads a record's fields from an object body, or writes them into a new one, in the big-endian
    /// forms listed in SESObject. Each record names its fields once, in Transfer, and the same calls
    /// read when the stream was made from a body and write when it was made empty.
    /// </summary>
    internal sealed class SESFieldStream
    {
        #region Private fields
        private readonly byte[] _body;
        private int _position;
        private readonly MemoryStream _output;
        #endregion

        #region Constructors
        /// <summary>
        /// A stream that reads the fields of body.
        /// </summary>
        public SESFieldStream(byte[] body)
        {
            _body = body;
        }

        /// <summary>
        /// A stream that collects written fields; ToArray returns them.
        /// </summary>
        public SESFieldStream()
        {
            _output = new MemoryStream();
        }
        #endregion

        #region Properties
        public bool IsReading
        {
            get { return _output == null; }
        }
        #endregion

        #region Public methods
        public byte[] ToArray()
        {
            return _output.ToArray();
        }

        public void Byte(ref byte value)
        {
            value = (byte)Number(value, 1);
        }

        public void Bool(ref bool value)
        {
            value = Number(value ? 1u : 0u, 1) != 0;
        }

        public void UInt16(ref ushort value)
        {
            value = (ushort)Number(value, 2);
        }

        public void Int16(ref short value)
        {
            value = (short)Number((ushort)value, 2);
        }

        public void UInt32(ref uint value)
        {
            value = Number(value, 4);
        }

        public void Enum<T>(ref T value) where T : struct, System.Enum
        {
            value = (T)System.Enum.ToObject(typeof(T), Number(Convert.ToUInt32(value), 1));
        }

        public void Date(ref SPDate value)
        {
            value.Seconds = Number(value.Seconds, 4);
        }

        public void Text(ref string value)
        {
            if (IsReading)
            {
                value = Encoding.ASCII.GetString(Take((int)Number(0, 1)));
                return;
            }
            byte[] bytes = Encoding.ASCII.GetBytes(value ?? string.Empty);
            if (bytes.Length > byte.MaxValue)
            {
                throw new SESException("Text too long to store: " + value);
            }
            Number((uint)bytes.Length, 1);
            _output.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// The count of a list that follows: written as given, or read from the body.
        /// </summary>
        public int Count(int count)
        {
            return (int)Number((uint)count, 2);
        }

        public void Accumulator(ref Accumulator6 value)
        {
            if (IsReading)
            {
                value = new Accumulator6();
            }
            UInt16(ref value._Acc1);
            UInt16(ref value._Acc2);
            UInt16(ref value._Acc3);
            UInt16(ref value._Acc4);
            UInt16(ref value._Acc5);
            UInt16(ref value._Acc6);
        }

        public void Accumulator(ref Accumulator12Packed value)
        {
            if (IsReading)
            {
                value = new Accumulator12Packed();
            }
            Byte(ref value._Acc0);
            Byte(ref value._Acc1);
            Byte(ref value._Acc2);
            Byte(ref value._Acc3);
            Byte(ref value._Acc4);
            Byte(ref value._Acc5);
            Byte(ref value._Acc6);
            Byte(ref value._Acc7);
            Byte(ref value._Acc8);
            Byte(ref value._Acc9);
            Byte(ref value._Acc10);
            Byte(ref value._Acc11);
        }

        /// <summary>
        /// 16-bit samples filling the rest of the body. bigEndian false keeps each word as stored, the
        /// first byte as its low byte.
        /// </summary>
        public void Words(ref ushort[] value, bool bigEndian)
        {
            if (IsReading)
            {
                value = new ushort[(_body.Length - _position) / 2];
            }
            for (int i = 0; i < value.Length; ++i)
            {
                ushort word = bigEndian ? value[i] : QBitConverter.UInt16SwapEndianess(value[i]);
                UInt16(ref word);
                value[i] = bigEndian ? word : QBitConverter.UInt16SwapEndianess(word);
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Reads a big-endian number of size bytes, or writes value in that form and returns it.
        /// </summary>
        private uint Number(uint value, int size)
        {
            if (IsReading)
            {
                value = 0;
                foreach (byte b in Take(size))
                {
                    value = (value << 8) | b;
                }
            }
            else
            {
                for (int shift = (size - 1) * 8; shift >= 0; shift -= 8)
                {
                    _output.WriteByte((byte)(value >> shift));
                }
            }
            return value;
        }

        private byte[] Take(int count)
        {
            if (_position + count > _body.Length)
            {
                throw new SESException("Object body ends before all of its fields: " + _body.Length + " bytes.");
            }
            byte[] bytes = new byte[count];
            Array.Copy(_body, _position, bytes, 0, count);
            _position += count;
            return bytes;
        }
        #endregion
    }
}
