namespace Zalnodor.Utility
{
	/// <summary>
	/// Wraps an object with the text it shows, e.g. as a combo box item.
	/// </summary>
	public class ToStringableInstantObject<T>
	{
		private readonly FunctionDelegate<string, T> _toString;

		public ToStringableInstantObject(T obj, FunctionDelegate<string, T> toString)
		{
			Object = obj;
			_toString = toString;
		}

		public T Object { get; private set; }

		public override string ToString()
		{
			return _toString(Object);
		}
	}
}
