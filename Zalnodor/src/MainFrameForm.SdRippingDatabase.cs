/*
 * Builds or deletes the SD ripping database on a drive, and drives the main window's sync button.
 * Creation reads the album list from the drive and lets the user pick TOCs to look up. It fetches
 * candidate albums for those TOCs, lets the user settle album and artwork per TOC, fills default
 * mood values, then runs the synchronizer on a background delegate behind a progress dialog.
 * Deletion uses the same dialog pattern: the worker posts OK or Abort to a close delegate through
 * BeginInvoke, and file-sync problems are sent to the UI thread with Invoke. The sync-button code
 * enables the button, shows percentage progress, and starts the background sync worker or cancels
 * a running one.
 */
using AMG.Lasso;
using Zalnodor.Controls;
using Zalnodor.Lasso;
using Zalnodor.Music;
using Zalnodor.Music.Database;
using Zalnodor.Music.Database.DAP.WWN;
using Zalnodor.Music.Database.SDRipping;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;
using Zalnodor.Properties;
using Zalnodor.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace Zalnodor
{
    public partial class MainFrameForm
    {
        #region SDリッピングデバイスフラッシュ更新起動時用メソッド

        /// <summary>
        /// Returns true only when the final progress dialog ends with OK. It returns false when
        /// either album dialog is cancelled, when the TOC lookup is cancelled or aborted, when the
        /// drive is not ready at any of its readiness checks, and when the sync is cancelled or
        /// fails.
        /// </summary>
        private bool _execSdRippingCreateDatabaseCore(char chDrive)
        {
            // データベース状態取得

            var jdbTocs = SDRippingUtil.ReadRippingInfo(chDrive);
            // Maps each TOC to its album entry so the second dialog can find the drive entry for a
            // row; two entries with the same Toc would make Add throw.
            Dictionary<string, SDRippingAlbumInfo> dictJdbTocs = new Dictionary<string, SDRippingAlbumInfo>();
            foreach (var one in jdbTocs)
            {
                dictJdbTocs.Add(one.Toc, one);
            }

            SDRippingSyncInfoUtil syncInfoUtil = new SDRippingSyncInfoUtil(chDrive);
            if (syncInfoUtil.Exists())
            {
                // Loading runs before any dialog, and receives the same list object that the rest
                // of the method reads and changes.
                syncInfoUtil.Load(jdbTocs);
            }

            //
            // TOC取得
            // 
            List<string> tocList = new List<string>();

            //
            // SDリッピングデバイスデータベース更新用メソッド
            //
            SDRippingMediaSynchronizer rippingSync = null;
            // Declared outside the using block so that the lambdas below capture the variable
            // itself.
            ProgressForm frmProgress = null;

            // (1) TOC取得
            DriveInfo driveInfo = null;
            // First dialog: the user picks which TOCs to look up online, and each row of tblTocs
            // whose Enabled cell is true adds its TocID to tocList.
            using (FlashUpdate_AlbumSelectForm frmSelect = new FlashUpdate_AlbumSelectForm())
            {
                // The same visibility copy runs on load, on cell click and on each menu-item
                // click, so the dialog's web-search items always follow the main window's current
                // Available state.
                frmSelect.Load += (object sender, EventArgs e) =>
                {
                    // D-Lサイト表示がオフの場合に、ウェブ検索を呼ばれないようにする。
                    frmSelect.webSearchWikipediaToolStripMenuItem.Visible = webSearchWikipediaToolStripMenuItem.Available;
                    frmSelect.webSearchAmazonToolStripMenuItem.Visible = webSearchAmazonToolStripMenuItem.Available;
                };
                frmSelect.dataGridView.CellContentClick += (object sender, DataGridViewCellEventArgs e) =>
                {
                    // D-Lサイト表示がオフの場合に、ウェブ検索を呼ばれないようにする。
                    frmSelect.webSearchWikipediaToolStripMenuItem.Visible = webSearchWikipediaToolStripMenuItem.Available;
                    frmSelect.webSearchAmazonToolStripMenuItem.Visible = webSearchAmazonToolStripMenuItem.Available;
                };
                frmSelect.webSearchWikipediaToolStripMenuItem.Click += (object sender, EventArgs e) =>
                {
                    frmSelect.webSearchWikipediaToolStripMenuItem.Visible = webSearchWikipediaToolStripMenuItem.Available;
                    frmSelect.webSearchAmazonToolStripMenuItem.Visible = webSearchAmazonToolStripMenuItem.Available;
                };
                frmSelect.webSearchAmazonToolStripMenuItem.Click += (object sender, EventArgs e) =>
                {
                    frmSelect.webSearchWikipediaToolStripMenuItem.Visible = webSearchWikipediaToolStripMenuItem.Available;
                    frmSelect.webSearchAmazonToolStripMenuItem.Visible = webSearchAmazonToolStripMenuItem.Available;
                };

                var result = frmSelect.ShowDialog();

                // Any result other than OK or Cancel falls through with tocList still empty, so
                // the online lookup is skipped but the method goes on.
                switch (result)
                {
                    case DialogResult.OK:
                        foreach (DataRow row in frmSelect.tblTocs.Rows)
                        {
                            if ((bool)row["Enabled"])
                            {
                                var toc = (string)row["TocID"];
                                tocList.Add(toc);
                            }
                        }
                        break;
                    case DialogResult.Cancel:
                        return false;
                }
            }

            // yyFix reads IsReady afresh on every call, so each check after a dialog or network
            // step sees the drive's current state.
            driveInfo = new DriveInfo(chDrive.ToString());

            FunctionDelegate<bool> yyFix = () => driveInfo.IsReady;
            if (!yyFix())
            {
                return false;
            }

            // The lookup runs only when at least one TOC was picked. Cancel returns false. Abort
            // shows a network message for a CommunicationException and a server message for any
            // other error. Other results continue.
            TocGetterProgressGui tocGetter = new TocGetterProgressGui(GetLookupCulture());
            if (0 < tocList.Count)
            {
                switch (tocGetter.Run(tocList))
                {
                    case DialogResult.Cancel:
                        return false;
                    case DialogResult.Abort:
                        if (tocGetter.OccuredException is CommunicationException)
                        {
                            MessageBox.Show(this, Resources.String_Message_NotAvailableNetwork, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                        else
                        {
                            MessageBox.Show(this, Resources.String_Message_NotAvailableAmgServer, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                        return false;
                }
            }

            if (!yyFix())
            {
                return false;
            }

            // dict maps each drive TOC to its candidate list; list holds the same list objects in
            // drive order.
            var candidateData = new
            {
                dict = new Dictionary<string, List<SDRippingAlbumInfo>>(),
                list = new List<List<SDRippingAlbumInfo>>()
            };

            // For each album on the drive, builds its candidate list. Parsed lookup albums come
            // first, one per AlbumID, followed by the drive's own entry when its AlbumID is not
            // among them.
            foreach (SDRippingAlbumInfo testJdbToc in jdbTocs)
            {
                string idErrorYY = testJdbToc.Toc;
                TocGetterProgressGui.GetSongCountFromAMGTocString(idErrorYY);

                List<SDRippingAlbumInfo> trackInfoFriendList4 = new List<SDRippingAlbumInfo>();
                // A TOC that appears twice in the drive list would make this Add throw, the same
                // as the Add into dictJdbTocs.
                candidateData.dict.Add(idErrorYY, trackInfoFriendList4);
                candidateData.list.Add(trackInfoFriendList4);

                XmlNodeList xmlList2 = null;
                // Lookup XML is read only for TOCs the user picked, and only when the returned
                // document has a root element.
                if (tocList.Contains(idErrorYY))
                {
                    XmlDocument doc = tocGetter.foundTocs[idErrorYY];
                    if (doc != null && doc.DocumentElement != null)
                    {
                        xmlList2 = doc.SelectNodes("/dmrResponse/album");
                    }
                }

                Dictionary<string, SDRippingAlbumInfo> userChecks = new Dictionary<string, SDRippingAlbumInfo>();
                if (xmlList2 != null && xmlList2.Count > 0)
                {
                    foreach (object node2 in xmlList2)
                    {
                        XmlElement albumEle = node2 as XmlElement;
                        if (albumEle != null)
                        {
                            SDRippingAlbumInfo info = new SDRippingAlbumInfo();

                            // Each field comes from a path relative to the album element.
                            info.AlbumID = GetNodeValueIndirect(albumEle, "albumID/text()");
                            info.MediaNum = GetNodeValueIndirect(albumEle, "discs/disc/mediaNumber/text()");
                            info.AlbumName = GetNodeValueIndirect(albumEle, "title/text()");
                            info.AlbumArtistName = GetNodeValueIndirect(albumEle, "artistName/text()");
                            info.Toc = idErrorYY;

                            // The first album with a given AlbumID wins; later duplicates in the
                            // same response are skipped along with their tracks.
                            if (!userChecks.ContainsKey(info.AlbumID))
                            {
                                userChecks.Add(info.AlbumID, info);
                                trackInfoFriendList4.Add(info);

                                // Only tracks of the first disc are taken. trackNo counts element
                                // nodes in document order, so three track elements give TrackNo 1,
                                // 2 and 3.
                                XmlNodeList xmlList3 = albumEle.SelectNodes("discs/disc[1]/tracks/track");
                                int trackNo = 1;
                                foreach (object node3 in xmlList3)
                                {
                                    XmlElement trackEle = node3 as XmlElement;
                                    if (trackEle != null)
                                    {
                                        SDRippingTrackInfo trackInfo = new SDRippingTrackInfo();

                                        trackInfo.TrackNo = trackNo;
                                        trackInfo.Title = GetNodeValueIndirect(trackEle, "title/text()");
                                        trackInfo.Artist = GetNodeValueIndirect(trackEle, "performers/shortPerformer[1]/name/text()");
                                        trackInfo.Genre = GetNodeValueIndirect(trackEle, "genreCode/text()");

                                        info.Tracks.Add(trackInfo);
                                        trackNo++;
                                    }
                                }
                            }
                        }
                    }
                }

                // If the lookup did not return the drive's own album, the drive entry becomes an
                // extra candidate. Otherwise the drive entry takes its media number, title and
                // artist from the looked-up copy, and the entry itself is not added.
                if (!userChecks.ContainsKey(testJdbToc.AlbumID))
                {
                    trackInfoFriendList4.Add(testJdbToc);
                }
                else
                //既に検索済みのば場合
                {
                    var test4 = userChecks[testJdbToc.AlbumID];
                    testJdbToc.MediaNum = test4.MediaNum;
                    testJdbToc.AlbumName = test4.AlbumName;
                    testJdbToc.AlbumArtistName = test4.AlbumArtistName;

                }
            }

            // Second dialog: the Enable column is hidden and artwork is shown. Each row carries
            // the chosen TocID, AlbumID, MediaNum and AlbumArt for one drive album.
            using (FlashUpdate_AlbumSelectForm frmSelect = new FlashUpdate_AlbumSelectForm())
            {
                frmSelect.EnableArtwork();

                frmSelect.dataGridView.Columns["Column_Enable"].Visible = false;
                frmSelect.Load += (object sender, EventArgs e) =>
                {
                    // D-Lサイト表示がオフの場合に、ウェブ検索を呼ばれないようにする。
                    frmSelect.webSearchWikipediaToolStripMenuItem.Visible = webSearchWikipediaToolStripMenuItem.Available;
                    frmSelect.webSearchAmazonToolStripMenuItem.Visible = webSearchAmazonToolStripMenuItem.Available;
                };
                frmSelect.dataGridView.CellContentClick += (object sender, DataGridViewCellEventArgs e) =>
                {
                    // D-Lサイト表示がオフの場合に、ウェブ検索を呼ばれないようにする。
                    frmSelect.webSearchWikipediaToolStripMenuItem.Visible = webSearchWikipediaToolStripMenuItem.Available;
                    frmSelect.webSearchAmazonToolStripMenuItem.Visible = webSearchAmazonToolStripMenuItem.Available;
                };

                frmSelect.webSearchWikipediaToolStripMenuItem.Click += (object sender, EventArgs e) =>
                {
                    frmSelect.webSearchWikipediaToolStripMenuItem.Visible = webSearchWikipediaToolStripMenuItem.Available;
                    frmSelect.webSearchAmazonToolStripMenuItem.Visible = webSearchAmazonToolStripMenuItem.Available;
                };
                frmSelect.webSearchAmazonToolStripMenuItem.Click += (object sender, EventArgs e) =>
                {
                    frmSelect.webSearchWikipediaToolStripMenuItem.Visible = webSearchWikipediaToolStripMenuItem.Available;
                    frmSelect.webSearchAmazonToolStripMenuItem.Visible = webSearchAmazonToolStripMenuItem.Available;
                };

                var result = frmSelect.ShowDialog();

                switch (result)
                {
                    case DialogResult.OK:
                        // The drive is checked again only when the user confirms, because nothing
                        // is written on Cancel.
                        if (!yyFix())
                        {
                            return false;
                        }

                        foreach (DataRow row in frmSelect.tblTocs.Rows)
                        {

                            var toc = (string)row["TocID"];
                            var albumID = (string)row["AlbumID"];
                            var mediaNum = (string)row["MediaNum"];
                            int mediaNum2;
                            // A MediaNum that does not parse as an integer is taken as 1.
                            if (!Int32.TryParse(mediaNum, out mediaNum2))
                            {
                                mediaNum2 = 1;
                            }

                            var artwork = row["AlbumArt"] as Bitmap;

                            // The indexer throws KeyNotFoundException if a row's TOC is not in the
                            // drive list.
                            SDRippingAlbumInfo jdbToc = dictJdbTocs[toc];


                            // When the user picked a different album, its fields and track texts
                            // are copied into the drive entry. If no candidate matches, info2
                            // stays the drive entry itself and the copies change nothing. The
                            // track loop runs over the drive entry's track count, so the chosen
                            // candidate must have at least that many tracks.
                            if (jdbToc.AlbumID != albumID)
                            {
                                SDRippingAlbumInfo info2 = jdbToc;
                                foreach (var gb5 in candidateData.dict[toc])
                                {
                                    if (gb5.AlbumID == albumID)
                                    {
                                        info2 = gb5;
                                        break;
                                    }
                                }

                                jdbToc.AlbumArtistName = info2.AlbumArtistName;
                                jdbToc.AlbumID = info2.AlbumID;
                                jdbToc.AlbumName = info2.AlbumName;
                                jdbToc.MediaNum = info2.MediaNum;

                                for (int srt = 0; srt < jdbToc.Tracks.Count; srt++)
                                {
                                    var jdbTrack = jdbToc.Tracks[srt];
                                    var infoTrack = info2.Tracks[srt];

                                    jdbTrack.Artist = infoTrack.Artist;
                                    jdbTrack.Genre = infoTrack.Genre;
                                    jdbTrack.Title = infoTrack.Title;
                                }
                            }
                            // Bitmaps are compared by reference. When the row's image differs,
                            // PictID is recomputed from the new image.
                            if (jdbToc.Artwork != artwork)
                            {
                                jdbToc.Artwork = artwork;
                                IPictureContents pic = PictureContents.FromImage(artwork);
                                jdbToc.PictID = pic.UniqueID;
                            }
                        }

                        break;
                    case DialogResult.Cancel:
                        return false;
                }
            }

            // Tracks that have a file but no mood yet get a default mood that cycles 1 to 13 by
            // track number. TrackNo 1 gives 1, 13 gives 13, 14 gives 1 again, and 0 gives 1
            // because of the Max. Sabi is the constant plus TrackNo.
            foreach (var jdbToc in jdbTocs)
            {
                foreach (var track in jdbToc.Tracks)
                {
                    if (track.MoodS == 0 && !string.IsNullOrEmpty(track.FileName))
                    {
                        track.MoodS = Math.Max(track.TrackNo - 1, 0) % 13 + 1;
                        track.Sabi = C_DELETE_PROGRESS_ITEM_MIN_COUNT + track.TrackNo;
                    }
                }
            }


            // フォーム準備。
            DialogResult progressDialogResult = DialogResult.None;
            // Declared null first so that the lambdas below can refer to each other. All of them
            // are assigned before ShowDialog starts the work.
            SubDelegate<DialogResult> fgClose = null;
            SubDelegate<int> fgProgress = null;
            FileSyncCallback fgProblem = null;
            FileSyncCallback bgProblem = null;

            using (frmProgress = new ProgressForm())
            {
                bool bCancel = false;

                // Runs on a background thread once started from Load. The sync info is deleted
                // before SyncCreate, and any exception ends the dialog with Abort. bgProblem is
                // read through the captured variable, so it holds the lambda assigned below by the
                // time this runs.
                var syncFunc = new SubDelegate(() =>
                    {
                        try
                        {
                            // 同じデータが再度処理されないように同期情報を削除する。
                            SDRippingSyncInfoUtil syncInfoUtil2 = new SDRippingSyncInfoUtil(chDrive);
                            if (syncInfoUtil2.Exists())
                            {
                                syncInfoUtil2.Delete();
                            }

                            // リッピングデータ作成。
                            rippingSync = new SDRippingMediaSynchronizer(null, chDrive, null, bgProblem);

                            // データベース作成

                            rippingSync.SyncCreate(tocList);

                            if (!frmProgress.IsDisposed)
                            {
                                // BeginInvoke posts the close to the UI thread without waiting;
                                // the IsDisposed check avoids posting to a form that is already
                                // gone.
                                frmProgress.BeginInvoke(fgClose, DialogResult.OK);
                            }
                        }
                        catch (Exception)
                        {
                            if (!frmProgress.IsDisposed)
                            {
                                frmProgress.BeginInvoke(fgClose, DialogResult.Abort);
                            }
                        }
                    });

                // Work starts from Load, once the form has a window handle for BeginInvoke and
                // Invoke. Cancel only sets the synchronizer's Canceled flag, and only if the
                // synchronizer has been created by then.
                frmProgress.Load += (object sender, EventArgs args) =>
                {
                    frmProgress.cancelButton.Enabled = true;
                    frmProgress.fileImportProgressBar.Style = ProgressBarStyle.Blocks;
                    frmProgress.filePathLabel.Text = Resources.String_Progress_DatabaseCreating;
                    frmProgress.cancelClick += (object sender2, EventArgs args2) =>
                    {
                        if (rippingSync != null)
                        {
                            rippingSync.Canceled = true;
                        }
                    };

                    syncFunc.BeginInvoke(null, null);
                };
                // Setting DialogResult before Close is what ShowDialog below returns as the
                // outcome.
                fgClose = (DialogResult result) =>
                {
                    if (frmProgress.IsDisposed)
                    {
                        return;
                    }
                    frmProgress.DialogResult = result;
                    frmProgress.Close();
                };
                // Clamps to the bar's range; with 0..100, -5 becomes 0 and 150 becomes 100.
                fgProgress = (int pct) =>
                {
                    if (frmProgress.IsDisposed)
                    {
                        return;
                    }
                    frmProgress.fileImportProgressBar.Value = Math.Min(Math.Max(pct, frmProgress.fileImportProgressBar.Minimum), frmProgress.fileImportProgressBar.Maximum);
                };
                // Runs on the UI thread. A problem without an exception is answered Do. An
                // exception is logged, shown to the user and answered Stop.
                fgProblem = (FileSyncProblem probrem, string readFile, string writeFile, Exception exception) =>
                {
                    if (exception == null)
                    {
                        return FileSyncAnswer.Do;
                    }

                    Zalnodor.Utility.ExceptionLog.Write(exception, "SDRipping Sync", new object[0]);
                    Zalnodor.Utility.MsgBoxUtility.ErrorAlert(exception.Message);
                    return FileSyncAnswer.Stop;
                };
                // Called by the synchronizer on the worker thread. Invoke blocks until fgProblem
                // answers on the UI thread, and a disposed form means Stop.
                bgProblem = (FileSyncProblem probrem, string readFile, string writeFile, Exception exception) =>
                {
                    if (frmProgress.IsDisposed)
                    {
                        return FileSyncAnswer.Stop;
                    }
                    else
                    {
                        return (FileSyncAnswer)frmProgress.Invoke(fgProblem, probrem, readFile, writeFile, exception);
                    }
                };
                frmProgress.ShowDialog();
                // The result is read after ShowDialog returns, so it is the value fgClose set, or
                // Cancel if the form was closed another way.
                progressDialogResult = frmProgress.DialogResult;

                switch (progressDialogResult)
                {
                    case DialogResult.Cancel:
                        bCancel = true;
                        break;
                    case DialogResult.OK:
                        break;
                }
            }
            bool ret = false;
            var result3 = progressDialogResult;
            // Only OK returns true. A result other than OK, Cancel or Abort returns false with no
            // message.
            switch (result3)
            {
                case DialogResult.OK:
                    MsgBoxUtility.Alert(Resources.String_Progress_DatabaseCreated);
                    ret = true;
                    break;
                case DialogResult.Cancel:
                    MsgBoxUtility.Alert(Resources.String_Progress_DatabaseCreationWasCanceled);
                    ret = false;
                    break;
                case DialogResult.Abort:
                    MsgBoxUtility.Alert(Resources.String_Progress_DatabaseCreateionFailed);
                    ret = false;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// SDリッピング情報削除開始メソッド
        /// </summary>
        /// <param name="chDrive">対象デバイスのドライブレター</param>
        /// <returns>削除結果</returns>
        private bool _execSdRippingDeleteDatabaseCore(char chDrive)
        {
            // Nothing is deleted unless the user confirms.
            if (!MsgBoxUtility.Confirm(Resources.String_Confirm_DeleteDatabase))
            {
                return false;
            }

            DialogResult result = DialogResult.None;
            SubDelegate<DialogResult> fgClose = null;
            FileSyncCallback fgProblem = null;
            FileSyncCallback bgProblem = null;

            // Same worker and dialog pattern as creation, but with cancel disabled and a marquee
            // bar, because deletion reports no progress.
            using (ProgressForm frmProgress = new ProgressForm())
            {
                // Deletes the sync info first, then has the synchronizer delete the database. Any
                // exception closes the dialog with Abort.
                var syncFunc = new SubDelegate(() =>
                    {
                        try
                        {
                            var syncInfoUtil = new SDRippingSyncInfoUtil(chDrive);
                            if (syncInfoUtil.Exists())
                            {
                                syncInfoUtil.Delete();
                            }

                            SDRippingMediaSynchronizer rippingSync = new SDRippingMediaSynchronizer(null, chDrive, null, bgProblem);
                            rippingSync.SyncDelete();

                            if (!frmProgress.IsDisposed)
                            {
                                frmProgress.BeginInvoke(fgClose, DialogResult.OK);
                            }
                        }
                        catch (Exception)
                        {
                            if (!frmProgress.IsDisposed)
                            {
                                frmProgress.BeginInvoke(fgClose, DialogResult.Abort);
                            }
                        }
                    });

                frmProgress.Load += (object sender, EventArgs args) =>
                {
                    frmProgress.cancelButton.Enabled = false;
                    frmProgress.fileImportProgressBar.Style = ProgressBarStyle.Marquee;
                    frmProgress.filePathLabel.Text = Resources.String_Progress_DatabaseDeleting;

                    syncFunc.BeginInvoke(null, null);
                };
                fgClose = (DialogResult result2) =>
                {
                    if (frmProgress.IsDisposed)
                    {
                        return;
                    }
                    frmProgress.DialogResult = result2;
                    frmProgress.Close();
                };
                fgProblem = (FileSyncProblem probrem, string readFile, string writeFile, Exception exception) =>
                {
                    if (exception == null)
                    {
                        return FileSyncAnswer.Do;
                    }

                    Zalnodor.Utility.ExceptionLog.Write(exception, "SDRipping Sync Delete", new object[0]);
                    Zalnodor.Utility.MsgBoxUtility.ErrorAlert(exception.Message);
                    return FileSyncAnswer.Stop;
                };
                bgProblem = (FileSyncProblem probrem, string readFile, string writeFile, Exception exception) =>
                {
                    if (frmProgress.IsDisposed)
                    {
                        return FileSyncAnswer.Stop;
                    }
                    else
                    {
                        return (FileSyncAnswer)frmProgress.Invoke(fgProblem, probrem, readFile, writeFile, exception);
                    }
                };

                result = frmProgress.ShowDialog();
            }
            bool ret = false;
            // Cancel and any other result return false without a message.
            switch (result)
            {
                case DialogResult.OK:
                    MsgBoxUtility.Alert(Resources.String_Progress_DatabaseDeleted);
                    ret = true;
                    break;
                case DialogResult.Abort:
                    MsgBoxUtility.Alert(Resources.String_Message_ErrorHasOccurred);
                    ret = false;
                    break;
            }
            return ret;
        }
        #endregion


        #region -------------------------------- 同期ボタン初期化処理 ----------------------------------------
        /// <summary>
        /// 左パネルの同期ボタンおよびその関連UIを初期化します。
        /// ※パネルの表示初期化ではないので注意してください。
        /// </summary>
        private void InitializeSyncPanel()
        {
            // Sets the button's enabled state from the current target and resets its progress
            // display to the idle tooltip.
            UpdateSyncButtonEnabled();
            UpdateSyncPanelProgress(0, 0, false);
        }

        /// <summary>
        /// 同期ボタンの有効無効を設定します。
        /// </summary>
        private void UpdateSyncButtonEnabled()
        {
            // '\xFFFF' is the "no drive" value, and it is left unchanged when there is no usable
            // target.
            char driveLetter = (char)'\xFFFF';
            bool isActiveTarget = IsActiveTargetDevice(ref driveLetter); // ターゲットが利用可能かどうか
            if (isActiveTarget)
            {
                // Sync stays off while an SD ripping database exists on the target drive.
                if (ExistsSdRippingDatabase(driveLetter))
                {
                    panelTargetInfo.syncExcuteButton.Enabled = false;
                }
                else
                {
                    panelTargetInfo.syncExcuteButton.Enabled = true;
                }
            }
            else
            {
                panelTargetInfo.syncExcuteButton.Enabled = false;
            }
        }

        /// <summary>同期中フラグ</summary>
        private bool IsSynchronousProcessing
        {
            get { return this._synchronousProcessing; }
            set { this._synchronousProcessing = value; }
        }

        /// <summary>
        /// ターゲットが利用可能かどうかを判定します。
        /// </summary>
        /// <param name="driveLetter">接続されているドライブレターです。接続されていない場合、(char)'\xFFFF' を返却します。</param>
        /// <returns>接続がある場合[true]を返却します。無い場合は[false]を返却します。</returns>
        private bool IsActiveTargetDevice(ref char driveLetter)
        {
            bool ret = false;
            ITargetDictionary devicesOnDB = this._dbMaster.ReadDevices();
            ITargetDevice targetDevice;
            // The target is the device chosen in _songSelectParams, looked up among the devices
            // stored in _dbMaster.
            bool isOk = devicesOnDB.TryGetValue(this._songSelectParams.TargetDevice, out targetDevice);
            if (isOk)
            {
                string realPath = this._managedPathContext.GetRealPath(targetDevice.TargetFolder);
                // A target whose folder resolves to null or an empty path counts as unavailable,
                // and the drive letter is not changed.
                if (realPath == null || realPath == "")
                {
                    ret = false;
                }
                else
                {
                    ret = true;
                    // The letter of the resolved path's drive is taken as the drive letter.
                    driveLetter = new DriveInfo(realPath).Name[0];
                }
            }
            return ret;
        }


        /// <summary>
        /// 同期ボタンの同期進捗状況を表示する関数
        /// </summary>
        /// <param name="now">進捗状況</param>
        /// <param name="max">進捗総数</param>
        /// <param name="enabled">レイヤ表示の有無</param>
        private void UpdateSyncPanelProgress(int now, int max, bool enabled)
        {
            // Clamps now to max, then computes an integer percent: now 3 and max 8 give 300/8 =
            // 37, shown as "37%". Because of the clamp, max 0 never reaches the division; for
            // example, now 5 and max 0 becomes now 0, giving 0.
            if (enabled)
            {
                if (now > max)
                {
                    now = max;
                }
                int rate = 0;
                if (now <= 0)
                {
                    rate = 0;
                }
                else if (max <= now)
                {
                    rate = 100;
                }
                else
                {
                    rate = now * 100 / max;
                }
                string text = rate.ToString() + "%";
                panelTargetInfo.syncExcuteButton.Percentage = rate;
                toolTipMainFrame.SetToolTip(panelTargetInfo.syncExcuteButton, text);
            }
            else
            {
                // Disabled mode resets the fill and restores the normal tooltip.
                panelTargetInfo.syncExcuteButton.Percentage = 0;
                toolTipMainFrame.SetToolTip(panelTargetInfo.syncExcuteButton, Resources.String_SyncButton);
            }
        }

        #endregion

        #region ------------------------------------ 同期処理関係処理 ------------------------------------
        /// <summary>
        /// 「中断」ボタンクリック時の処理
        /// </summary>
        /// <param name="sender">表示パネル</param>
        /// <param name="e">空イベント</param>
        private void syncAbortButton_Click(object sender, EventArgs e)
        {
            // The flag is written under a lock on the form.
            lock (this)
            {
                this._syncCancel = true;
            }
        }
        /// <summary>
        /// 「開始」ボタンクリック時の処理
        /// </summary>
        /// <param name="sender">表示パネル</param>
        /// <param name="e">空イベント</param>
        private void SyncExcuteButton_Click_EventHandler(object sender, EventArgs e)
        {
            ExecuteSynchronization(this._songSelectParams.TargetDevice, panelTargetInfo.syncExcuteButton);
        }

        /// <summary>
        /// 同期処理実行を実行します。
        /// </summary>
        /// <param name="targetId">対象ターゲットRid</param>
        /// <param name="syncButton">同期ボタン</param>
        private void ExecuteSynchronization(uint targetId, Zalnodor.Controls.IxdavoSyncButton syncButton)
        {
            // A target id of 0 or a missing button means there is nothing to sync.
            if (targetId == 0 || syncButton == null)
            {
                return;
            }
            // A click during a running sync acts as abort: it sets the cancel flag and disables
            // the button until the run ends.
            if (this.IsSynchronousProcessing)
            {
                this.syncAbortButton_Click(this, EventArgs.Empty);
                syncButton.Enabled = false;
                return;
            }
            // Background analysis and FP work are suspended before the space check, and every
            // early exit below goes through SyncRunWorkerCompleted.
            this.BackgroundAnalyzeSuspend();
            this.backgroundFP.Suspend();

            bool isOkTargetSpace = this.TargetTotalSizeChecBoforeSynchronousProcessing(targetId);
            if (!isOkTargetSpace)
            {
                this.SyncRunWorkerCompleted(false, syncButton);
                return;
            }
            this.UpdateExtInfoBeforeSynchronization();
            this._syncCancel = false;
            // The button stays disabled during the checks, and it is re-enabled below only after
            // the sync is committed, so the next click acts as abort.
            syncButton.Enabled = false;

            // args is a value type filled field by field and passed by value to the worker.
            SyncProcWorkerThreadArgs args;
            args.TargetId = targetId;

            if (!this.CheckTargetFolder(args.TargetId))
            {
                this.SyncRunWorkerCompleted(false, syncButton);
                return;
            }
            // The flag is set only after the space and folder checks pass. Playback, other
            // controls and the target file watcher are then stopped before the worker starts.
            this.IsSynchronousProcessing = true;

            this.PlaybackSuspendBeforeSynchronization();
            this.ControlEnabledForSynchronousProcessing(false);
            this.IntializeSTABackgroundWorker();
            this.StopTargetFileSystemWatcher();
            syncButton.Enabled = true;

            if (TargetConditionSettingBeforeSynchronize())
            {
                # region 191/08TOSターゲット　V2.0再構築
                //191/08TOSターゲットにてV2.0で作成した同期状態をは生かしてそのまま利用するのではなく、
                //強制的に削除を行いV1.0系から同期しなおすように戻す対応を行う。
                #region 188/08TOSターゲット情報(Type@機種)書込み対応
                ITargetDevice device = this._dbMaster.TargetDevices[targetId];
                TargetExtendInfo extInfo = TargetExtendInfo.GetTargetExtendInfo(device);

                // Applies only to a target whose stored state is Sync_Stat 0 with model type
                // "08TOS". After a successful recovery, the running assembly's version and state 1
                // are stored and written to both the database and the target folder's config, so
                // the device does not match this branch again.
                if ((extInfo.Sync_Stat == 0) && (extInfo.ModelType == "08TOS"))
                {
                    string magement_folder = this._managedPathContext.GetRealPath(device.TargetFolder);
                    bool isRecoverOk = this.recoverV20Target(magement_folder);
                    if (isRecoverOk)
                    {
                        extInfo.Sync_Store(Assembly.GetExecutingAssembly().GetName().Version, 1);
                        TargetExtendInfo.SetTargetExtendInfo(device, extInfo);
                        this._dbMaster.UpdateDevice(device);
                        WriteTargetDeviceConfigSetting(magement_folder, device);
                    }
                }
                #endregion
                # endregion



                // The worker gets args by value. The button animation starts only after the worker
                // is launched.
                this.backgroundWorkerSync.RunWorkerAsync(args);
                syncButton.AnimationStart();
            }
            else
            {
                // If setting the target conditions fails, the run is finished as failed without
                // starting the worker.
                this.SyncRunWorkerCompleted(false, syncButton);
            }

        }
        #endregion
    }
}
