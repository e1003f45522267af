using System;
using System.Runtime.Serialization;
using Yeti.MMedia;
using WaveLib;
using System.ComponentModel;

namespace Yeti.WMFSdk {
	/// <summary>
	/// WMAWriterの構成情報を持つクラスです。
	/// </summary>
	[Serializable()]
	public class WmaWriterConfig : AudioWriterConfig {

		#region フィールド
		/// <summary>
		/// プロファイルを取得する際のキー
		/// </summary>
		protected const string VALUE_NAME = "ProfileData";

		/// <summary>
		/// プロファイルデータ
		/// </summary>
		protected string m_ProfileData;
		#endregion
		
		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		/// <param name="info">構成情報</param>
		/// <param name="context">シリアライズコンテキスト</param>
		/// <exception cref="ArgumentNullException">info が null</exception>
		protected WmaWriterConfig(SerializationInfo info, StreamingContext context)
			: base(info, context) {
			
			m_ProfileData = info.GetString(VALUE_NAME);
		}

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		/// <param name="format">設定値</param>
		/// <param name="profile">プロファイル情報</param>
		public WmaWriterConfig(WaveFormat format, IWMProfile profile)
			: base(format){
			// Only the profile's data string is kept, not the profile object, so this config can
			// be serialized and rebuilt later.
			WMProfile wmp = new WMProfile(profile);
			m_ProfileData = wmp.ProfileData;
		}

		/// <summary>
		/// インスタンスを直列化します。
		/// </summary>
		/// <param name="info">SerializationInfo オブジェクト</param>
		/// <param name="context">（予約済み）送信先の StreamingContext オブジェクト</param>
		/// <exception cref="ArgumentNullException">info が null参照。</exception>
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			// Must use the same key the deserialization constructor reads, or the profile data is
			// lost on round trip.
			info.AddValue(VALUE_NAME, m_ProfileData);
		}

		/// <summary>
		/// プロファイルを取得します。
		/// </summary>
		[Browsable(false)]
		public IWMProfile Profile {
			get{
				IWMProfile rval;
				// Each access loads a profile from the stored data again; nothing is cached.
				WM.ProfileManager.LoadProfileByData(m_ProfileData, out rval);
				return rval;
			}
		}
	}
}
