/*
 * Declares the MP4 box kind enum and a one-byte-packed descriptor struct.
 */
using System.Runtime.InteropServices;

namespace Zalnodor.Music.File
{
   /// <summary>
   /// MP4 ボックスの種類
   /// </summary>
   public enum BoxType : int
   {
      Ftyp = -1,
      Leaf = 0,
      StandardContainer = 1,
      StandardSkipContainer = 2,
      MetaContainer = 3,
      MetaHandler = 4,
      MetaItemData = 5,
      ReadOnlyMetaItem = 6,
      MetaFree = 7,
      RootFree = 8,
      TrakContainer = 9,
      MdhdFullBox = 10,
      HdlrFullBox = 11,
      StsdContainer = 12,
      Mp4aContainer = 13,
      EsdsFullBox = 14,
   }

   /// <summary>
   /// Pack = 1 keeps the three byte fields at consecutive offsets with no padding, so the struct is
   /// exactly three bytes.
   /// </summary>
   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   internal struct ESDescriptor_Type3
   {
      public byte esid0;
      public byte esid1;
      public byte flags;
   }
}
