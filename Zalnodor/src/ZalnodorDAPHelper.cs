using System.Collections.Generic;
using System.IO;

namespace Zalnodor
{
    public static class ZalnodorDAPHelper
    {
        /// <summary>
        /// The removable drives attached now.
        /// </summary>
        public static IEnumerable<DriveInfo> RemovableDriveList
        {
            get
            {
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    if (drive.DriveType == DriveType.Removable && drive.IsReady)
                        yield return drive;
                }
            }
        }
    }
}
