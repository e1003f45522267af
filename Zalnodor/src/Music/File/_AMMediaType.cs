using System;
using System.Runtime.InteropServices;

namespace Zalnodor.Music.File
{
   /// <summary>
   /// DirectShow AM_MEDIA_TYPE; the field order is the native layout.
   /// </summary>
   [StructLayout(LayoutKind.Sequential, Pack = 8)]
   public struct _AMMediaType
   {
      public Guid majortype;
      public Guid subtype;
      public int bFixedSizeSamples;
      public int bTemporalCompression;
      public uint lSampleSize;
      public Guid formattype;
      [MarshalAs(UnmanagedType.IUnknown)]
      public object pUnk;
      public uint cbFormat;
      public IntPtr pbFormat;
   }
}
