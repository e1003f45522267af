using QTOLibrary;

namespace Zalnodor.Music.File
{
	/// <summary>
	/// ムービーのイベントリスナー登録の窓口
	/// </summary>
	public interface IQTEventListenersProxy
	{
		/// <summary>
		/// flags and context pass through untyped. Each registration is keyed by event class and
		/// event ID.
		/// </summary>
		void Add(QTEventClassesEnum eventClass, QTEventIDsEnum eventID, object flags, object context);
	}
}
