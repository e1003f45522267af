/*
 * Reads an M4A/MP4 file's stream parameters and iTunes-style metadata into a SongInfo, and opens a
 * PCM decoder for the file. readSongInfo decides what can be played: it returns null when
 * QuickTime is needed but absent, when the brand is not accepted, when there is no "soun" track,
 * or when the track is ALAC. getPCMReader relies on that null to refuse decoding. readSongInfo
 * also caches the precise duration in mFineDuration, which getFineDuration returns only after a
 * successful read. Decoding goes through Media Foundation or QuickTime, depending on
 * QuickTimeRequire.
 */
using System;
using System.Text;
using System.IO;
using SounDecoder;
using Zalnodor.Utility;
using Zalnodor.Music.Player.XAudio2;
using Zalnodor.Music.Types;

namespace Zalnodor.Music.File
{
	/// <summary>
	/// M4a曲ファイルを扱うクラス
	/// </summary>
	class M4ASongFile : ISongFile
	{
		//---------------------
		// メンバ変数
		//---------------------
		/// <summary>メディアファイルのパス</summary>
		private string mFilePath;

		/// <summary>
		/// Negative sentinel meaning "not read yet"; only readSongInfo sets it, once the sound
		/// track has been found.
		/// </summary>
		private double mFineDuration = -1d;

		public M4ASongFile(string filePath)
		{
			mFilePath = filePath;
		}

		/// <summary>ファイルパス</summary>
		public string filePath
		{
			get
			{
				return mFilePath;
			}
		}

		/// <summary>
		/// M4a曲の情報を読む
		/// </summary>
		public ISongInfo readSongInfo()
		{
			using (var logger = QTTrace.AutoTrace())
			{
				//ファイルのオブジェクトの生成
				FileInfo finfo = new FileInfo(mFilePath);
				if ( !finfo.Exists ) //ファイルが存在しているかを調べる
				{
					if (!System.IO.Directory.Exists ( System.IO.Path.GetDirectoryName( mFilePath ) ) )
					{
						throw new MusicFileException( mFilePath, MusicFileException.ErrorType.FileNotFound );
					}
				}

				// When QuickTime is required but not installed, the file is treated as unplayable
				// (null) rather than as an error, the same as the other null returns below.
				if (QuicktimeRequire.IsQuickTimeRequire)
				{
					if (!QuicktimeAvailable.IsQuickTimeAvailable)
					{
						return null;
					}
					//Quicktimeがサポートしているファイルかチェックする
					if (!QTML.QTMLWrapper.CheckPath(mFilePath))
					{
						throw new MusicFileException( mFilePath, MusicFileException.ErrorType.UnsupportedFormat );
					}
				}

				///////////
				//情報の取得
				//m4aのときは、条件をいくつか満たさないと再生不可能なので、次の条件のときはnullを返す

				//////  基本情報  /////

				//ファイルの情報を代入する
				SongInfo info = new SongInfo();
				ManagedPathContext mpContext = ManagedPathContext.Create();
				mpContext.GetManagedPath( mFilePath );

				info.SONG_ID       = mpContext.GetManagedPath( mFilePath ).UniqueID;
				info.FILE_DATE     = finfo.LastWriteTime;
				info.FILE_DIR      = mpContext.GetManagedPath( finfo.DirectoryName );
				// Extension without the dot, lowercased: "Track.M4A" gives "m4a"; the same value
				// is reused as ENC_TYPE.
				info.FILE_EXT      = (finfo.Extension == null) ? "" : finfo.Extension.Replace( ".", "" ).ToLower();
				info.FILE_NAME     = finfo.Name;
				info.FILE_SIZE     = (int)finfo.Length;

				var songAttributeForBasicAttribute = new SongAttribute();
				// Extra attribute holding the file's UTC creation time, formatted by
				// FormatSOLBETORDateTime.
				songAttributeForBasicAttribute.ATT_ID = 1002;
				songAttributeForBasicAttribute.ATT_SUB_ID = 0;
				songAttributeForBasicAttribute.STR_VALUE.Add( finfo.CreationTimeUtc.FormatSOLBETORDateTime() );
				info.SONGATT.Add( songAttributeForBasicAttribute );

				// とりあえずファイルの拡張子無しの名前にしておく
				info.SONG_NAME = System.IO.Path.GetFileNameWithoutExtension(info.FILE_NAME);

				using(var tagEditor = new M4ATagEditor( mFilePath , false))
				{
					// Only these three brands are accepted; any other brand makes readSongInfo
					// return null.
					if(!tagEditor.FindType( new string[]{"M4A " , "mp42" , "mp41"} ))
					{
						return null;
					}

					SampleInfo sampleInfo;
					// Stream parameters come from the "soun" sample entry, so a file without an
					// audio track yields null.
					if(!tagEditor.SampleInfos.TryGetValue("soun" , out sampleInfo))
					{
						return null;
					}
					//sampleInfo.sample_typeが見つからないときは進めない
				
					// ロスレスはここでは再生できないのでローディングに入っても停止
					if(sampleInfo.sample_type == "alac")
					{
						return null;
					}

					info.SAMPLE_BIT       = sampleInfo.bits;
					info.SAMPLE_RATE      = (int)sampleInfo.sample_rate;
					info.SAMPLE_CH        = sampleInfo.ch;
					// DURATION keeps the truncated whole part and mFineDuration the exact value;
					// FileDecoderThread multiplies DURATION by 1000 to publish a duration in
					// milliseconds.
					info.DURATION         = (int)sampleInfo.fine_duration;
					mFineDuration         = sampleInfo.fine_duration;
					info.ENC_TYPE         = info.FILE_EXT;
					info.BIT_RATE         = (int)sampleInfo.avg_bitrate;
					// A "drms" sample type marks the track as protected.
					info.IS_PROTECTED     = sampleInfo.sample_type == "drms";
					info.IS_VBR           = (sampleInfo.max_bitrate == sampleInfo.avg_bitrate) ? false : true; // これでいいのか？

					// プロダクションタグ有無の判定用。
					bool hasProdTag = false;

					// Holds the current item's name so that a failure is logged together with the
					// tag that caused it.
					string name = string.Empty;
					foreach(var metaItem in tagEditor.GetMetaItems())
					{
						try
						{
							name = metaItem.Name;

							//////  情報付加情報  /////
							if( metaItem.Name == "©nam" ) //タイトル
							{
								info.SONG_NAME = metaItem.GetString();
							}
							else if( metaItem.Name == "gnre" )//ジャンルを数値でも持つ可能性あり。。？
							{
								// ©gen text always overwrites, while the numeric gnre only fills
								// an empty genre, so the text form wins whatever the item order.
								// The number is one-based, hence the -1 before the table lookup:
								// gnre 1 reads entry 0.
								if( string.IsNullOrEmpty( info.GENRE_NAME ) )
								{
									info.GENRE_NAME    = GenreString.GetGenre( metaItem.GetInt16() - 1 ); //インデックスを一つずらしてたらしい。。
								}
							}
							else if( metaItem.Name == "©gen" ) //ジャンル
							{
								info.GENRE_NAME = metaItem.GetString();
							}
							else if( metaItem.Name == "©ART" ) //アーティスト
							{
								info.ARTIST_NAME   = metaItem.GetString();
							}
							else if( metaItem.Name == "©alb" ) //アルバム
							{
								info.ALBUM_NAME    = metaItem.GetString();
							}
							else if( metaItem.Name == "©day" ) //リリース年
							{
								info.YEAR = metaItem.GetString().ParseYear();
							}
							else if( metaItem.Name == "trkn" ) //アルバムのトラック番号
							{
								// The track number is the big-endian 16-bit value in bytes 2 and
								// 3: data {0,0,0x01,0x02,...} gives 258, and {0,0,0,7} gives 7.
								int trackNumber = metaItem.data[2]* 256 + metaItem.data[3];
								info.ALBUM_TRACK = trackNumber;
							}
							else if( metaItem.Name == "©wrt" ) //製作者
							{
								info.COMPOSER_NAME = metaItem.GetString();
							}
							else if( metaItem.Name == "©cmt" ) //コメント
							{
								info.DESCRIPTION = metaItem.GetString();
							}
							else if( metaItem.Name == "cpil" )//コンピレーションアルバムの判定
							{
								// Any non-zero first byte counts as set; this flag decides below
								// which field the artist is copied into.
								if( metaItem.data[0] != 0)
								{
									hasProdTag = true;
								}
							}
							else if( metaItem.Name == "covr" ) //ジャケット画像
							{
								if( metaItem.data != null && 0 < metaItem.data.Length )
								{
									PictureContents pict = new PictureContents( metaItem.data );
									try
									{
										// The bitmap is built only to prove that the image
										// decodes; it is disposed at once, and the picture is kept
										// only if creation did not throw.
										using( pict.CreateBitmap() )
										{
											info.PICT_ID = pict;
										}
									}
									catch( Exception )
									{
										//画像データが壊れている場合があるのでスルー
									}
								}
							}
							else if ( metaItem.Name == "©con" ) //指揮者
							{
								info.CONDUCTOR_NAME = metaItem.GetString();
							}
							else if ( metaItem.Name == "©pub" ) //ディスクリビューター
							{
								info.PUBLISHER = metaItem.GetString();
							}
							else if ( metaItem.Name == "©aut" ) //作詞者
							{
								info.WRITER_NAME = metaItem.GetString();
							}

						}
						catch( OutOfMemoryException )
						{
							// Runtime-fatal exceptions propagate; any other failure on one item is
							// logged and the loop moves on to the next item.
							throw;
						}
						catch (StackOverflowException)
						{
							throw;
						}
						catch (ExecutionEngineException)
						{
							throw;
						}

						catch( Exception e )
						{
							ExceptionLog.Write( e , "m4a:readSongInfo(filepath={0}, name={1})" , mFilePath, name );
						}
					}

					// コンピレーションアルバムならアルバムアーティスト
					// そうでなければ、アーティスト
					if( hasProdTag )
					{
						// With the compilation flag set, the artist goes to AUTHOR_NAME; otherwise
						// it goes to ALBUM_ARTIST_NAME.
						info.AUTHOR_NAME = info.ARTIST_NAME;
					}
					else
					{
						info.ALBUM_ARTIST_NAME = info.ARTIST_NAME;
					}
				}

				//タグ情報がなければファイル名から曲名をいれる
				if( string.IsNullOrEmpty( info.SONG_NAME ) )
				{
					info.SONG_NAME = System.IO.Path.GetFileNameWithoutExtension( info.FILE_NAME );
				}

				//タグ情報がなければディレクトリ名から歌手名とアルバム名をいれる
				DirectoryInfo albumDir = Directory.GetParent( mFilePath );
				// A parent whose Name still contains a separator or colon is a root such as "C:\"
				// and is not used. The album name comes from the parent folder and the artist from
				// the grandparent, each only when the tags left that field empty.
				if( (albumDir != null) && (albumDir.Name.IndexOfAny( new char[]{'\\' , '/' , ':'} ) < 0) ) //pathじゃなくてDir名だけにする必要あり。
				{
					if( string.IsNullOrEmpty( info.ALBUM_NAME ) )
					{
						info.ALBUM_NAME = albumDir.Name;
					}
					DirectoryInfo artistDir = albumDir.Parent;
					if( (artistDir != null) && (artistDir.Name.IndexOfAny( new char[]{'\\' , '/' , ':'} ) < 0) ) //pathじゃなくてDir名だけにする必要あり。
					{
						if( string.IsNullOrEmpty( info.ARTIST_NAME ) )
						{
							info.ARTIST_NAME   = artistDir.Name;
						}
					}
				}
				return info;
			}
		}

		/// <summary>
		/// M4a曲の情報を書く
		/// </summary>
		public void writeSongInfo( ISongInfo info )
		{
            throw new NotSupportedException();
		}

		/// <summary>
		/// M4a曲の情報を再構築する
		/// </summary>
		public void restoructSongInfo( ISongInfo info )
		{
            throw new NotSupportedException();
		}

		/// <summary>
		/// M4a曲の情報を削除する
		/// </summary>
		public void removeSongInfo()
		{
            throw new NotSupportedException();
		}

		/// <summary>
		/// M4aデータを読み込む
		/// </summary>
		public BinaryReader getPCMReader()
		{
			// Re-reads the info so that an unplayable file returns null instead of opening a
			// decoder; the output keeps the file's own rate, bit depth and channels.
			ISongInfo info = readSongInfo() ;
			if (info == null)
			{
				return null;
			}
			return getPCMReaderEx(info.SAMPLE_RATE,info.SAMPLE_BIT,info.SAMPLE_CH);
		}

		public BinaryReader getPCMReaderEx(int outputSampleRate, int outputSampleBit, int outputSampleCh)
		{
			try
			{
				// Media Foundation is used unless QuickTime is required.
				if (!QuicktimeRequire.IsQuickTimeRequire)
				{
					return new BinaryReader(new File.MediaFoundation.MFPCMStream(mFilePath, outputSampleRate, outputSampleBit, outputSampleCh ));
				}
				else
				{
					return new BinaryReader(new File.QTML.QTMLPCMStream(mFilePath, outputSampleRate, outputSampleBit, outputSampleCh ));
				}
			}
			catch(ApplicationException)
			{
				// ロスレスの再生はできない
				return null;
			}
			catch(IOException e)
			{
				// I/O failures are logged with the path and passed on to the caller.
				ExceptionLog.Write(e, "M4ASongFile.getPCMReaderConvertedSampleRate({0})" , filePath ) ;
				throw e;
			}
		}

		/// <summary>
		/// Valid only after readSongInfo has reached the sound track and stored a positive
		/// duration; otherwise this throws NotSupportedException.
		/// </summary>
		public double getFineDuration()
		{
			if (0.0 < mFineDuration)
			{
				return mFineDuration;
			}
			throw new NotSupportedException();
		}

	}
}
