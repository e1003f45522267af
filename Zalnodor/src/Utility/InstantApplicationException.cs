/*
 * Exception type whose parameter T appears in no member; it only makes each closed type distinct,
 * so catch blocks can tell them apart.
 */
using System;

namespace Zalnodor.Utility
{
    public class InstantApplicationException<T> : ApplicationException
    {
        public InstantApplicationException()
        { }
        public InstantApplicationException(string message) : base(message)
        { }
        /// <summary>
        /// The base constructor stores the passed exception as InnerException.
        /// </summary>
        public InstantApplicationException(string message, System.Exception exception) : base(message, exception)
        { }
    }
}
