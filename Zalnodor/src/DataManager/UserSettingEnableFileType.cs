/*
 * Keeps one import on/off flag per file format and can build them from a FileMask bit set, testing
 * each format's bit with a bitwise and.
 */
using Zalnodor.Music.Types;

namespace Zalnodor.DataManager
{
	/// <summary>
	/// Which file types are imported, one flag per format.
	/// </summary>
	public class UserSettingEnableFileType
	{
		public bool		EnableMP3 { get; set; }
		public bool		EnableWMA { get; set; }
		public bool		EnableWAV { get; set; }
		public bool		EnabelM4A { get; set; }
		public bool		EnableFLAC { get; set; }
		public bool		EnableMP4 { get; set; }
		public bool		EnableWMV { get; set; }
		public bool		EnableAVI { get; set; }

		/// <summary>
		/// Every flag starts false, the default for a bool property.
		/// </summary>
		public UserSettingEnableFileType()
		{
		}
		/// <summary>
		/// Chains to the five-flag constructor for the first five bits, then sets the three flags
		/// that constructor does not take; a mask with only MP3 and AVI set gives EnableMP3 and
		/// EnableAVI true and the rest false.
		/// </summary>
		public UserSettingEnableFileType( FileMask mask )
			: this( ( mask & FileMask.MP3 ) != 0, ( mask & FileMask.WMA ) != 0, ( mask & FileMask.WAV ) != 0, ( mask & FileMask.M4A ) != 0, ( mask & FileMask.FLAC ) != 0 )
		{
			this.EnableMP4 = ( mask & FileMask.MP4 ) != 0;
			this.EnableWMV = ( mask & FileMask.WMV ) != 0;
			this.EnableAVI = ( mask & FileMask.AVI ) != 0;
		}
		/// <summary>
		/// EnableMP4, EnableWMV and EnableAVI stay false here.
		/// </summary>
		public UserSettingEnableFileType( bool enableMp3, bool enableWma, bool enableWav, bool enableM4a, bool enableFlac )
		{
			this.EnableMP3 = enableMp3;
			this.EnableWMA = enableWma;
			this.EnableWAV = enableWav;
			this.EnabelM4A = enableM4a;
			this.EnableFLAC = enableFlac;
		}
	}
}
