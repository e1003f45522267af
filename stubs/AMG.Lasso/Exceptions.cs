// Stand-in for the exceptions of the AMG Lasso SDK (AMG.Lasso.dll, All Music Guide "Lasso" metadata service client).
using System;

namespace AMG.Lasso
{
	/// <summary>The service could not be reached: no network, no answer, refused connection or unknown host.</summary>
	public class CommunicationException : Exception
	{
		public CommunicationException(string message) : base(message) { }
		public CommunicationException(string message, Exception inner) : base(message, inner) { }
	}

	/// <summary>The service answered with an error status.</summary>
	public class LassoServerException : Exception
	{
		public LassoServerException(string message, Exception inner) : base(message, inner) { }
	}

	/// <summary>The service answered with something that is not a Lasso response.</summary>
	public class UnexpectedErrorException : Exception
	{
		public UnexpectedErrorException(string message, Exception inner) : base(message, inner) { }
	}
}
