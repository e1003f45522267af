using System.Runtime.InteropServices;

namespace Zalnodor.Music.File
{
   /// <summary>
   /// DirectShow Editing Services timeline source (qedit.dll). Only named as a parameter type, so no methods are declared.
   /// </summary>
   [ComImport]
   [Guid("78530B79-61F9-11D2-8CAD-00A024580902")]
   [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
   public interface IAMTimelineSrc
   {
   }
}
