/*
 * Exception whose message appends the rejected provider name to a fixed prefix.
 */
using System;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// プロバイダー名が不正な場合の例外
    /// </summary>
    public class InvalidProviderException : Exception
    {
        public InvalidProviderException(string providerName) : base("Invalid Provider. provider=" + providerName)
        {
        }
    }
}
