/*
 * Marshals an object into its unmanaged byte layout and hands that out in 258-byte packets, one
 * per GetNextPacket call. A cursor moves forward 255 bytes per call. Each packet holds the
 * zero-padded data slice, a more-follows flag at index 255, and a big-endian checksum in its last
 * two bytes. Clear drops the record and resets the cursor to the first packet.
 */
using System;
using System.Runtime.InteropServices;

namespace MIREVEX.NoiseProModule.Communication
{
	#region Class PacketizedMessage

	public class PacketizedMessage
	{
		private const int PacketSize = 258;
		private const int DataSize = PacketSize - 3;

		private byte[] _rawData;
		private int _nextPos;

		public int EstimatedDataSize
		{
			get
			{
				if (_rawData == null)
				{
					return 0;
				}

				return _rawData.Length;
			}
		}

		#region PUBLIC METHODS

		public PacketizedMessage()
		{
			Clear();
		}

		public PacketizedMessage(object obj)
		{
			Clear();
			_rawData = DataBytes(obj);
		}

		public bool GetNextPacket(out byte[] dst)
		{
			byte[] tmp = new byte[PacketSize];

			if (GetBytes(_nextPos, DataSize, ref tmp))
			{
				_nextPos += DataSize;
				// With 600 bytes the cursor reaches 255, 510 and 765, so the flags are 1, 1 and 0,
				// and a fourth call returns false.
				tmp[DataSize] = (_nextPos < _rawData.Length) ? (byte)1 : (byte)0;

				// Sums the data and flag bytes, wrapping modulo 65536; the zero padding in a short
				// last packet adds nothing.
				ushort cs = BuildChecksum(tmp, PacketSize - 2);
				tmp[PacketSize - 2] = (byte)((cs & 0xFF00) >> 8);
				tmp[PacketSize - 1] = (byte)(cs & 0x00FF);

				dst = tmp;
				return true;
			}

			dst = null;

			return false;
		}

		public void Clear()
		{
			_rawData = null;
			_nextPos = 0;
		}

		#endregion PUBLIC METHODS

		#region PRIVATE METHODS

		private ushort BuildChecksum(byte[] src, int sz)
		{
			ushort result = 0;

			for (int i = 0; i < sz; i++)
			{
				result += src[i];
			}

			return result;
		}

		private bool GetBytes(int pos, int maxLength, ref byte[] dst)
		{
			int length = maxLength;

			if (_rawData != null && pos < _rawData.Length)
			{
				// Clips the final slice to what remains, for example 90 of 255 bytes at position
				// 510 of 600.
				if (pos + length >= _rawData.Length)
				{
					length = _rawData.Length - pos;
				}

				Copy(_rawData, pos, dst, 0, length);

				return true;
			}
			else
			{
				return false;
			}
		}

		private unsafe void Copy(byte[] src, int srcIndex, byte[] dst, int dstIndex, int count)
		{
			if (src == null || srcIndex < 0 || dst == null || dstIndex < 0 || count < 0)
			{
				throw new ArgumentException();
			}

			int srcLen = src.Length;
			int dstLen = dst.Length;

			if ((srcLen - srcIndex < count) || (dstLen - dstIndex < count))
			{
				throw new ArgumentException();
			}

			fixed (byte* srcPtr = src)
			{
				fixed (byte* dstPtr = dst)
				{
					byte* s = srcPtr;
					byte* d = dstPtr;
					// Align the variables
					s += srcIndex;
					d += dstIndex;

					// Moves four bytes per step, then copies the count % 4 leftover bytes one at a
					// time, so 255 bytes take 63 steps plus 3.
					for (int i = 0; i < count / 4; i++)
					{
						*((int*)d) = *((int*)s);
						d += 4;
						s += 4;
					}

					for (int i = 0; i < (count % 4); i++)
					{
						*d = *s;
						d += 1;
						s += 1;
					}
				}
			}
		}

		private byte[] DataBytes(object obj)
		{
			int size = Marshal.SizeOf(obj);
			IntPtr ptr = Marshal.AllocHGlobal(size);
			// Lays the object out in unmanaged memory, which is copied into the managed array and
			// then freed.
			Marshal.StructureToPtr(obj, ptr, false);

			byte[] d = new byte[size];
			Marshal.Copy(ptr, d, 0, size);
			Marshal.FreeHGlobal(ptr);

			return d;
		}

		#endregion PRIVATE METHODS
	}
	#endregion Class PacketizedMessage
}
