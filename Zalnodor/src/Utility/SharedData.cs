namespace Zalnodor.Utility
{
	/// <summary>
	/// A reader's copy of a ThreadSharedData value; sequenceNumber is the change count seen last,
	/// so ThreadSharedData.Get can tell the reader whether the value changed since.
	/// </summary>
	public struct SharedData<T>
	{
		public T data;
		public uint sequenceNumber;
	}
}
