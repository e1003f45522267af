/*
 * Contract for the settings of a target device: its ID, kind, name, size, player, target folder
 * and icon, the file formats it accepts as a FileMask, and whether pictures are transferred.
 * ICloneable lets callers copy an instance's settings.
 */
using System;

using Microsoft.Win32;


using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;

namespace Zalnodor.Music.Types
{
    #region ITargetDevice Interface

    public interface ITargetDevice : ICloneable
    {
        UInt32 TargetID
        {
            get;
            set;
        }

        TargetKind TargetKind
        {
            get;
            set;
        }

        IManagedFilePath TargetFolder
        {
            get;
            set;
        }

        IPictureContents Icon
        {
            get;
            set;
        }

        string TargetName
        {
            get;
            set;
        }

        UInt32 TargetSize
        {
            get;
            set;
        }

        string TargetPlayer
        {
            get;
            set;
        }

        FileMask FileMask
        {
            get;
            set;
        }

        bool IsTransferPicture
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the given picture as bytes; IsTransferPicture is the flag that sits beside it.
        /// </summary>
        byte[] ConvertPicture(IPictureContents pict);
   
        string ExtendProperty
        {
            get;
            set;
        }

        /// <summary>
        /// These four paths are read-only, unlike the settable TargetFolder, so only the
        /// implementation supplies them.
        /// </summary>
        IManagedFilePath DatabaseFile
        {
            get;
        }

        IManagedFilePath SongFolder
        {
            get;
        }

        IManagedFilePath SystemFolder
        {
            get;
        }

        IManagedFilePath VideoFolder
        {
            get;
        }
    }
    #endregion

}
