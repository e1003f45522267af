/*
 * Defines thin value-type wrappers named after Windows data types so interop signatures can use
 * those names. The numeric wrappers each hold one field and convert to and from their .NET
 * counterpart, so with sequential layout they occupy the same bytes as that primitive. LP<T> wraps
 * an unmanaged address and marshals a T to or from it, INT holds a pointer-sized integer, and the
 * handle structs only carry an IntPtr in a public field.
 */
using System;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace Zalnodor.Utility.WinDef
{
    // VB.netで扱えるものをなるべく網羅

    public struct Value<T>
    {
        /// <summary>
        /// Implicit conversions run both ways, so a T and a Value&lt;T&gt; can be used
        /// interchangeably in assignments and arguments.
        /// </summary>
        T _value;

        public Value(T value)
        {
            _value = value;
        }

        public static implicit operator Value<T>(T value)
        {
            return new Value<T>(value);
        }

        public static implicit operator T(Value<T> value)
        {
            return value._value;
        }
    }

    public struct LP<T> : IPointer
    {
        /// <summary>
        /// Holds the raw address only; the T it points to lives in unmanaged memory and is copied
        /// on each access to Value.
        /// </summary>
        IntPtr _ptr;

        public LP(IntPtr ptr)
        {
            _ptr = ptr;
        }

        public static implicit operator LP<T>(IntPtr ptr)
        {
            return new LP<T>(ptr);
        }

        public static implicit operator IntPtr(LP<T> ptr)
        {
            return ptr._ptr;
        }

        /// <summary>
        /// Only comparison with an IntPtr is defined, so p == IntPtr.Zero tests for a null pointer.
        /// </summary>
        public static bool operator ==(LP<T> p1, IntPtr p2)
        {
            return p1._ptr == p2;
        }

        public static bool operator !=(LP<T> p1, IntPtr p2)
        {
            return p1._ptr != p2;
        }

        /// <summary>
        /// Hashes the address alone, matching Equals, which also compares addresses only.
        /// </summary>
        public override int GetHashCode()
        {
            return _ptr.GetHashCode();
        }

        /// <summary>
        /// Any IPointer with the same address counts as equal, even one of another type or another
        /// T; other objects fall back to ValueType equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            IPointer other = obj as IPointer;
            if (other != null)
            {
                return (IntPtr)this.Pointer == other.Pointer;
            }
            return base.Equals(obj);
        }

        public bool Equals(IPointer obj)
        {
            return (IntPtr)this.Pointer == obj.Pointer;
        }

        /// <summary>
        /// Each get copies a fresh T out of the address with PtrToStructure, so changing the
        /// returned copy does not change memory; set writes the value back. A zero address throws
        /// NullReferenceException instead of reaching the marshaller.
        /// </summary>
        public T Value
        {
            get
            {
                if (_ptr == IntPtr.Zero)
                {
                    throw new NullReferenceException();
                }
                T value = (T)global::System.Runtime.InteropServices.Marshal.PtrToStructure(_ptr, typeof(T));
                return value;
            }
            set
            {
                if (_ptr == IntPtr.Zero)
                {
                    throw new NullReferenceException();
                }
                // fDeleteOld is false, so unmanaged data referenced by the previous contents at
                // this address is not freed before overwriting.
                global::System.Runtime.InteropServices.Marshal.StructureToPtr(value, _ptr, false);

            }
        }

        /// <summary>
        /// The setter lets the same wrapper be repointed at another address.
        /// </summary>
        public IntPtr Pointer
        {
            get { return _ptr; }
            set { _ptr = value; }
        }
    }

    /// <summary>
    /// One Int32 field with sequential layout gives the 4-byte signed layout of the Windows LONG.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct LONG
    {
        private Int32 _value;
        public LONG(Int32 value)
        {
            _value = value;
        }

        public static implicit operator LONG(Int32 value)
        {
            return new LONG(value);
        }

        public static implicit operator Int32(LONG value)
        {
            return value._value;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ULONG
    {
        private UInt32 _value;
        public ULONG(UInt32 value)
        {
            _value = value;
        }

        public static implicit operator ULONG(UInt32 value)
        {
            return new ULONG(value);
        }

        public static implicit operator UInt32(ULONG value)
        {
            return value._value;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SHORT
    {
        private Int16 _value;
        public SHORT(Int16 value)
        {
            _value = value;
        }

        public static implicit operator SHORT(Int16 value)
        {
            return new SHORT(value);
        }

        public static implicit operator Int16(SHORT value)
        {
            return value._value;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct USHORT
    {
        private UInt16 _value;
        public USHORT(UInt16 value)
        {
            _value = value;
        }

        public static implicit operator USHORT(UInt16 value)
        {
            return new USHORT(value);
        }

        public static implicit operator UInt16(USHORT value)
        {
            return value._value;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct UCHAR
    {
        private byte _value;
        public UCHAR(byte value)
        {
            _value = value;
        }

        public static implicit operator UCHAR(byte value)
        {
            return new UCHAR(value);
        }

        public static implicit operator byte(UCHAR value)
        {
            return value._value;
        }
    }

    /// <summary>
    /// UCHAR and CHAR differ only in signedness: a byte 200 stays 200 in UCHAR, whereas CHAR holds
    /// an sbyte with range -128 to 127.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CHAR
    {
        private sbyte _value;
        public CHAR(sbyte value)
        {
            _value = value;
        }

        public static implicit operator CHAR(sbyte value)
        {
            return new CHAR(value);
        }

        public static implicit operator sbyte(CHAR value)
        {
            return value._value;
        }
    }

    /// <summary>
    /// Conversions from and to UInt32 are implicit because no value changes; the ones involving int
    /// and Int64 are explicit because they can reinterpret or drop bits.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DWORD
    {
        private UInt32 _value;

        public DWORD(UInt32 value)
        {
            _value = value;
        }

        public static implicit operator DWORD(UInt32 value)
        {
            return new DWORD(value);
        }

        public static implicit operator UInt32(DWORD value)
        {
            return value._value;
        }

        /// <summary>
        /// The cast reinterprets the bits in an unchecked context, so (DWORD)(-1) holds 4294967295.
        /// </summary>
        public static explicit operator DWORD(int value)
        {
            return new DWORD((UInt32)value);
        }

        /// <summary>
        /// Values above int.MaxValue come back negative when unchecked, for example 4294967295
        /// becomes -1.
        /// </summary>
        public static explicit operator int(DWORD value)
        {
            return (int)value._value;
        }

        /// <summary>
        /// Only the low 32 bits survive when unchecked: 0x100000005 becomes 5.
        /// </summary>
        public static explicit operator DWORD(Int64 value)
        {
            return new DWORD((UInt32)value);
        }

        /// <summary>
        /// Widening, so every DWORD value converts exactly.
        /// </summary>
        public static explicit operator Int64(DWORD value)
        {
            return value._value;
        }

        public static explicit operator DWORD(UInt16 value)
        {
            return new DWORD(value);
        }

        /// <summary>
        /// Goes through UInt16 and widens, so a WORD value such as 65535 keeps its value.
        /// </summary>
        public static explicit operator DWORD(WORD value)
        {
            return new DWORD((UInt16)value);
        }
    }

    /// <summary>
    /// Stores the Win32 int form; converting to bool treats any nonzero value as true, so BOOL 2
    /// reads as true while its int conversion still returns 2. From bool it stores exactly 1 or 0.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct BOOL
    {
        private int _value;
        public BOOL(int value)
        {
            _value = value;
        }

        public BOOL(bool value)
        {
            _value = value ? 1 : 0;
        }

        public static implicit operator BOOL(int value)
        {
            return new BOOL(value);
        }

        public static implicit operator int(BOOL value)
        {
            return value._value;
        }

        public static implicit operator BOOL(bool value)
        {
            return new BOOL(value);
        }

        public static implicit operator bool(BOOL value)
        {
            return value._value != 0;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct BYTE
    {
        private byte _value;
        public BYTE(byte value)
        {
            _value = value;
        }

        public static implicit operator BYTE(byte value)
        {
            return new BYTE(value);
        }

        public static implicit operator byte(BYTE value)
        {
            return value._value;
        }
    }

    /// <summary>
    /// WORD is the 16-bit unsigned form that DWORD's explicit conversion accepts.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WORD
    {
        private UInt16 _value;
        public WORD(UInt16 value)
        {
            _value = value;
        }

        public static implicit operator WORD(UInt16 value)
        {
            return new WORD(value);
        }

        public static implicit operator UInt16(WORD value)
        {
            return value._value;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FLOAT
    {
        private float _value;
        public FLOAT(float value)
        {
            this._value = value;
        }

        public static implicit operator FLOAT(float value)
        {
            return new FLOAT(value);
        }

        public static implicit operator float(FLOAT value)
        {
            return value._value;
        }
    }

    /// <summary>
    /// Holds an IntPtr, so its size follows the process: 4 bytes in a 32-bit process, 8 in a 64-bit
    /// one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct INT
    {
        private IntPtr _value;
        public INT(IntPtr value)
        {
            _value = value;
        }

        public INT(int value)
        {
            _value = new IntPtr(value);
        }

        /// <summary>
        /// new IntPtr(Int64) throws OverflowException in a 32-bit process when the value does not
        /// fit in 32 bits.
        /// </summary>
        public INT(Int64 value)
        {
            _value = new IntPtr(value);
        }

        /// <summary>
        /// The uint is cast to int first, so 4294967295 is stored as -1 in an unchecked context;
        /// the UInt32 conversion below turns it back into 4294967295.
        /// </summary>
        public INT(UInt32 value)
        {
            _value = new IntPtr((int)value);
        }

        /// <summary>
        /// Values above long.MaxValue become negative longs when unchecked, and in a 32-bit process
        /// the IntPtr constructor then throws for anything outside the 32-bit range.
        /// </summary>
        public INT(UInt64 value)
        {
            _value = new IntPtr((long)value);
        }

        public static implicit operator INT(int value)
        {
            return new INT(value);
        }

        public static implicit operator INT(Int64 value)
        {
            return new INT(value);
        }

        public static implicit operator INT(UInt32 value)
        {
            return new INT(value);
        }

        public static implicit operator INT(UInt64 value)
        {
            return new INT(value);
        }

        public static implicit operator INT(IntPtr value)
        {
            return new INT(value);
        }

        /// <summary>
        /// IntPtr.ToInt32 throws OverflowException in a 64-bit process if the stored value is
        /// outside the int range, so this implicit conversion can throw.
        /// </summary>
        public static implicit operator int(INT value)
        {
            return ((IntPtr)value._value).ToInt32();
        }

        public static implicit operator Int64(INT value)
        {
            return ((IntPtr)value._value).ToInt64();
        }

        /// <summary>
        /// Reinterprets the 32-bit result as unsigned, so a stored -1 yields 4294967295; it can
        /// throw for the same reason as the int conversion.
        /// </summary>
        public static implicit operator UInt32(INT value)
        {
            return (UInt32)((IntPtr)value._value).ToInt32();
        }

        /// <summary>
        /// A stored negative value such as -1 becomes 18446744073709551615.
        /// </summary>
        public static implicit operator UInt64(INT value)
        {
            return (UInt64)((IntPtr)value._value).ToInt64();
        }

        public static implicit operator IntPtr(INT value)
        {
            return value._value;
        }
    }

    /// <summary>
    /// Handle wrappers expose their IntPtr through a public field and define no conversions, so a
    /// handle is built with new HANDLE(ptr) and read through Value; distinct types keep handle
    /// kinds from being mixed by accident.
    /// </summary>
    public struct HANDLE
    {
        public IntPtr Value;
        public HANDLE(IntPtr value) { Value = value; } 
    }

    public struct HWND
    {
        public IntPtr Value;
        public HWND(IntPtr value) { Value = value; } 
    }

    /// <summary>
    /// Each remaining handle kind follows the same pattern, one per line: construct from an IntPtr
    /// and read Value.
    /// </summary>
    public struct HHOOK { public IntPtr Value; public HHOOK(IntPtr value) { Value = value; } }
    public struct HEVENT { public IntPtr Value; public HEVENT(IntPtr value) { Value = value; } }
    public struct HGDIOBJ { public IntPtr Value; public HGDIOBJ(IntPtr value) { Value = value; } }
    public struct HKEY { public IntPtr Value; public HKEY(IntPtr value) { Value = value; } }
    public struct HACCEL { public IntPtr Value; public HACCEL(IntPtr value) { Value = value; } }
    public struct HBITMAP { public IntPtr Value; public HBITMAP(IntPtr value) { Value = value; } }
    public struct HBRUSH { public IntPtr Value; public HBRUSH(IntPtr value) { Value = value; } }
    public struct HCOLORSPACE { public IntPtr Value; public HCOLORSPACE(IntPtr value) { Value = value; } }
    public struct HDC { public IntPtr Value; public HDC(IntPtr value) { Value = value; } }
    public struct HGLRC { public IntPtr Value; public HGLRC(IntPtr value) { Value = value; } }
    public struct HDESK { public IntPtr Value; public HDESK(IntPtr value) { Value = value; } }
    public struct HENHMETAFILE { public IntPtr Value; public HENHMETAFILE(IntPtr value) { Value = value; } }
    public struct HFONT { public IntPtr Value; public HFONT(IntPtr value) { Value = value; } }
    public struct HICON { public IntPtr Value; public HICON(IntPtr value) { Value = value; } }
    public struct HMENU { public IntPtr Value; public HMENU(IntPtr value) { Value = value; } }
    public struct HMETAFILE { public IntPtr Value; public HMETAFILE(IntPtr value) { Value = value; } }
    public struct HINSTANCE { public IntPtr Value; public HINSTANCE(IntPtr value) { Value = value; } }
    public struct HMODULE { public IntPtr Value; public HMODULE(IntPtr value) { Value = value; } }
    public struct HPALETTE { public IntPtr Value; public HPALETTE(IntPtr value) { Value = value; } }
    public struct HPEN { public IntPtr Value; public HPEN(IntPtr value) { Value = value; } }
    public struct HRGN { public IntPtr Value; public HRGN(IntPtr value) { Value = value; } }
    public struct HRSRC { public IntPtr Value; public HRSRC(IntPtr value) { Value = value; } }
    public struct HSPRITE { public IntPtr Value; public HSPRITE(IntPtr value) { Value = value; } }
    public struct HSTR { public IntPtr Value; public HSTR(IntPtr value) { Value = value; } }
    public struct HTASK { public IntPtr Value; public HTASK(IntPtr value) { Value = value; } }
    public struct HWINSTA { public IntPtr Value; public HWINSTA(IntPtr value) { Value = value; } }
    public struct HKL { public IntPtr Value; public HKL(IntPtr value) { Value = value; } }
    public struct HWINEVENTHOOK { public IntPtr Value; public HWINEVENTHOOK(IntPtr value) { Value = value; } }
    public struct HMONITOR { public IntPtr Value; public HMONITOR(IntPtr value) { Value = value; } }
    public struct HUMPD { public IntPtr Value; public HUMPD(IntPtr value) { Value = value; } }
    public struct HFILE { public IntPtr Value; public HFILE(IntPtr value) { Value = value; } }
    public struct HCURSOR { public IntPtr Value; public HCURSOR(IntPtr value) { Value = value; } }
}
