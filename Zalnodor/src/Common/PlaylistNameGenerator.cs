using System;

namespace Zalnodor.Common
{
	/// <summary>
	/// A class to generate playlist names and a suffix (n) to make it unique.
	/// For example, Train, Train(1), Train(2), etc.
	/// </summary>
	public class PlaylistNameGenerator
	{
		string m_basePlaylistName;
		int m_suffixNumber;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="basePlaylistName">Playlist name to start off with.  This playlist name
		/// will not include any sufix notation.  For example, Train(1)</param>
		public PlaylistNameGenerator(string basePlaylistName)
		{
			m_basePlaylistName = basePlaylistName;
			m_suffixNumber = 0;
		}

		/// <summary>
		/// Gets the next playlist name.
		/// </summary>
		public string GetPlaylistName()
		{
			string newPlaylistName = null;
			// Once the suffix reaches Int32.MaxValue no name is produced and null is returned, so
			// callers must handle a null name.
			if (m_suffixNumber < Int32.MaxValue)
			{
				newPlaylistName = m_basePlaylistName; // Train.
				// Suffix 0 gives the bare base name, so the sequence runs Train, Train(1),
				// Train(2).
				if (!m_suffixNumber.Equals(0))
				{
					newPlaylistName += String.Format("({0})", m_suffixNumber); // Train(1).
				}
				m_suffixNumber++;
			}
			return newPlaylistName;
		}

		/// <summary>
		/// Resets the sufix number (0) so that the playlist name generated
		/// will have no suffix.
		/// </summary>
		public void ResetSuffixNumber()
		{
			m_suffixNumber = 0;
		}

		/// <summary>
		/// Gets or sets the suffix number.
		/// </summary>
		public int SuffixNumber
		{
			get { return m_suffixNumber; }
			// The setter takes any value unchecked; a negative value gives names such as
			// Train(-1).
			set { m_suffixNumber = value; }
		}

	}
}
