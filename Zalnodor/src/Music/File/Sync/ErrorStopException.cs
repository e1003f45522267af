using System;

namespace Zalnodor.Music.File.Sync
{
    /// <summary>
    /// Thrown when the problem callback answers Stop to a file error; inner is that error, if any.
    /// </summary>
    public class ErrorStopException : ApplicationException
    {
        public ErrorStopException(Exception inner)
            : base("The synchronization was stopped.", inner)
        {
        }
    }
}
