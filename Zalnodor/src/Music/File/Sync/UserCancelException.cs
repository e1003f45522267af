using System;

namespace Zalnodor.Music.File.Sync
{
    /// <summary>
    /// Thrown when the user cancels a sync, from the progress check between files.
    /// </summary>
    public class UserCancelException : ApplicationException
    {
    }
}
