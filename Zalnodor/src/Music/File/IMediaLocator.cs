using System.Runtime.InteropServices;

namespace Zalnodor.Music.File
{
   /// <summary>
   /// DirectShow Editing Services media locator (qedit.dll). Only named as a parameter type, so no methods are declared.
   /// </summary>
   [ComImport]
   [Guid("288581E0-66CE-11D2-918F-00C0DF10D434")]
   [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
   public interface IMediaLocator
   {
   }
}
