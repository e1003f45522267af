using System;
using Zalnodor.Music.Types;

namespace Zalnodor.Music.File
{
	/// <summary>
	/// 曲ファイルのメタデータを読み書きするエディタ
	/// </summary>
	internal interface IMetaEditor : IDisposable
	{
		ISongInfo getSongInfo();
		void setSongInfo(ISongInfo song);
		/// <summary>Duration in seconds computed from the stream itself.</summary>
		double getStrictSongTime();
	}
}
