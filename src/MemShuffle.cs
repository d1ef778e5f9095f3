/*
 * Keeps numbers and strings in memory only in a transformed form, each holder drawing its own
 * random key when it is constructed. Setters write the raw bits through an overlapping-field union
 * and store en_value_uint of them with that key. Getters pass the stored word and key to
 * de_value_uint and read the result back as the requested type. The 64-bit holders split a value
 * into two 32-bit words, each transformed with its own part of the key, while strings are XORed
 * byte by byte with a 4-byte random key. All key generation shares one Random, locked around each
 * use, and the ParamS_ classes and arrays are typed wrappers over these holders.
 */
using System;
using System.Runtime.InteropServices;

public class MemShuffle
{
	/// <summary>
	/// All four fields start at offset 0, so writing one and reading another reinterprets the same
	/// 4 bytes without conversion; for example a float 1.0f read back through uint_val gives
	/// 0x3F800000.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	private struct UnionValue32
	{
		[FieldOffset(0)]
		public int int_val;

		[FieldOffset(0)]
		public uint uint_val;

		[FieldOffset(0)]
		public float float_val;

		[FieldOffset(0)]
		public UnionValueByte32 byte_array;
	}

	/// <summary>
	/// Byte view of a 32-bit word: byte0_val shares offset 0 with the low-order byte of uint_val on
	/// little-endian platforms, so index 0 is the least significant byte there.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	private struct UnionValueByte32
	{
		[FieldOffset(0)]
		public uint uint_val;

		[FieldOffset(0)]
		public byte byte0_val;

		[FieldOffset(1)]
		public byte byte1_val;

		[FieldOffset(2)]
		public byte byte2_val;

		[FieldOffset(3)]
		public byte byte3_val;

		/// <summary>
		/// Indexes outside 0..3 read as 0, and writes to them are dropped without an exception.
		/// </summary>
		public byte this[int index]
		{
			get
			{
				switch (index)
				{
				case 0:
					return byte0_val;
				case 1:
					return byte1_val;
				case 2:
					return byte2_val;
				case 3:
					return byte3_val;
				default:
					return 0;
				}
			}
			set
			{
				switch (index)
				{
				case 0:
					byte0_val = value;
					break;
				case 1:
					byte1_val = value;
					break;
				case 2:
					byte2_val = value;
					break;
				case 3:
					byte3_val = value;
					break;
				}
			}
		}
	}

	/// <summary>
	/// The same overlap over 8 bytes; uint_array and int_array expose the two 32-bit halves, which
	/// is how the 64-bit holders transform a value one word at a time.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	private struct UnionValue64
	{
		[FieldOffset(0)]
		public long long_val;

		[FieldOffset(0)]
		public ulong ulong_val;

		[FieldOffset(0)]
		public double double_val;

		[FieldOffset(0)]
		public UnionValueByte64 byte_array;

		[FieldOffset(0)]
		public UnionValueUint64 uint_array;

		[FieldOffset(0)]
		public UnionValueInt64 int_array;
	}

	[StructLayout(LayoutKind.Explicit)]
	private struct UnionValueByte64
	{
		[FieldOffset(0)]
		public ulong ulong_val;

		[FieldOffset(0)]
		public byte byte0_val;

		[FieldOffset(1)]
		public byte byte1_val;

		[FieldOffset(2)]
		public byte byte2_val;

		[FieldOffset(3)]
		public byte byte3_val;

		[FieldOffset(4)]
		public byte byte4_val;

		[FieldOffset(5)]
		public byte byte5_val;

		[FieldOffset(6)]
		public byte byte6_val;

		[FieldOffset(7)]
		public byte byte7_val;

		/// <summary>
		/// Indexes outside 0..7 read as 0, and writes to them are dropped.
		/// </summary>
		public byte this[int index]
		{
			get
			{
				switch (index)
				{
				case 0:
					return byte0_val;
				case 1:
					return byte1_val;
				case 2:
					return byte2_val;
				case 3:
					return byte3_val;
				case 4:
					return byte4_val;
				case 5:
					return byte5_val;
				case 6:
					return byte6_val;
				case 7:
					return byte7_val;
				default:
					return 0;
				}
			}
			set
			{
				switch (index)
				{
				case 0:
					byte0_val = value;
					break;
				case 1:
					byte1_val = value;
					break;
				case 2:
					byte2_val = value;
					break;
				case 3:
					byte3_val = value;
					break;
				case 4:
					byte4_val = value;
					break;
				case 5:
					byte5_val = value;
					break;
				case 6:
					byte6_val = value;
					break;
				case 7:
					byte7_val = value;
					break;
				}
			}
		}
	}

	/// <summary>
	/// uint0_val at offset 0 is the low half of ulong_val on little-endian platforms, and uint1_val
	/// is the high half.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	private struct UnionValueUint64
	{
		[FieldOffset(0)]
		public ulong ulong_val;

		[FieldOffset(0)]
		public uint uint0_val;

		[FieldOffset(4)]
		public uint uint1_val;

		/// <summary>
		/// Only 0 and 1 are valid; other indexes read 0u and ignore writes.
		/// </summary>
		public uint this[int index]
		{
			get
			{
				switch (index)
				{
				case 0:
					return uint0_val;
				case 1:
					return uint1_val;
				default:
					return 0u;
				}
			}
			set
			{
				switch (index)
				{
				case 0:
					uint0_val = value;
					break;
				case 1:
					uint1_val = value;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Signed view of the same two halves, so a half holding 0xFFFFFFFF reads as -1.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	private struct UnionValueInt64
	{
		[FieldOffset(0)]
		public ulong ulong_val;

		[FieldOffset(0)]
		public int int0_val;

		[FieldOffset(4)]
		public int int1_val;

		public int this[int index]
		{
			get
			{
				switch (index)
				{
				case 0:
					return int0_val;
				case 1:
					return int1_val;
				default:
					return 0;
				}
			}
			set
			{
				switch (index)
				{
				case 0:
					int0_val = value;
					break;
				case 1:
					int1_val = value;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Native pair used for every 32-bit word, called with the word and the holder's key:
	/// en_value_uint when storing and de_value_uint when reading. A stored word is only ever read
	/// back through de_value_uint with the key it was written with.
	/// </summary>
	[DllImport("WorchaNUtils")]
	private static extern uint en_value_uint(uint a, uint b);

	[DllImport("WorchaNUtils")]
	private static extern uint de_value_uint(uint a, uint b);

	/// <summary>
	/// Seeded from Environment.TickCount and shared by every holder's key generation; System.Random
	/// is not thread-safe, so each use below takes a lock on it.
	/// </summary>
	private static Random random_obj = new Random(Environment.TickCount);

	/// <summary>
	/// val_a holds the transformed word and val_b the per-instance key fixed in the constructor.
	/// The key is not changed afterwards, so every read pairs with the key used at write.
	/// </summary>
	public class Param32S_value
	{
		private UnionValue32 val_a;

		private uint val_b;

		public int ValueInt
		{
			// Decodes into uint_val and returns the same bits as int, so a stored -1 comes back
			// from the 0xFFFFFFFF pattern.
			get
			{
				UnionValue32 result = default(UnionValue32);
				result.int_val = 0;
				result.uint_val = de_value_uint(val_a.uint_val, val_b);
				return result.int_val;
			}
			// Writes the raw bits through int_val first, then overwrites them in place with the
			// encoded word, so the plain value does not remain in val_a after the setter.
			set
			{
				val_a.int_val = value;
				val_a.uint_val = en_value_uint(val_a.uint_val, val_b);
			}
		}

		public uint ValueUint
		{
			get
			{
				UnionValue32 result = default(UnionValue32);
				result.uint_val = 0u;
				result.uint_val = de_value_uint(val_a.uint_val, val_b);
				return result.uint_val;
			}
			set
			{
				val_a.uint_val = value;
				val_a.uint_val = en_value_uint(val_a.uint_val, val_b);
			}
		}

		/// <summary>
		/// The float travels as its bit pattern through the union; no numeric conversion or
		/// rounding happens in this class.
		/// </summary>
		public float ValueFloat
		{
			get
			{
				UnionValue32 result = default(UnionValue32);
				result.float_val = 0f;
				result.uint_val = de_value_uint(val_a.uint_val, val_b);
				return result.float_val;
			}
			set
			{
				val_a.float_val = value;
				val_a.uint_val = en_value_uint(val_a.uint_val, val_b);
			}
		}

		/// <summary>
		/// randInit returns false on success, so the loop ends after the first attempt that does
		/// not throw and retries, up to 64 times, only when Random throws.
		/// </summary>
		public Param32S_value()
		{
			val_b = 0u;
			for (int i = 0; i < 64; i++)
			{
				if (!randInit())
				{
					break;
				}
			}
		}

		/// <summary>
		/// Next(1, 255) yields 1..254, so each of the four key bytes is nonzero; draws of 1, 2, 3
		/// and 4 give the key 0x04030201.
		/// </summary>
		private bool randInit()
		{
			try
			{
				lock (random_obj)
				{
					val_b |= (uint)random_obj.Next(1, 255);
					// The shift is done in int: 254 << 24 wraps to a negative int, and the uint
					// cast in the default unchecked context keeps its bit pattern 0xFE000000.
					val_b |= (uint)(random_obj.Next(1, 255) << 8);
					val_b |= (uint)(random_obj.Next(1, 255) << 16);
					val_b |= (uint)(random_obj.Next(1, 255) << 24);
				}
			}
			catch
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Decodes the whole word and picks one byte; index 0 is the low byte on little-endian
		/// platforms, and indexes outside 0..3 yield 0.
		/// </summary>
		public byte getValueByteArray(int index)
		{
			byte result = 0;
			UnionValue32 result2 = default(UnionValue32);
			result2.byte_array = default(UnionValueByte32);
			result2.uint_val = de_value_uint(val_a.uint_val, val_b);
			result = result2.byte_array[index];
			return result;
		}

		/// <summary>
		/// Read-modify-write: decode, replace one byte, re-encode with the same key. Stored
		/// 0x12345678 with index 1 and val 0xAB becomes 0x1234AB78 on little-endian platforms; an
		/// out-of-range index leaves the value unchanged but still re-encodes it.
		/// </summary>
		public void setValueByteArray(int index, byte val)
		{
			UnionValue32 unionValue = default(UnionValue32);
			unionValue.byte_array = default(UnionValueByte32);
			unionValue.uint_val = de_value_uint(val_a.uint_val, val_b);
			// Indexing a struct held in a field mutates it in place; if byte_array were a
			// property, this assignment would act on a copy and not compile.
			unionValue.byte_array[index] = val;
			val_a.uint_val = en_value_uint(unionValue.uint_val, val_b);
		}
	}

	/// <summary>
	/// Same scheme over 8 bytes. val_b is a 64-bit key, and each 32-bit half is encoded separately:
	/// the low half with val_b &amp; 0xFFFFFFF, the high half with (val_b &gt;&gt; 32) &amp;
	/// 0xFFFFFFF. Every getter and setter repeats these two key expressions, and they must stay
	/// identical for values to read back.
	/// </summary>
	public class Param64S_value
	{
		private UnionValue64 val_a;

		private ulong val_b;

		public long ValueLong
		{
			get
			{
				UnionValue64 result = default(UnionValue64);
				result.long_val = 0L;
				result.ulong_val = 0uL;
				result.uint_array = default(UnionValueUint64);
				// Both halves are decoded into uint_array before the whole 8 bytes are read as
				// long.
				result.uint_array[0] = de_value_uint(val_a.uint_array[0], (uint)(val_b & 0xFFFFFFF));
				result.uint_array[1] = de_value_uint(val_a.uint_array[1], (uint)((val_b >> 32) & 0xFFFFFFF));
				return result.long_val;
			}
			set
			{
				// Writes the plain value first, then overwrites each half with its encoded form.
				val_a.long_val = value;
				val_a.uint_array[0] = en_value_uint(val_a.uint_array[0], (uint)(val_b & 0xFFFFFFF));
				val_a.uint_array[1] = en_value_uint(val_a.uint_array[1], (uint)((val_b >> 32) & 0xFFFFFFF));
			}
		}

		public ulong ValueUlong
		{
			get
			{
				UnionValue64 result = default(UnionValue64);
				result.ulong_val = 0uL;
				result.uint_array = default(UnionValueUint64);
				result.uint_array[0] = de_value_uint(val_a.uint_array[0], (uint)(val_b & 0xFFFFFFF));
				result.uint_array[1] = de_value_uint(val_a.uint_array[1], (uint)((val_b >> 32) & 0xFFFFFFF));
				return result.ulong_val;
			}
			set
			{
				val_a.ulong_val = value;
				val_a.uint_array[0] = en_value_uint(val_a.uint_array[0], (uint)(val_b & 0xFFFFFFF));
				val_a.uint_array[1] = en_value_uint(val_a.uint_array[1], (uint)((val_b >> 32) & 0xFFFFFFF));
			}
		}

		public double ValueDouble
		{
			get
			{
				UnionValue64 result = default(UnionValue64);
				result.double_val = 0.0;
				result.ulong_val = 0uL;
				result.uint_array = default(UnionValueUint64);
				result.uint_array[0] = de_value_uint(val_a.uint_array[0], (uint)(val_b & 0xFFFFFFF));
				result.uint_array[1] = de_value_uint(val_a.uint_array[1], (uint)((val_b >> 32) & 0xFFFFFFF));
				return result.double_val;
			}
			set
			{
				val_a.double_val = value;
				val_a.uint_array[0] = en_value_uint(val_a.uint_array[0], (uint)(val_b & 0xFFFFFFF));
				val_a.uint_array[1] = en_value_uint(val_a.uint_array[1], (uint)((val_b >> 32) & 0xFFFFFFF));
			}
		}

		/// <summary>
		/// As in the 32-bit holder, the loop stops at the first randInit call that does not throw.
		/// </summary>
		public Param64S_value()
		{
			val_b = 0uL;
			for (int i = 0; i < 64; i++)
			{
				if (!randInit())
				{
					break;
				}
			}
		}

		/// <summary>
		/// Eight draws of 1..254 fill the eight key bytes; each draw is cast to ulong before
		/// shifting, so shifts up to 56 keep all bits.
		/// </summary>
		private bool randInit()
		{
			try
			{
				lock (random_obj)
				{
					val_b |= (ulong)random_obj.Next(1, 255);
					val_b |= (ulong)random_obj.Next(1, 255) << 8;
					val_b |= (ulong)random_obj.Next(1, 255) << 16;
					val_b |= (ulong)random_obj.Next(1, 255) << 24;
					val_b |= (ulong)random_obj.Next(1, 255) << 32;
					val_b |= (ulong)random_obj.Next(1, 255) << 40;
					val_b |= (ulong)random_obj.Next(1, 255) << 48;
					val_b |= (ulong)random_obj.Next(1, 255) << 56;
				}
			}
			catch
			{
				return true;
			}
			return false;
		}

		public byte getValueByteArray(int index)
		{
			byte result = 0;
			UnionValue64 result2 = default(UnionValue64);
			result2.ulong_val = 0uL;
			result2.uint_array = default(UnionValueUint64);
			result2.byte_array = default(UnionValueByte64);
			result2.uint_array[0] = de_value_uint(val_a.uint_array[0], (uint)(val_b & 0xFFFFFFF));
			result2.uint_array[1] = de_value_uint(val_a.uint_array[1], (uint)((val_b >> 32) & 0xFFFFFFF));
			result = result2.byte_array[index];
			return result;
		}

		/// <summary>
		/// Index 0..3 lands in the low word and 4..7 in the high word on little-endian platforms;
		/// both words are decoded and re-encoded even though only one changes.
		/// </summary>
		public void setValueByteArray(int index, byte val)
		{
			UnionValue64 unionValue = default(UnionValue64);
			unionValue.uint_array = default(UnionValueUint64);
			unionValue.byte_array = default(UnionValueByte64);
			unionValue.uint_array[0] = de_value_uint(val_a.uint_array[0], (uint)(val_b & 0xFFFFFFF));
			unionValue.uint_array[1] = de_value_uint(val_a.uint_array[1], (uint)((val_b >> 32) & 0xFFFFFFF));
			unionValue.byte_array[index] = val;
			val_a.uint_array[0] = en_value_uint(unionValue.uint_array[0], (uint)(val_b & 0xFFFFFFF));
			val_a.uint_array[1] = en_value_uint(unionValue.uint_array[1], (uint)((val_b >> 32) & 0xFFFFFFF));
		}

		/// <summary>
		/// Index 0 is the low half and 1 the high half; other indexes yield 0.
		/// </summary>
		public uint getValueUintArray(int index)
		{
			uint result = 0u;
			UnionValue64 result2 = default(UnionValue64);
			result2.ulong_val = 0uL;
			result2.uint_array = default(UnionValueUint64);
			result2.uint_array[0] = de_value_uint(val_a.uint_array[0], (uint)(val_b & 0xFFFFFFF));
			result2.uint_array[1] = de_value_uint(val_a.uint_array[1], (uint)((val_b >> 32) & 0xFFFFFFF));
			result = result2.uint_array[index];
			return result;
		}

		/// <summary>
		/// Stored 0x1111111122222222 with index 1 and val 5 becomes 0x0000000522222222; both halves
		/// are re-encoded afterwards.
		/// </summary>
		public void setValueUintArray(int index, uint val)
		{
			UnionValue64 unionValue = default(UnionValue64);
			unionValue.uint_array = default(UnionValueUint64);
			unionValue.uint_array[0] = de_value_uint(val_a.uint_array[0], (uint)(val_b & 0xFFFFFFF));
			unionValue.uint_array[1] = de_value_uint(val_a.uint_array[1], (uint)((val_b >> 32) & 0xFFFFFFF));
			unionValue.uint_array[index] = val;
			val_a.uint_array[0] = en_value_uint(unionValue.uint_array[0], (uint)(val_b & 0xFFFFFFF));
			val_a.uint_array[1] = en_value_uint(unionValue.uint_array[1], (uint)((val_b >> 32) & 0xFFFFFFF));
		}

		/// <summary>
		/// Same halves read as signed, so a half holding 0xFFFFFFFF returns -1.
		/// </summary>
		public int getValueIntArray(int index)
		{
			int result = 0;
			UnionValue64 result2 = default(UnionValue64);
			result2.ulong_val = 0uL;
			result2.int_array = default(UnionValueInt64);
			result2.uint_array = default(UnionValueUint64);
			result2.uint_array[0] = de_value_uint(val_a.uint_array[0], (uint)(val_b & 0xFFFFFFF));
			result2.uint_array[1] = de_value_uint(val_a.uint_array[1], (uint)((val_b >> 32) & 0xFFFFFFF));
			result = result2.int_array[index];
			return result;
		}

		/// <summary>
		/// Writes go through int_array but are encoded through uint_array, the same bytes under
		/// another view.
		/// </summary>
		public void setValueIntArray(int index, int val)
		{
			UnionValue64 unionValue = default(UnionValue64);
			unionValue.int_array = default(UnionValueInt64);
			unionValue.uint_array = default(UnionValueUint64);
			unionValue.uint_array[0] = de_value_uint(val_a.uint_array[0], (uint)(val_b & 0xFFFFFFF));
			unionValue.uint_array[1] = de_value_uint(val_a.uint_array[1], (uint)((val_b >> 32) & 0xFFFFFFF));
			unionValue.int_array[index] = val;
			val_a.uint_array[0] = en_value_uint(unionValue.uint_array[0], (uint)(val_b & 0xFFFFFFF));
			val_a.uint_array[1] = en_value_uint(unionValue.uint_array[1], (uint)((val_b >> 32) & 0xFFFFFFF));
		}
	}

	/// <summary>
	/// Typed front for Param32S_value; Value maps to ValueInt.
	/// </summary>
	public class ParamS_int : Param32S_value
	{
		public int Value
		{
			get
			{
				return ValueInt;
			}
			set
			{
				ValueInt = value;
			}
		}

		public ParamS_int()
		{
		}

		/// <summary>
		/// The base constructor runs first and fixes the key, so this assignment is already encoded
		/// with it.
		/// </summary>
		public ParamS_int(int val)
		{
			Value = val;
		}
	}

	/// <summary>
	/// Value maps to ValueUint of the base holder.
	/// </summary>
	public class ParamS_uint : Param32S_value
	{
		public uint Value
		{
			get
			{
				return ValueUint;
			}
			set
			{
				ValueUint = value;
			}
		}

		public ParamS_uint()
		{
		}

		public ParamS_uint(uint val)
		{
			Value = val;
		}
	}

	/// <summary>
	/// Value maps to ValueFloat of the base holder.
	/// </summary>
	public class ParamS_float : Param32S_value
	{
		public float Value
		{
			get
			{
				return ValueFloat;
			}
			set
			{
				ValueFloat = value;
			}
		}

		public ParamS_float()
		{
		}

		public ParamS_float(float val)
		{
			Value = val;
		}
	}

	/// <summary>
	/// Value maps to ValueLong of the 64-bit holder.
	/// </summary>
	public class ParamS_long : Param64S_value
	{
		public long Value
		{
			get
			{
				return ValueLong;
			}
			set
			{
				ValueLong = value;
			}
		}

		public ParamS_long()
		{
		}

		public ParamS_long(long val)
		{
			Value = val;
		}
	}

	/// <summary>
	/// Value maps to ValueUlong of the 64-bit holder.
	/// </summary>
	public class ParamS_ulong : Param64S_value
	{
		public ulong Value
		{
			get
			{
				return ValueUlong;
			}
			set
			{
				ValueUlong = value;
			}
		}

		public ParamS_ulong()
		{
		}

		public ParamS_ulong(ulong val)
		{
			Value = val;
		}
	}

	/// <summary>
	/// Value maps to ValueDouble of the 64-bit holder.
	/// </summary>
	public class ParamS_double : Param64S_value
	{
		public double Value
		{
			get
			{
				return ValueDouble;
			}
			set
			{
				ValueDouble = value;
			}
		}

		public ParamS_double()
		{
		}

		public ParamS_double(double val)
		{
			Value = val;
		}
	}

	/// <summary>
	/// Stores UTF-8 bytes XORed with a 4-byte random key; val_a and val_b are both null for a null
	/// string and both set otherwise.
	/// </summary>
	public class ParamS_string
	{
		private byte[] val_a;

		private byte[] val_b;

		public string Value
		{
			get
			{
				// Null val_a means a null string was stored or nothing was set; val_b is then null
				// too, so this check also guards the key access below.
				if (val_a == null)
				{
					return null;
				}
				byte[] array = new byte[val_a.Length];
				for (int i = 0; i < array.Length; i++)
				{
					// Key bytes are used in reverse order: byte 0 uses val_b[3], byte 1 val_b[2],
					// byte 3 val_b[0], and byte 4 wraps to val_b[3]. Because XOR undoes itself,
					// this matches the formula in setString.
					int num = val_b.Length - 1 - i % val_b.Length;
					array[i] = (byte)(val_a[i] ^ val_b[num]);
				}
				string @string = System.Text.Encoding.UTF8.GetString(array);
				array = null;
				return @string;
			}
			set
			{
				setString(value);
			}
		}

		public ParamS_string()
		{
		}

		public ParamS_string(string str)
		{
			setString(str);
		}

		/// <summary>
		/// A new key is drawn on every set, so setting the same string twice stores different
		/// bytes.
		/// </summary>
		private void setString(string str)
		{
			if (str == null)
			{
				val_a = null;
				val_b = null;
				return;
			}
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
			val_a = new byte[bytes.Length];
			// The key array must exist before randInit, which fills it in place by its length.
			val_b = new byte[4];
			// The empty body retries randInit up to 16 times until it returns false, meaning the
			// draws did not throw.
			for (int i = 0; i < 16 && !randInit(); i++)
			{
			}
			// An empty string gives a zero-length val_a, and the getter then returns an empty
			// string, not null.
			for (int j = 0; j < val_a.Length; j++)
			{
				int num = val_b.Length - 1 - j % val_b.Length;
				val_a[j] = (byte)(bytes[j] ^ val_b[num]);
			}
		}

		private bool randInit()
		{
			try
			{
				lock (random_obj)
				{
					for (int i = 0; i < val_b.Length; i++)
					{
						// Next(48, 255) gives 48..254 for each key byte, so no key byte is zero
						// and every stored byte differs from its plain byte.
						val_b[i] = (byte)random_obj.Next(48, 255);
					}
				}
			}
			catch
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Each element is its own ParamS_int with its own key; an index outside the array throws from
	/// the array access.
	/// </summary>
	public class ParamS_int_array
	{
		private ParamS_int[] val_list;

		public int this[int index]
		{
			get
			{
				return val_list[index].Value;
			}
			set
			{
				val_list[index].Value = value;
			}
		}

		public ParamS_int_array(int array_num)
		{
			val_list = new ParamS_int[array_num];
			for (int i = 0; i < val_list.Length; i++)
			{
				val_list[i] = new ParamS_int();
				// Each slot is set through the encoder, so a read returns 0 decoded from an
				// encoded word.
				val_list[i].Value = 0;
			}
		}
	}

	/// <summary>
	/// Each element is its own ParamS_string with its own key.
	/// </summary>
	public class ParamS_string_array
	{
		private ParamS_string[] val_list;

		public string this[int index]
		{
			get
			{
				return val_list[index].Value;
			}
			set
			{
				val_list[index].Value = value;
			}
		}

		public ParamS_string_array(int array_num)
		{
			val_list = new ParamS_string[array_num];
			for (int i = 0; i < val_list.Length; i++)
			{
				// Each slot starts as an empty string, so reads return "" rather than null until
				// assigned.
				val_list[i] = new ParamS_string(string.Empty);
			}
		}
	}
}
