/*
 * Maps CLR types to ALLELIN_DataType codes and back, gives a per-code storage size in bytes, and
 * checks whether a string parses as the type a code stands for. ConvertTypeToDataType and
 * FindColumnType are near inverses, except that an enum comes back as its underlying type. VARIANT
 * pairs with object, and STREAM pairs with LogDataStream. The methods are stateless and can be
 * called in any order.
 */
using System;
using System.Runtime.InteropServices;

namespace MIREVEX.BaseDAL
{
	public static class ALLELINDataTypeConverter
	{
		/// <summary>
		/// Picks the code by exact type equality. Types not in the list throw, including nullable
		/// forms such as int?, float, sbyte and char. Note that byte maps to INT8.
		/// </summary>
		public static ALLELIN_DataType ConvertTypeToDataType(Type type)
		{
			// Enums are reduced to their underlying type, so an int-backed enum yields INT32 and
			// the enum identity is lost.
			if (type.IsEnum)
			{
				type = Enum.GetUnderlyingType(type);
			}
			if (type == typeof(byte))
			{
				return ALLELIN_DataType.INT8;
			}
			else if (type == typeof(short))
			{
				return ALLELIN_DataType.INT16;
			}
			else if (type == typeof(ushort))
			{
				return ALLELIN_DataType.UINT16;
			}
			else if (type == typeof(int))
			{
				return ALLELIN_DataType.INT32;
			}
			else if (type == typeof(uint))
			{
				return ALLELIN_DataType.UINT32;
			}
			else if (type == typeof(long))
			{
				return ALLELIN_DataType.INT64;
			}
			else if (type == typeof(ulong))
			{
				return ALLELIN_DataType.UINT64;
			}
			else if (type == typeof(double))
			{
				return ALLELIN_DataType.DOUBLE;
			}
			else if (type == typeof(DateTime))
			{
				return ALLELIN_DataType.DATETIME; ;
			}
			else if (type == typeof(TimeSpan))
			{
				return ALLELIN_DataType.TIMESPAN;
			}
			else if (type == typeof(bool))
			{
				return ALLELIN_DataType.BOOLEAN;
			}
			else if (type == typeof(string))
			{
				return ALLELIN_DataType.STRING;
			}
			else if (type == typeof(byte[]))
			{
				return ALLELIN_DataType.BLOB;
			}
			else if (type == typeof(decimal))
			{
				return ALLELIN_DataType.ACCUMULATOR;
			}
			else if (type == typeof(LogDataStream))
			{
				return ALLELIN_DataType.STREAM;
			}
			else if (type == typeof(Guid))
			{
				return ALLELIN_DataType.GUID;
			}
			else if (type == typeof(object))
			{
				return ALLELIN_DataType.VARIANT;
			}

			throw new Exception("Unknown type found");
		}


		/// <summary>
		/// Every code that is not listed, VARIANT included, falls to object, so this method never
		/// throws, unlike FindColumnSize.
		/// </summary>
		public static Type FindColumnType(ALLELIN_DataType type)
		{
			switch (type)
			{
				case ALLELIN_DataType.INT8:
					return typeof(byte);
				case ALLELIN_DataType.INT16:
					return typeof(short);
				case ALLELIN_DataType.UINT16:
					return typeof(ushort);
				case ALLELIN_DataType.INT32:
					return typeof(int);
				case ALLELIN_DataType.UINT32:
					return typeof(uint);
				case ALLELIN_DataType.INT64:
					return typeof(long);
				case ALLELIN_DataType.UINT64:
					return typeof(ulong);
				case ALLELIN_DataType.BOOLEAN:
					return typeof(bool);
				case ALLELIN_DataType.DATETIME:
					return typeof(DateTime);
				case ALLELIN_DataType.TIMESPAN:
					return typeof(TimeSpan);
				case ALLELIN_DataType.DOUBLE:
					return typeof(double);
				case ALLELIN_DataType.BLOB:
					return typeof(byte[]);
				case ALLELIN_DataType.ACCUMULATOR:
					return typeof(decimal);
				case ALLELIN_DataType.STRING:
					return typeof(string);
				case ALLELIN_DataType.STREAM:
					return typeof(LogDataStream);
				case ALLELIN_DataType.GUID:
					return typeof(Guid);
				default:
					return typeof(object);
			}
		}

		/// <summary>
		/// Returns fixed byte counts from Marshal.SizeOf: 1, 2, 2, 4, 4, 8 and 8 for the integer
		/// codes, 8 for DOUBLE, DATETIME, TIMESPAN and STREAM, and 16 for ACCUMULATOR and GUID.
		/// </summary>
		public static int FindColumnSize(ALLELIN_DataType type)
		{
			switch (type)
			{
				case ALLELIN_DataType.INT8:
					return Marshal.SizeOf(typeof(byte));
				case ALLELIN_DataType.INT16:
					return Marshal.SizeOf(typeof(short));
				case ALLELIN_DataType.UINT16:
					return Marshal.SizeOf(typeof(ushort));
				case ALLELIN_DataType.INT32:
					return Marshal.SizeOf(typeof(int));
				case ALLELIN_DataType.UINT32:
					return Marshal.SizeOf(typeof(uint));
				case ALLELIN_DataType.INT64:
					return Marshal.SizeOf(typeof(long));
				case ALLELIN_DataType.UINT64:
					return Marshal.SizeOf(typeof(ulong));
				// STRING and BLOB report 4 bytes, the size of an int, rather than the length of
				// their content.
				case ALLELIN_DataType.STRING:
					return Marshal.SizeOf(typeof(int));
				case ALLELIN_DataType.BLOB:
					return Marshal.SizeOf(typeof(int));
				// Hard-coded because Marshal.SizeOf(typeof(bool)) reports 4, the marshaled Win32
				// BOOL size, not one byte.
				case ALLELIN_DataType.BOOLEAN:
					return 1;
				case ALLELIN_DataType.DATETIME:
					return Marshal.SizeOf(typeof(long));
				case ALLELIN_DataType.TIMESPAN:
					return Marshal.SizeOf(typeof(long));
				case ALLELIN_DataType.DOUBLE:
					return Marshal.SizeOf(typeof(double));
				case ALLELIN_DataType.STREAM:
					return Marshal.SizeOf(typeof(long));
				case ALLELIN_DataType.ACCUMULATOR:
					return Marshal.SizeOf(typeof(decimal));
				case ALLELIN_DataType.GUID:
					return Marshal.SizeOf(typeof(Guid));
				// VARIANT has no fixed size; any code outside this switch throws.
				case ALLELIN_DataType.VARIANT:
					return 0;
				default:
					throw new Exception("Unknown type: " + type);
			}
		}

		/// <summary>
		/// Uses each type's TryParse with the current culture, so date and decimal-separator
		/// formats vary by machine. A null value fails every parsed type. STRING accepts anything,
		/// even null. BLOB, ACCUMULATOR, GUID, STREAM and VARIANT always fail. For example, "256"
		/// fails INT8, "-1" fails UINT16, and "1" fails BOOLEAN while "true" passes.
		/// </summary>
		public static bool IsValueValidForType(string value, ALLELIN_DataType type)
		{
			switch (type)
			{
				case ALLELIN_DataType.INT8:
					byte uint8;
					return byte.TryParse(value, out uint8);
				case ALLELIN_DataType.INT16:
					short int16;
					return short.TryParse(value, out int16);
				case ALLELIN_DataType.UINT16:
					ushort uint16;
					return ushort.TryParse(value, out uint16);
				case ALLELIN_DataType.INT32:
					int int32;
					return int.TryParse(value, out int32);
				case ALLELIN_DataType.UINT32:
					uint uint32;
					return uint.TryParse(value, out uint32);
				case ALLELIN_DataType.INT64:
					long int64;
					return long.TryParse(value, out int64);
				case ALLELIN_DataType.UINT64:
					ulong uint64;
					return ulong.TryParse(value, out uint64);
				case ALLELIN_DataType.BOOLEAN:
					bool b;
					return bool.TryParse(value, out b);
				case ALLELIN_DataType.DATETIME:
					DateTime date;
					return DateTime.TryParse(value, out date);
				case ALLELIN_DataType.TIMESPAN:
					TimeSpan ts;
					return TimeSpan.TryParse(value, out ts);
				case ALLELIN_DataType.DOUBLE:
					double d;
					return double.TryParse(value, out d);
				case ALLELIN_DataType.STRING:
					return true;
				default:
					return false;
			}
		}
	}
}
