using System.Runtime.InteropServices;

namespace Zalnodor.Music.File
{
   /// <summary>
   /// DirectShow filter (quartz.dll). Only named as a parameter type, so no methods are declared.
   /// </summary>
   [ComImport]
   [Guid("56A86895-0AD4-11CE-B03A-0020AF0BA770")]
   [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
   public interface IBaseFilter
   {
   }
}
