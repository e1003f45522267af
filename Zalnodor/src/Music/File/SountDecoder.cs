/*
 * Interop layouts for COM calls: a storage status record with a name, size, three file times and
 * flags, a header for a remote block of strings, and pin information that names its owning filter,
 * its direction and a fixed-size name. The marshaller copies these field by field, so field order,
 * field types and the Pack value together decide every native offset.
 */
using System;
using System.Runtime.InteropServices;

namespace Zalnodor.Music.File
{
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct _ULARGE_INTEGER
    {
        /// <summary>
        /// A single unsigned 64-bit field, so the struct is exactly 8 bytes.
        /// </summary>
        public ulong QuadPart;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct tagSTATSTG
    {
        /// <summary>
        /// LPWStr makes the marshaller convert the native wide-string pointer to and from a managed
        /// string.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwcsName;
        public uint type;
        public _ULARGE_INTEGER cbSize;
        public _FILETIME mtime;
        public _FILETIME ctime;
        public _FILETIME atime;
        public uint grfMode;
        public uint grfLocksSupported;
        public Guid clsid;
        public uint grfStateBits;
        public uint reserved;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    [ComConversionLoss]
    public struct tagRemSNB
    {
        public uint ulCntStr;
        public uint ulCntChar;
        [ComConversionLoss]
        public IntPtr rgString;
    }
    public enum _PinDirection
    {
        PINDIR_INPUT,
        PINDIR_OUTPUT
    }
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct _PinInfo
    {
        [MarshalAs(UnmanagedType.Interface)]
        public IBaseFilter pFilter;
        public _PinDirection dir;
        /// <summary>
        /// The pin name is stored inline as 128 UTF-16 code units rather than as a pointer, so
        /// turning it into text means stopping at the first zero unit.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public ushort[] achName;
    }
}
