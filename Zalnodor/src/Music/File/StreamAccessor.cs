using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Zalnodor.Music.File
{
	/// <summary>
	/// MP4 ボックスの値をビッグエンディアンで読み書きする
	/// </summary>
	public static class StreamAccessor
	{
		/// <summary>Box types and brands are Latin-1, so "©nam" keeps its single 0xA9 byte.</summary>
		public static readonly Encoding EncLatin1 = Encoding.GetEncoding(28591);

		/// <summary>
		/// Reads exactly count bytes; a short read throws EndOfStreamException.
		/// </summary>
		public static byte[] readBytes(Stream stream, int count)
		{
			byte[] buf = new byte[count];
			int done = 0;
			while (done < count)
			{
				int n = stream.Read(buf, done, count - done);
				if (n <= 0)
				{
					throw new EndOfStreamException();
				}
				done += n;
			}
			return buf;
		}

		private static ulong readBE(Stream stream, int size)
		{
			ulong value = 0;
			foreach (byte b in readBytes(stream, size))
			{
				value = (value << 8) | b;
			}
			return value;
		}

		public static byte readByte(Stream stream)
		{
			return readBytes(stream, 1)[0];
		}

		public static uint readUint(Stream stream)
		{
			return (uint)readBE(stream, 4);
		}

		public static ulong readULong(Stream stream)
		{
			return readBE(stream, 8);
		}

		public static string readString(Stream stream, int count, Encoding encoding)
		{
			return encoding.GetString(readBytes(stream, count));
		}

		/// <summary>
		/// Reads a packed box layout field by field in declaration order, each field big-endian.
		/// </summary>
		public static T readStruct<T>(Stream stream) where T : struct
		{
			object value = default(T);
			var fields = typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.OrderBy(f => Marshal.OffsetOf(typeof(T), f.Name).ToInt64());
			foreach (FieldInfo field in fields)
			{
				ulong raw = readBE(stream, Marshal.SizeOf(field.FieldType));
				object v;
				switch (Type.GetTypeCode(field.FieldType))
				{
					case TypeCode.SByte: v = unchecked((sbyte)raw); break;
					case TypeCode.Int16: v = unchecked((short)raw); break;
					case TypeCode.Int32: v = unchecked((int)raw); break;
					case TypeCode.Int64: v = unchecked((long)raw); break;
					default: v = Convert.ChangeType(raw, field.FieldType); break;
				}
				field.SetValue(value, v);
			}
			return (T)value;
		}

		public static void writeBytes(Stream stream, byte[] bytes)
		{
			stream.Write(bytes, 0, bytes.Length);
		}

		private static void writeBE(Stream stream, ulong value, int size)
		{
			byte[] buf = new byte[size];
			for (int i = size - 1; 0 <= i; i--, value >>= 8)
			{
				buf[i] = (byte)value;
			}
			writeBytes(stream, buf);
		}

		public static void writeInt(Stream stream, int value)
		{
			writeBE(stream, (uint)value, 4);
		}

		public static void writeInt(Stream stream, uint value)
		{
			writeBE(stream, value, 4);
		}

		public static void writeInt(Stream stream, short value)
		{
			writeBE(stream, (ushort)value, 2);
		}

		public static void writeLong(Stream stream, ulong value)
		{
			writeBE(stream, value, 8);
		}

		public static void writeString(Stream stream, string value, Encoding encoding)
		{
			writeBytes(stream, encoding.GetBytes(value));
		}
	}
}
