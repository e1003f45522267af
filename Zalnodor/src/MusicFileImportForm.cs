/*
 * Runs a modal progress dialog that imports music files into the master database on a background
 * worker. It can also analyze each new song and collect song IDs for a playlist. The Load handler
 * asks whether to analyze, then starts the worker with FilePaths. DoWork enumerates the files,
 * skips unchanged ones by comparing last-write times, adds new songs or updates changed ones, and
 * posts ProgressNotifyData that ProgressChanged renders on the UI thread. When the worker needs
 * the user, it marshals a dialog to the UI thread and blocks on an AutoResetEvent until the dialog
 * handler signals it; closing is refused until RunWorkerCompleted sets _IsUserCloseRequest, and
 * closing restores the SongFinder file mask saved by SetImportFileMask.
 */
#region Using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Runtime;
using Zalnodor.Music.Types;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.Analyze;
using Zalnodor.Utility;
using Zalnodor.Common;

#endregion

namespace Zalnodor
{ 
    /// <summary>
    /// Music file import form.
    /// </summary>
    public partial class MusicFileImportForm : Zalnodor.Controls.IxdavoForm
    {
		#region private field

		IMasterDatabase2 _dbMaster;
		string _fileCheckingTitleString;
		string _fileCheckingString;
		string _processingTitleString;
		string _completedFileNumberString;
		STABackgroundWorker _staBackgroundWorker = new STABackgroundWorker();
		string[] _filePaths;
		int _importedFileCount;
		/// <summary>
		/// Set only by a Yes answer in the Load handler, before the worker starts.
		/// </summary>
		bool _IsAnalyzeImpressionData;
		bool _IsLibraryUpdate;
		bool _IsDragDrop;
		/// <summary>
		/// Stays false until RunWorkerCompleted, so OnFormClosing refuses every close attempt while
		/// the import runs.
		/// </summary>
		bool _IsUserCloseRequest;
		string _playlistName = "";
		/// <summary>
		/// Counts newly added songs that were not analyzed, whether analysis was declined, not
		/// applicable to the file, or failed.
		/// </summary>
		int _importedFileWithoutAnalysisCount;
		/// <summary>
		/// Passed with _playlistName to AddPlaylistSongs after the import loop.
		/// </summary>
		System.UInt32 _targetId;
		/// <summary>
		/// The UI-thread dialog handlers set these AutoResetEvents so the worker thread, blocked in
		/// WaitOne, resumes after the user answers.
		/// </summary>
		EventWaitHandle _syncConfirmOverwriteWaitHandle = new AutoResetEvent(false);
		EventWaitHandle _syncConfirmDRMErrorWaitHandle = new AutoResetEvent(false);
		int MAX_PLAYLIST_SONG_COUNT = PlaylistDefines.MaxPlaylistSongAllowLimit;
		/// <summary>
		/// Song IDs collected during a playlist import, capped at MAX_PLAYLIST_SONG_COUNT and
		/// written in one call after the loop.
		/// </summary>
		List<string> _playlistSongIds = new List<string>();
		bool _isOverPlaylistSongsCount;
		private delegate void ConfirmOverwriteAlreadyRegisteredDelegate(string overwriteFile);
		private event ConfirmOverwriteAlreadyRegisteredDelegate OnConfirmOverwriteShowDialog;
		/// <summary>
		/// Last answer from the overwrite dialog, written on the UI thread and read by the worker;
		/// once it is OK or Cancel, DoWork applies it to every later changed file without asking
		/// again.
		/// </summary>
		DialogResult _overWriteState;
		/// <summary>
		/// Mask that SongFinder had before SetImportFileMask; None means there is nothing to
		/// restore.
		/// </summary>
		FileMask _fileMask;

		#endregion

		/// <summary>Initializes a new instance of the
		/// <see cref="MusicFileImportForm" /> class.</summary>
		public MusicFileImportForm(IMasterDatabase2 dbMaster, bool dragDrop, uint targetId, string playlistName, bool libraryUpdate, string fileCheckTitle, string fileCheking, string processingTitle, string completeFile)
		{
			InitializeComponent();
			
			_dbMaster = dbMaster;
			_fileCheckingTitleString = fileCheckTitle;
			_fileCheckingString = fileCheking;
			_processingTitleString = processingTitle;
			_completedFileNumberString = completeFile;
			_IsLibraryUpdate = libraryUpdate;
			_IsDragDrop = dragDrop;
			_playlistName = playlistName;
			_targetId = targetId;
			
			// These handlers keep their fileAccessBackgroundWorker names but are attached to
			// _staBackgroundWorker.
			_staBackgroundWorker.DoWork += new DoWorkEventHandler(fileAccessBackgroundWorker_DoWork);
			_staBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(fileAccessBackgroundWorker_ProgressChanged);
			_staBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(fileAccessBackgroundWorker_RunWorkerCompleted);
			// Pointing these events at this form's methods makes their Target an
			// ISynchronizeInvoke, which the Confirm methods use to reach the UI thread.
			this.OnConfirmOverwriteShowDialog = new ConfirmOverwriteAlreadyRegisteredDelegate(ConfirmOverwriteAlreadyRegisteredShowDialog);
			this.OnConfirmDRMErrorShowDialog = new ConfirmDRMErrorDelegate(ConfirmDRMErrorShowDialog);
		}
		
		#region Properties

		/// <summary>
		/// Gets or sets the music file path.
		/// </summary>
		/// <value></value>
		public string[] FilePaths
		{
			// Setting either path property resets the imported count, so each run starts from
			// zero.
			set
			{
				_filePaths = value;
				_importedFileCount = 0;
			}
			get
			{
				return _filePaths;
			}
		}

		/// <summary>
		/// Gets or sets the music file path.
		/// </summary>
		/// <value></value>
		public string FilePath
		{
			set
			{
				_filePaths = new string[1];
				_filePaths[0] = value;
				_importedFileCount = 0;
			}
			get
			{
				// Expects a path to have been set; returns only the first entry of FilePaths.
				return _filePaths[0];
			}
		}

		/// <summary>
		/// Gets the number of imported file.
		/// </summary>
		/// <value>The number of the imported file.</value>
		public int ImportedFileNumber
		{
			get
			{
				return _importedFileCount;
			}
		}

		/// <summary>
		/// Gets the number of imported file not analyzing.
		/// </summary>
		/// <value>The number of the imported file.</value>
		public int ImportedFileNumberWithoutAnalysis
		{
			get
			{
				return _importedFileWithoutAnalysisCount;
			}
		}

		#endregion

		#region Form event methods

		/// <summary>
		/// The analysis question is asked before the worker starts, so DoWork reads a settled
		/// _IsAnalyzeImpressionData.
		/// </summary>
		void MusicFileImportForm_Load(object sender, EventArgs e)
		{
			// call in UI thread.
			if ((DialogResult.Yes).Equals(MessageBox.Show(Zalnodor.Properties.Resources.String_IsAnalyzeSommelierData, ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question)))
			{
				// do analyze.
				_IsAnalyzeImpressionData = true;
			}
			
			_importedFileCount = 0;
			
			filePathLabel.Text = null;
			fileNumberLabel.Text = null;
			fileImportProgressBar.Minimum = 0;
			// With Maximum 0 and Marquee style the bar only animates until the first progress
			// report calls InitImportFileProgressDisplay(100).
			fileImportProgressBar.Maximum = 0;
			fileImportProgressBar.Value = 0;
			fileImportProgressBar.Style = ProgressBarStyle.Marquee;
			filePathLabel.Text = _fileCheckingString;
			_staBackgroundWorker.RunWorkerAsync(_filePaths);
		}

		void cancelButton_Click(object sender, EventArgs e)
		{
			// Only requests cancellation; DoWork polls CancellationPending between files and
			// inside analysis, and the form closes from RunWorkerCompleted.
			_staBackgroundWorker.CancelAsync();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Cancels every close, including the Cancel button's DialogResult and the Escape key,
			// until the worker has finished.
			if(_IsUserCloseRequest.Equals(false))
			{
				e.Cancel = true;
			}
			base.OnFormClosing(e);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Restores the SongFinder file mask that SetImportFileMask replaced.
			RollbackImportFileMask();
			base.OnFormClosed(e);
		}

		/// <summary>
		/// Payload carried in UserState from the worker to ProgressChanged; Type defaults to
		/// FileImporting.
		/// </summary>
		internal class ProgressNotifyData
		{
			internal string FilePath;
			internal bool IsAnalyze;
			internal int percentage;
			internal int importtedFiles;
			internal ProgressType Type;
		}

		/// <summary>
		/// A null or empty name, or a single tab, means a plain library import rather than a
		/// playlist import.
		/// </summary>
		private static bool isPlaylist(string playlistName)
		{
			if (string.IsNullOrEmpty(playlistName) ||
				playlistName == "" ||
				playlistName == "\t")
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// percentage is -1 while the total file count is unknown; with a null path, this first
		/// report initializes the bar to 0..100.
		/// </summary>
		void AsyncProgressReport(
			bool IsAnalyze
			, string filePath
			, int percentage
			, int importtedFiles)
		{
			ProgressNotifyData noticeData
				=  new ProgressNotifyData();
			noticeData.IsAnalyze = IsAnalyze;
			noticeData.FilePath = filePath;
			noticeData.percentage = percentage;
			noticeData.importtedFiles = importtedFiles;

			_staBackgroundWorker.ReportProgress(percentage, noticeData);
		}

		/// <summary>
		/// Reports with percentage 0; the 1 ms sleep yields so the UI thread can repaint before the
		/// playlist write that follows it in DoWork.
		/// </summary>
		void AsyncProgressReport(ProgressType type)
		{
			ProgressNotifyData noticeData = new ProgressNotifyData();
			noticeData.Type = type;

			_staBackgroundWorker.ReportProgress(0, noticeData);
			System.Threading.Thread.Sleep(1);
		}

		internal enum ProgressType
		{	
			FileImporting,
			PlaylistUpdating
		}

		void fileAccessBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// Runs on the worker thread; UI state is touched only through ReportProgress or the
			// Confirm methods.
			string[] tstr = e.Argument as string[];
			string[] newPlaylistFiles = new string[tstr.Length];
			// Playlist imports enumerate this copy, so later changes to _filePaths don't affect
			// the run.
			Array.Copy(tstr, newPlaylistFiles, tstr.Length);

			bool isDRMErrMsgShowed = false;
			int rollbackCount = 0;
			_importedFileCount = 0;
			int _allFileCount = 0;

			// カウント数を取得する。
			if (isPlaylist(_playlistName).Equals(false))
			{
				// 取得数が取れるまでの割り込みを行う。
				// ver1.01以降高速化のため。
				SongFinder.GetFind2CountDelegate delg = new SongFinder.GetFind2CountDelegate(SongFinder.GetFind2Count);

				// The total for a recursive scan is computed asynchronously; until the callback
				// assigns _allFileCount it stays 0, every percentage stays -1, and the display
				// shows marquee.
				delg.BeginInvoke((string[])tstr.Clone(), delegate(IAsyncResult ar)
				{
					_allFileCount = delg.EndInvoke(ar);
				}, null);
			}

			SongAnalyze SA = new SongAnalyze();
			SongAnalyze.AnalyzedData DB = new SongAnalyze.AnalyzedData();
			AsyncProgressReport(false, null, -1, _importedFileCount);
	
			// Maps each registered file path to its stored timestamp, used below to detect files
			// that are already in the database.
			IDictionary<string, DateTime> list = _dbMaster.GetFileDateTimeDictionary(null);

			IDbTransaction trans = null;
			// Starts at -1 so the first file yields percentage 0.
			int allcount = -1;
			string nowDir = "";
			KeyValuePair<string, IPictureContents> nowPicture =
				new KeyValuePair<string, IPictureContents>(string.Empty, null);

			try
			{
				string[] files;
				bool isRecursive = false;

				// Library imports recurse into folders and learn the total asynchronously;
				// playlist imports take the listed files as they are and know the total up front.
				if (isPlaylist(_playlistName).Equals(false))
				{
					files = _filePaths;
					isRecursive = true;
				}
				else
				{
					files = newPlaylistFiles;
					isRecursive = false;
					_allFileCount = files.Length;
				}

				// Each path is processed in its own try, so a database or file error on one file
				// is logged and the loop moves on; only OutOfMemoryException escapes.
				foreach (string path in SongFinder.enumFiles(files, isRecursive))
				{
					int percentage = -1;
					try
					{
						ISongFile FileInfo = null;
						ISongInfo SInfo = null;
						bool isAnalyze = false;
						string songID = string.Empty;
						bool isExecute = false;

						// NOTE: UI更新待ち
						System.Threading.Thread.Sleep(1);

						allcount++;
						if (0 < _allFileCount)
						{
							// Example: the 3rd file (allcount 2) of 8 gives 2*100/8 = 25; the
							// clamp covers enumeration yielding more files than were counted.
							percentage = allcount * 100 / _allFileCount;
							if (100 < percentage)
								percentage = 100;
						}

						// キャンセル要求を監視する。
						if (_staBackgroundWorker.CancellationPending)
						{
							break;
						}

						// For a playlist import, stops once the ID list is full and flags the
						// limit for RunWorkerCompleted to report.
						if (IsAvailableAddSongToPlaylist.Equals(false))
						{
							_isOverPlaylistSongsCount = true;
							break;
						}

						// Each OOM retry loop allows one GC.Collect and retry; a second
						// OutOfMemoryException in the same step is rethrown and ends the run.
						int recoverCountForOOM = 0;
						while (true)
						{
							try
							{
								// ファイル覧進行状況更新。
								string dir = Path.GetDirectoryName(path);
								// Reports only when the directory changes, compared
								// case-insensitively through ToUpper, to keep progress traffic
								// low.
								if (dir.ToUpper() != nowDir)
								{
									nowDir = dir.ToUpper();
									AsyncProgressReport(false, dir, percentage, _importedFileCount);
								}

								FileInfo = SongFinder.GetSongFile(path);

								if (FileInfo != null)
								{
									// The file is already registered, so it is either skipped or
									// its record is updated (isExecute).
									if (list.ContainsKey(FileInfo.filePath))
									{
										FileInfo fi = new FileInfo(FileInfo.filePath);
										DateTime lkt = list[FileInfo.filePath];
										DateTime ft = fi.LastWriteTimeUtc;
										// Drops the sub-second part, e.g. 12:00:05.730 becomes
										// 12:00:05, so it compares with the stored time at
										// whole-second precision.
										ft = ft.AddTicks(-(ft.Ticks % TimeSpan.TicksPerSecond));

										// Registered files join the playlist even when they are
										// unchanged and skipped below.
										if (isPlaylist(_playlistName).Equals(true))
										{
											string ID = FileInfo.readSongInfo().SONG_ID;
											if (AddPlaylistSongID(ID))
											{
												AsyncProgressReport(false, path, percentage, _importedFileCount);
												Thread.Sleep(50);
											}
										}

										if (lkt.Equals(ft))
										{
											FileInfo = null;
										}
										else if (!_IsLibraryUpdate)
										{
											// フォルダ登録時は最後に選択された結果を反映させ
											// 個別登録時は個別に取得するように見せかける。

											// 上書き確認ダイアログを表示し、それを訪ねる。
											if (_overWriteState == DialogResult.OK)
											{
												// DO NOTHING
											}
											else if (_overWriteState == DialogResult.Cancel)
											{
												FileInfo = null;
											}
											else
											{
												// Blocks this worker thread until the user answers
												// the dialog on the UI thread.
												if (ConfirmOverwriteAlreadyRegistered(path).Equals(false))
												{
													FileInfo = null;
												}
											}
										}
										// A FileInfo that survives here means the existing record
										// will be updated rather than added.
										if (FileInfo != null)
										{
											isExecute = true;
										}
									}
								}
								break;
							}
							catch (OutOfMemoryException)
							{
								if (0 < recoverCountForOOM)
								{
									throw;
								}
								ExceptionLog.Write("Recover OutOfMemory@FileImport.GetFile");
								GC.Collect();
								recoverCountForOOM++;
							}
						}
						// Non-null for unregistered files and for changed registered files the
						// user did not decline.
						if (FileInfo != null)
						{
							// 処理中のファイル覧進行状況更新。
							AsyncProgressReport(false, path, percentage, _importedFileCount);
							recoverCountForOOM = 0;
							while (true)
							{
								try
								{
									SInfo = FileInfo.readSongInfo();
									// A null song info jumps past the final progress report to the
									// next file.
									if (SInfo == null)
										goto SKIP_RECORD_SERVICE;
									break;
								}
								catch (OutOfMemoryException)
								{
									if (0 < recoverCountForOOM)
									{
										throw;
									}
									ExceptionLog.Write("Recover OutOfMemory@FileImport.ReadSongInfo");
									GC.Collect();
									recoverCountForOOM++;
								}
							}
							
							// Protected files are never imported or counted; the warning appears
							// only once per run.
							if (SInfo.IS_PROTECTED.Equals(true))
							{
								// DRM ファイルを読もうとした。
								if (isDRMErrMsgShowed.Equals(false))
								{
									ConfirmMusicFileWithDRM(path);
									isDRMErrMsgShowed = true;
								}

								continue;
							}
							// WMA にはジャケット情報が含まれない曲もある？
							// だとすると、同フォルダに Folder.jpg みたいなのがあるかも。
							try
							{
								// ユーザランド情報のジャケット画像が無い場合。
								if (SInfo.PICT_ID == null)
								{
									string directoryName = Path.GetDirectoryName(path);

									// The fallback picture is looked up once per directory and
									// cached in nowPicture, so later files in the same folder
									// reuse it, or its absence.
									if (nowPicture.Key != directoryName)
									{
										nowPicture = new KeyValuePair<string, IPictureContents>(directoryName, null);

										// ファイル名は希望順にソート。
										string[] filenames = 
                                {
                                    "Folder.bmp",
                                    "Folder.jpeg",
                                    "Folder.jpg",
                                    "Folder.png",
                                    "AlbumArtSmall.bmp",
                                    "AlbumArtSmall.jpeg",
                                    "AlbumArtSmall.jpg",
                                    "AlbumArtSmall.png",
                                };

										// このディレクトリにそれぽい画像ファイルがあるかどうか。
										foreach (string filename in filenames)
										{
											// Candidates are tried in list order; the first that
											// exists is loaded and the search stops.
											string fullpath = Path.Combine(directoryName, filename);
											if (System.IO.File.Exists(fullpath))
											{
												PictureContents picture = PictureContents.FromFile(fullpath);
												nowPicture = new KeyValuePair<string, IPictureContents>(directoryName, picture);
												break;
											}
										}
									}

									// 見つかった画像をあてがう。
									if (nowPicture.Key == directoryName && nowPicture.Value != null)
									{
										SInfo.PICT_ID = nowPicture.Value;
									}
								}
							}
							catch (Exception)
							{
								// 失敗するとまずい。
								// 発生原因がイメージ時点でGDIエラーだから。
							}
							#region CGM analyze data
							//  曲解析を行う BEGIN
							if (SongFinder.isSongFile(path)
								&& !isExecute && _IsAnalyzeImpressionData)
							{
								// Analysis runs only for new song files when the user agreed;
								// updated records of changed files are not re-analyzed.
								int recoverCountForOOM1 = 0;
								while (true)
								{
									try
									{
										int analyzePercentage = -1;
										SafeTick safeTick = new SafeTick();

										isAnalyze = SA.AnalyzeOnePath(false,
											path,
											(uint)SInfo.FILE_SIZE,
											(uint)(SInfo.DURATION * 1000),
											(uint)SInfo.SAMPLE_RATE,
											(uint)SInfo.SAMPLE_CH,
											SInfo.GENRE_NAME,
											ref DB,
											(int now, int max) =>
											{
												if (_staBackgroundWorker.CancellationPending)
												{
													return false;
												}

												// Throttles reports to when the value changed and
												// safeTick's TickCount exceeds 100, then resets the
												// tick; returning false signals a pending
												// cancellation.
												if (analyzePercentage != now
													&& 100 < safeTick.TickCount)
												{
													AsyncProgressReport(true, null, now, _importedFileCount);

													analyzePercentage = now;
													safeTick.Reset();
												}

												return true;
											});
										break;
									}
									catch (OutOfMemoryException)
									{
										if (0 < recoverCountForOOM1) throw;
										else
										{
											ExceptionLog.Write("Recover OutOfMemory@FileImport.Analyze");
											GC.Collect();
											recoverCountForOOM1++;
										}
									}
									catch (Exception)
									{
										// Any other analysis failure still imports the song, just
										// unanalyzed.
										isAnalyze = false;
										break;
									}
								}
								// A cancellation during analysis leaves the foreach before this
								// song is written.
								if (_staBackgroundWorker.CancellationPending)
								{
									break;
								}
							}
							// 曲解析を行う END
							#endregion

							if (rollbackCount % 100 == 0)
							{
								// Runs for the 1st, 101st, 201st written record: rollbackCount is
								// reset to 0 and then incremented, so it reaches 100 again after a
								// hundred records. Any open transaction is committed and a new one
								// begun; from the second batch on, the heap is also collected.
								if (trans != null)
								{
									trans.Commit();
									trans.Dispose();
									trans = _dbMaster.BeginTrans();
									rollbackCount = 1;
								}

								if (0 < (_importedFileCount)) {
									GC.Collect();
									GC.WaitForPendingFinalizers();
									GC.Collect();
								}
								rollbackCount = 0;
							}

							rollbackCount++;

							// 曲情報を追加する。
							int recoverCountForOOM2 = 0;
							while (true)
							{
								try
								{
									if (isExecute)
									{
										// Rewrites the record but keeps its file and registration
										// dates.
										UpdateSongsMask mask = UpdateSongsMask.ForReCreate;
										mask &= ~(
											UpdateSongsMask.FileDate |
											UpdateSongsMask.RegisterDate
											);

										// ユーザーランド画像がIDがない場合は反映しない。
										// １枚１枚はサイズが小さいのであまり効果はないが
										// DBに BLOB 画像丸抱え型はサイズが大きいので効果絶大。
										if (SInfo.PICT_ID == null)
										{
											// Without a picture, the existing picture columns are
											// left as they are instead of being cleared.
											mask &= ~UpdateSongsMask.PictId;
											mask &= ~UpdateSongsMask.PictUri;
										}

										MasterDBObject3 dbm = (MasterDBObject3)_dbMaster;
										// The cast means _dbMaster must be a MasterDBObject3 for
										// updates to work.
										dbm.updateSongsCore(new string[] { SInfo.SONG_ID }, mask, SInfo, false);
									}
									else
									{
										// The callback accepts every old/new song conflict; songID
										// stays empty for updates, so the attribute step below
										// runs only for new songs.
										songID = _dbMaster.AddSong_NoEvent(0, SInfo, (ISongInfo oldSong, ISongInfo newSong) => { return true; });
									}

									if (!isExecute)
									{
										// New songs start with zap switched off.
										_dbMaster.SetSongAtt(songID, (int)SongAttribute.Zap_Index, (int)TrackZapStatus.ZAP_OFF,
															 new int[] { 0, 0, 0, 0, 0 },
															 new string[] { "", "", "", "", "" });

										if (!isAnalyze)
										{
											_importedFileWithoutAnalysisCount++;
										}
									}
									break;
								}
								catch (OutOfMemoryException)
								{
									if (0 < recoverCountForOOM2) throw;
									else
									{
										ExceptionLog.Write("Recover OutOfMemory@FileImport.WriteSong");
										GC.Collect();
										recoverCountForOOM2++;
									}
								}
							}

							//分析結果を保存する。
							if (songID != string.Empty)
							{
								// Analyzed songs get their category and zap position from DB; when
								// analysis was declined, zeroed attributes are stored; when a
								// requested analysis failed, none are stored.
								int recoverCountForOOM3 = 0;
								while (true)
								{
									try
									{
										if (isPlaylist(_playlistName))
										{
											// Adds the new song to the playlist, subject to the
											// same limit.
											AddPlaylistSongID(songID);
										}

										if (SongFinder.isSongFile(path))
										{
											if (isAnalyze)
											{
												_dbMaster.SetSongAtt(songID, (int)SongAttribute.Category_ID, (int)TrackCategoryData.CategoryClassical,
											new int[] {
											(int)DB.CategoryID,
											0,
											(int)DB.ZapPos,
											2,
											0
											},
											null);

												AsyncProgressReport(true, null, 100, _importedFileCount);
											}
											else if (!_IsAnalyzeImpressionData)
											{
												_dbMaster.SetSongAtt(songID, (int)SongAttribute.Category_ID, (int)TrackCategoryData.CategoryClassical,
											new int[] { 0, 0, 0, 0 },
											null);
											}
										}
										break;
									}
									catch (OutOfMemoryException)
									{
										if (0 < recoverCountForOOM3) throw;
										else
										{
											ExceptionLog.Write("Recover OutOfMemory@FileImport.WriteAttributes");
											GC.Collect();
											recoverCountForOOM3++;
										}
									}
								}
							}

							// Counts every written song, added or updated, then disposes its info.
							_importedFileCount++;

							FileInfo = null;
							SInfo.Dispose();
							SInfo = null;
						}
						else
						{
							continue;
						}

					}
					catch (MusicDatabaseException mde)
					{
						ExceptionLog.Write(mde, "dberror file=" + path + " " + mde.Message);
					}
					catch (MusicFileException mfe)
					{
						ExceptionLog.Write(mfe, "fileerror file=" + path + " " + mfe.Message);
					}
					catch (OutOfMemoryException)
					{
						throw;
					}
					catch (Exception e2)
					{
						ExceptionLog.Write(e2, "fileerror file=" + path + " " + e2.Message);
					}

					// Reached after each written song or logged error; skipped files use continue,
					// and the null-info case jumps past it.
					AsyncProgressReport(false, path, percentage, _importedFileCount);
				SKIP_RECORD_SERVICE:
					continue;
				}

				// Playlist songs are written in one call after the loop, starting at position 0 of
				// the target list.
				if (isPlaylist(_playlistName) && (0 < _playlistSongIds.Count))
				{
					// Switches the UI to the wait message and disables Cancel, since cancellation
					// is no longer checked from here.
					AsyncProgressReport(ProgressType.PlaylistUpdating);

					// ファイルからの登録は、mergeでなく、そのまま上詰め追加。
					_dbMaster.AddPlaylistSongs(_targetId, _playlistName, 0, _playlistSongIds);

					_playlistSongIds.Clear();
				}
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception e3)
			{
				ExceptionLog.Write(e3, "MusicFileImpoertForm.cs");
				throw;
			}
			finally
			{
				// Runs on success, error and cancellation alike, committing any open batch.
				if (trans != null)
				{
					trans.Commit();
					trans.Dispose();
				}

				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect();
			}

			try
			{
				// Trying to reserve 1 MB checks whether memory is tight; if it is, the heap is
				// collected once more.
				using (MemoryFailPoint failPoint = new MemoryFailPoint(1))
				{
				}
			}
			catch (InsufficientMemoryException)
			{
				GC.Collect();
			}
			catch (NotImplementedException)
			{
				// Mono has no MemoryFailPoint: no reservation to try.
			}
		}

		void fileAccessBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// Runs on the UI thread, so controls are updated directly.
			ProgressNotifyData notice = e.UserState as ProgressNotifyData;

			if (notice.Type == ProgressType.PlaylistUpdating)
			{
				fileImportProgressBar.Style = ProgressBarStyle.Marquee;
				filePathLabel.Text = Properties.Resources.String_Message_Wait;

				cancelButton.Enabled = false;
				return;
			}

			if (notice.IsAnalyze)
			{
				// Analysis progress goes to the title bar, e.g. the title followed by "(42%)",
				// leaving the file labels untouched.
				Text = string.Format("{0}  ({1}%)", _processingTitleString, e.ProgressPercentage);
			}
			else
			{
				UpdateImportFileProgressDisplay(
					notice.FilePath,
					notice.percentage,
					notice.importtedFiles);
			}
		}

		void fileAccessBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Lets OnFormClosing allow the form to close from here on.
			_IsUserCloseRequest = true;
			if (e.Error != null)
			{
				// Rethrows a worker exception on the UI thread.
				throw e.Error;
			}

			if (e.Cancelled.Equals(true))
			{
				DialogResult = DialogResult.Cancel;
			}

			if (isPlaylist(_playlistName))
			{
				if (_isOverPlaylistSongsCount)
				{
					MessageBox.Show(Properties.Resources.String_SongInPlaylistExeedAllowLimit, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			// On success the bar is filled and the form closes itself after a delay of 1000;
			// closing it first cancels the pending call.
			if (DialogResult != DialogResult.Cancel)
			{
				DelayInvokerTimerImpl delay = new DelayInvokerTimerImpl();
				this.fileImportProgressBar.Value = this.fileImportProgressBar.Maximum;
				
				if (this.fileImportProgressBar.Style == ProgressBarStyle.Marquee)
				{
					this.fileImportProgressBar.Style = ProgressBarStyle.Blocks;
				}
					//完了時にダイアログをユーザーが閉じたら、遅延実行を停止する。

				FormClosing += delegate(object s, FormClosingEventArgs a)
				{
					delay.Cancel();
				};

				delay.Invoke(1000, delegate()
				{
					//Closingのフックをしているので、Closedにイベントを登録しても完了にならない。
					//従って、ユーザーが処理中に閉じた時の InvalidOperationException が発生するケースを慣らす。
					try
					{
						Close();
					}
					catch (InvalidOperationException)
					{
					}
				});
			}
			else
			{
				Close();
			}
		}

		#endregion

		#region Private methods
		void InitImportFileProgressDisplay(int max)
		{
			fileImportProgressBar.Minimum = 0;
			fileImportProgressBar.Maximum = max;
			fileImportProgressBar.Value = 0;
			fileImportProgressBar.Style = ProgressBarStyle.Blocks;
			filePathLabel.Text = null;
			fileNumberLabel.Text = null;
		}

		string GetFileNumberString(int value)
		{
			string str = string.Format("{0} {1}", _completedFileNumberString, value);
			return str;
		}

		/// <summary>
		/// A value of -1 means unknown: with no file it resets the bar; otherwise it falls outside
		/// 0..Maximum and the bar switches to marquee.
		/// </summary>
		void UpdateImportFileProgressDisplay(string file, int value, int importedFiles)
		{
			if (value == -1)
			{
				if (file == null ||
					file == "")
				{
					InitImportFileProgressDisplay(100);
					return;
				}
			}
			filePathLabel.Text = file;

			// Example: 25 within 0..100 shows 25% in block style, while -1 shows marquee.
			if ((fileImportProgressBar.Minimum <= value) && (value <= fileImportProgressBar.Maximum))
			{
				if (fileImportProgressBar.Style != ProgressBarStyle.Blocks)
				{
					fileImportProgressBar.Style = ProgressBarStyle.Blocks;
				}
				fileImportProgressBar.Value = value;
			}
			else
			{
				if (fileImportProgressBar.Style != ProgressBarStyle.Marquee)
				{
					fileImportProgressBar.Style = ProgressBarStyle.Marquee;
				}
			}

			fileNumberLabel.Text = GetFileNumberString(importedFiles);
		}

		void ConfirmOverwriteAlreadyRegisteredShowDialog(string overwriteFile)
		{
			// Runs on the UI thread; the answer is stored before the worker waiting in
			// ConfirmOverwriteAlreadyRegistered is signalled.
			using (ConfirmImportFileOverwriteForm frm = new ConfirmImportFileOverwriteForm())
			{
				frm.Description = Properties.Resources.String_AlreadyImpotedOverwiteSongInfo;
				frm.FilePath = overwriteFile;
				this._overWriteState = frm.ShowDialog();
			}
			this._syncConfirmOverwriteWaitHandle.Set();
		}

		bool ConfirmOverwriteAlreadyRegistered(string overwriteFile)
		{
			bool ret = false;

			if (OnConfirmOverwriteShowDialog != null)
			{
				ISynchronizeInvoke isync = OnConfirmOverwriteShowDialog.Target as ISynchronizeInvoke;
				// Invoke blocks until the handler returns, and the handler sets the event, so
				// WaitOne then returns at once; when no marshaling is needed, the handler runs
				// inline.
				if (isync != null && isync.InvokeRequired)
				{
					isync.Invoke(OnConfirmOverwriteShowDialog, new object[] { overwriteFile });
				}
				else
				{
					OnConfirmOverwriteShowDialog(overwriteFile);
				}

				_syncConfirmOverwriteWaitHandle.WaitOne();

				// OK or Yes allow the overwrite; any other result, including Cancel, No or None,
				// declines it.
				switch (_overWriteState)
				{
					case DialogResult.OK:
					case DialogResult.Yes:
						ret = true;
						break;
					case DialogResult.Cancel:
					case DialogResult.No:
						ret = false;
						break;
				}
			}
			return ret;
		}

		bool IsAvailableAddSongToPlaylist
		{
			get
			{
				// IDs are added only during playlist imports, so a library import passes this
				// check while the limit is positive.
				if (_playlistSongIds.Count < MAX_PLAYLIST_SONG_COUNT)
				{
					return true;
				}
				return false;
			}
		}

		bool AddPlaylistSongID(string songID)
		{
			if (_playlistSongIds.Count < MAX_PLAYLIST_SONG_COUNT)
			{
				_playlistSongIds.Add(songID);
				return true;
			}

			// A full list records the overflow for the message in RunWorkerCompleted.
			_isOverPlaylistSongsCount = true;
			return false;
		}
		#endregion

		#region DRM Detection
		private delegate void ConfirmDRMErrorDelegate(string overwriteFile);

		private event ConfirmDRMErrorDelegate OnConfirmDRMErrorShowDialog;

		void ConfirmDRMErrorShowDialog(string overwriteFile)
		{
			// The warning text is followed by a blank line and the path of the first protected
			// file.
			string msg = Properties.Resources.String_FileImport_NotImportMusicFileWithDRM 
				+ "\r\n\r\n" + overwriteFile;
			MessageBox.Show(this, msg, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			_syncConfirmDRMErrorWaitHandle.Set();
		}

		void ConfirmMusicFileWithDRM(string overwriteFile)
		{
			if (OnConfirmDRMErrorShowDialog != null)
			{
				ISynchronizeInvoke isync = OnConfirmDRMErrorShowDialog.Target as ISynchronizeInvoke;
				// The warning is posted with BeginInvoke, and the WaitOne below holds the worker
				// until the message box is dismissed and the handler sets the event.
				if (isync != null && isync.InvokeRequired)
				{
					// DRM警告表示は、上書きなどのように同期しない。
					isync.BeginInvoke(OnConfirmDRMErrorShowDialog, new object[] { overwriteFile });
				}
				else
				{
					OnConfirmDRMErrorShowDialog(overwriteFile);
				}

				_syncConfirmDRMErrorWaitHandle.WaitOne();
			}
		}
		#endregion

		public void SetImportFileMask(FileMask userSettingFileMask)
		{
			// Call before the form loads; the previous SongFinder mask is saved so
			// RollbackImportFileMask can restore it on close.
			_fileMask = SongFinder.GetFileMask();
			SongFinder.SetFileMask(userSettingFileMask);
		}

		void RollbackImportFileMask()
		{
			// None means no mask was saved or it was already restored, so a repeated call does
			// nothing.
			if(_fileMask != FileMask.None)
			{
				SongFinder.SetFileMask(_fileMask);
				_fileMask = FileMask.None;
			}
		}
    }
}
