namespace Zalnodor.Utility
{
	/// <summary>
	/// Body of a thread: Run is the method handed to the Thread, o its start parameter.
	/// </summary>
	public interface IRunnable
	{
		void Run(object o);
	}
}
