/*
 * Handles the work after a database update for a removable player: it reads the device's TOC
 * masters, looks up each disc's table of contents online, lets the user confirm the matched
 * albums, runs the background analysis for the chosen albums and writes the response file to the
 * drive. Before each stage it checks again that the drive letter is still among the removable
 * drives, so removing the device at any point ends the flow with false. The file also holds XML
 * helpers that read node values with a fallback default, and a lookup of extended song attributes
 * from the song attribute table. It also has the start/stop toggle for the background analysis
 * button, the lookup culture taken from user settings, and the SD ripping create and delete
 * database handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using System.IO;

using Zalnodor.Lasso;
using Zalnodor.Music.Database;
using Zalnodor.Music.Database.DAP.WWN;
using Zalnodor.Controls;
using Zalnodor.DataManager;
using Zalnodor.AppControls;
using System.Xml.XPath;
using Zalnodor.Utility;
using System.Data;
using System.Globalization;

namespace Zalnodor
{
    public partial class MainFrameForm : Form, IMessageFilter
    {
        /// <summary>
        /// 同じAlbumを含む、重複したDictionaryを作成する
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dict">ベースになるDictionary</param>
        /// <param name="list">Dictionaryに含まれるそれぞれのコレクション同士が排他的になるようなkeyのリスト</param>
        /// <returns>重複したDicitonary</returns>
        private static Dictionary<string, T> excludeOther<T>(IDictionary<string, T> dict, IList<string> list)
        {
            // Returns a new dictionary holding only the entries of dict whose keys appear in list,
            // in list order. Keys in list that dict lacks are skipped, and a repeated key is added
            // once, so for dict {A,B,C} and list [B,X,B] the result is {B}. Here it narrows the
            // selected albums to those that failed analysis. A null list throws when enumerated.
            Dictionary<string, T> clone = new Dictionary<string, T>();
            foreach (string key in list)
            {
                // The second check keeps Add from throwing on a key listed twice.
                if (dict.ContainsKey(key) && !clone.ContainsKey(key))
                {
                    clone.Add(key, dict[key]);
                }
            }
            return clone;
        }

        /// <summary>
        /// データベース更新の後処理。
        /// </summary>
        /// <returns>結果</returns>
        private Boolean _execFlushUpdateCore(TocRequest tocs, char chDrive)
        {
            // Drive presence check reused before every stage. It builds a DriveInfo from the drive
            // letter and returns false when no entry in the removable drive list equals it,
            // meaning the device has been removed and nothing more may be read or written.
            FunctionDelegate<Boolean> internalExec = delegate
            {
                DriveInfo drive = new DriveInfo(chDrive.ToString());
                if (0 == ZalnodorDAPHelper.RemovableDriveList.Where(n => n.Equals(drive)).Count())
                {
                    // すでに取り外したので、一切の操作はしない
                    return false;
                }

                return true;
            };

            // First check, made before the device's TOC masters are read.
            if (internalExec() == false)
            {
                return false;
            }

            IList<Dap3TocMaster> dap3list;
            try
            {
                // The device masters are read up front and passed unchanged to the file writer at
                // the end; a read failure shows the message and ends the flow with false.
                dap3list = tocs.ReadDap3Masters();
            }
            catch (Exception ex)
            {
                MsgBoxUtility.ErrorAlert(ex.Message);
                return false;
            }

            // 結果のアラバムのアルバムアートを設定する
            Dictionary<string, WWNDataBuilder.CDTocEntry> dictTocInfo = new Dictionary<string, WWNDataBuilder.CDTocEntry>();
            // lstTocAlbum holds an album ID once per selected disc, so a multi-disc album appears
            // several times. dictAlbumTitle groups the TOC keys of each album so that all discs of
            // a failed album can be dropped together.
            List<string> lstTocAlbum = new List<string>();
            Dictionary<string, int> dictAlbumTrackCount = new Dictionary<string, int>();
            Dictionary<string, LookupAlbumDisplayItem> dictAlbumTitle = new Dictionary<string, LookupAlbumDisplayItem>();
            // The lookup dialog queries the requested TOCs using the language from
            // GetLookupCulture and collects the XML results in foundTocs, keyed by TOC.
            TocGetterProgressGui tocApp = new TocGetterProgressGui(GetLookupCulture());
            switch (tocApp.Run(tocs.RequestToc))
            {
                case DialogResult.Cancel:
                    return false;
                // Abort means the lookup failed; a communication exception is reported as a
                // network problem, and any other exception as the server being unavailable.
                case DialogResult.Abort:
                    // ネットワークエラー時
                    if (tocApp.OccuredException is AMG.Lasso.CommunicationException)
                    {
                        MessageBox.Show(this, Zalnodor.Properties.Resources.String_Message_NotAvailableNetwork, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        MessageBox.Show(this, Zalnodor.Properties.Resources.String_Message_NotAvailableAmgServer, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return false;
                default:
                    break;
            }

            // Second check, because the lookup can take long enough for the device to be removed.
            if (internalExec() == false)
            {
                return false;
            }

            using (FlashUpdate_AlbumSelectForm frmSelect = new FlashUpdate_AlbumSelectForm())
            {
                // Clicking a search result cell copies the art and URL of the matching table row
                // into the grid row's ItemInfo, then installs the context menu that owns the
                // Wikipedia or Amazon item. Grid rows and table rows are matched by index, so the
                // grid must show tblTocs rows in the same order.
                frmSelect.dataGridView.CellContentClick += new DataGridViewCellEventHandler(
                    delegate(Object sender, DataGridViewCellEventArgs e)
                    {
                        // Header cells report negative indexes.
                        if (e.ColumnIndex < 0 || e.RowIndex < 0) return;
                        DataGridViewColumn column = frmSelect.dataGridView.Columns[e.ColumnIndex];
                        // Column names are compared ignoring case.
                        if (0 == string.Compare(column.Name, "SearchResult", true))
                        {
                            DataGridViewRow row = frmSelect.dataGridView.Rows[e.RowIndex];
                            (row.Tag as FlashUpdate_AlbumSelectForm.ItemInfo).Bitmap =
                                frmSelect.tblTocs.Rows[e.RowIndex]["AlbumArt"] as Bitmap;
                            (row.Tag as FlashUpdate_AlbumSelectForm.ItemInfo).Url =
                                frmSelect.tblTocs.Rows[e.RowIndex]["Url"] as string;
                            frmSelect.dataGridView.ContextMenuStrip = frmSelect.webSearchWikipediaToolStripMenuItem.Owner as ContextMenuStrip;
                        }
                        else if (0 == string.Compare(column.Name, "SearchResultAmazon", true))
                        {
                            DataGridViewRow row = frmSelect.dataGridView.Rows[e.RowIndex];
                            (row.Tag as FlashUpdate_AlbumSelectForm.ItemInfo).Bitmap =
                                frmSelect.tblTocs.Rows[e.RowIndex]["AlbumArtAmazon"] as Bitmap;
                            (row.Tag as FlashUpdate_AlbumSelectForm.ItemInfo).Url =
                                frmSelect.tblTocs.Rows[e.RowIndex]["UrlAmazon"] as string;
                            frmSelect.dataGridView.ContextMenuStrip = frmSelect.webSearchAmazonToolStripMenuItem.Owner as ContextMenuStrip;
                        }
                    });
                // Each menu item stores which search site was chosen in its own Tag, for the
                // select form to read.
                frmSelect.webSearchWikipediaToolStripMenuItem.Click += new EventHandler(
                    delegate(Object sender, EventArgs e)
                    {
                        (sender as ToolStripMenuItem).Tag = ContextMenuSelectIndex.Wikipedia;
                    });
                frmSelect.webSearchAmazonToolStripMenuItem.Click += new EventHandler(
                    delegate(Object sender, EventArgs e)
                    {
                        (sender as ToolStripMenuItem).Tag = ContextMenuSelectIndex.Amazon;
                    });

                // Adds one candidate row per TOC whose lookup returned an album. TOCs with no
                // result, no album element or a non-numeric track count are left out, so the label
                // can report fewer found than requested.
                foreach (String mdr in tocs.RequestToc)
                {
                    XmlDocument xmlResult = tocApp.foundTocs[mdr];
                    if (null == xmlResult || null == xmlResult.DocumentElement) continue;

                    TocGetterProgressGui.GetSongCountFromAMGTocString(mdr);

                    // Only the first album element is used; the total number of matches goes into
                    // the row as the candidate count.
                    XmlNodeList nlAlbum = xmlResult.SelectNodes("/dmrResponse/album");
                    if (1 > nlAlbum.Count) continue;

                    XmlElement xeResult = nlAlbum[0] as XmlElement;
                    if (null == xeResult) continue;

                    try
                    {
                        // The XPaths select text nodes or attributes because GetNodeValue reads
                        // XmlNode.Value, which is null for element nodes; a missing field becomes
                        // an empty string.
                        String sAlbumID = GetNodeValueIndirect(xeResult, "albumID/text()");
                        String sMediaNumber = GetNodeValueIndirect(xeResult, "discs/disc/mediaNumber/text()");
                        String sAlbumTitle = GetNodeValueIndirect(xeResult, "title/text()");
                        // The track count comes from the count attribute of the first disc's
                        // tracks element, so count="12" gives 12.
                        String sTrackCount = GetNodeValueIndirect(xeResult, "discs/disc/tracks/@count");
                        int iTrackCount;
                        if (false == int.TryParse(sTrackCount, out iTrackCount)) continue;

                        String sArtistName = GetNodeValueIndirect(xeResult, "artistName/text()");

                        // Rows start enabled and the media part is left null; the last column
                        // holds the text of the search result button.
                        frmSelect.tblTocs.Rows.Add(
                            true,   // 取り込む場合はtrue
                            mdr,     // TOCKEY
                            sAlbumID,   // ALBUMID
                            sMediaNumber,    // media_number
                            null,   // media_part
                            sArtistName,   // アーティスト名
                            sAlbumTitle,   // タイトル
                            iTrackCount,   // track_count
                            nlAlbum.Count,
                            "...");// 検索結果列
                    }
                    catch (Exception) { }
                }

                // Accepting changes makes the added rows the unchanged baseline before the dialog
                // lets the user edit them.
                frmSelect.tblTocs.AcceptChanges();
                // Shows how many rows were found out of the TOCs requested, for example 3 of 5.
                frmSelect.lblMessage.Text = String.Format(Zalnodor.Properties.Resources.String_Format_Found_0_in_1
                            , frmSelect.dataGridView.Rows.Count, tocs.RequestToc.Count);

                // Only a confirmed dialog fills the collections; otherwise lstTocAlbum stays empty
                // and the method returns false at the end.
                if (frmSelect.ShowDialog() == DialogResult.OK)
                {
                    if (internalExec() == false)
                    {
                        return false;
                    }

                    // Only rows still marked Enabled are imported.
                    foreach (DataRow row in frmSelect.tblTocs.Rows)
                    {
                        if ((bool)row["Enabled"])
                        {
                            string mdr = (string)row["TocID"];
                            String sAlbumID = (string)row["AlbumID"];
                            String sMediaNumber = (string)row["MediaNum"];
                            int iMediaNumber;
                            // A media number that does not parse is treated as disc 1.
                            if (false == int.TryParse(sMediaNumber, out iMediaNumber)) iMediaNumber = 1;
                            Bitmap bmp = row["AlbumArt"] as Bitmap;

                            // Add throws if the same TOC key appears in two enabled rows.
                            dictTocInfo.Add(mdr, new WWNDataBuilder.CDTocEntry(mdr, sAlbumID, iMediaNumber, bmp));
                            lstTocAlbum.Add(sAlbumID);

                            // The track count is stored per album, so for a multi-disc album the
                            // value from the last enabled row wins.
                            dictAlbumTrackCount[sAlbumID] = (int)row["trackCount"];

                            // A later disc of an album already seen only adds its TOC key to the
                            // existing entry, which keeps the title from the first row.
                            if (dictAlbumTitle.ContainsKey(sAlbumID))
                            {
                                dictAlbumTitle[sAlbumID].Tocs.Add(mdr);
                            }
                            else
                            {
                                dictAlbumTitle.Add(sAlbumID, new LookupAlbumDisplayItem(mdr, (String)row["Title"], sAlbumID));
                            }
                        }
                    }
                }
            }

            // Lassoサーバーにアクセスしアルバムジャケット画像を取得
            if (0 < lstTocAlbum.Count)
            {
                // Uses the marquee style because the analysis reports no measurable progress here.
                ProgressForm frmProgress = new ProgressForm();
                frmProgress.Text = System.Windows.Forms.Application.ProductName;
                frmProgress.filePathLabel.Text = Zalnodor.Properties.Resources.String_Progress_CDInformation;
                frmProgress.fileImportProgressBar.Style = ProgressBarStyle.Marquee;
                frmProgress.fileImportProgressBar.Minimum = 0;
                frmProgress.fileImportProgressBar.Maximum = 100;
                frmProgress.fileImportProgressBar.Value = 0;

                // Stays null until either the cancel button or the end of the analysis captures
                // the failed album list; whichever comes first is kept.
                List<string> failAlbums = null;

                frmProgress.cancelButton.Click += new EventHandler(
                    delegate
                    {
                        // Cancelling stops the background analysis and records the albums that had
                        // failed so far.
                        backgroundFP.Cancel();
                        // キャンセル時、現在分析に失敗しているアルバムのリストを取得する
                        failAlbums = backgroundFP.FailAlbums;
                    }
                );
                // The analysis starts once the dialog is shown, and the dialog closes once Exec
                // returns. The failure list is taken here only if cancel has not already set it.
                frmProgress.Shown += new EventHandler(
                    delegate
                    {
                        // 分析
                        backgroundFP.Exec(lstTocAlbum, dictAlbumTrackCount, WWNDataBuilder.ReplaceText);
                        if (failAlbums == null)
                        {
                            failAlbums = backgroundFP.FailAlbums;
                        }

                        frmProgress.Close();
                    }
                );

                // The response is written only when the progress dialog ends with OK; any other
                // result returns false.
                if (frmProgress.ShowDialog() == DialogResult.OK)
                {
                    if (internalExec() == false)
                    {
                        return false;
                    }

                    // Keeps only the selected albums that the analysis reported as failed, so
                    // selected {A,B} and failed [B,Z] give {B}.
                    var unknowns = excludeOther(dictAlbumTitle, failAlbums);
                    if (0 < unknowns.Count)
                    {
                        //Dictionaryから、失敗したアルバムに含まれるトラックを削除する
                        foreach (String albumID in unknowns.Keys)
                        {
                            // Removes every TOC of a failed album, so none of its discs is written
                            // to the response.
                            foreach (var toc in dictAlbumTitle[albumID].Tocs)
                            {
                                if (dictTocInfo.ContainsKey(toc))
                                {
                                    dictTocInfo.Remove(toc);
                                }
                            }
                        }
                    }
                    // The result file is always written to the same fixed path on the root of the
                    // selected drive letter, for example E:\zalnodor.dap\dbupdateresponse.dap3 for
                    // drive E.
                    string sFilePath = Zalnodor.Music.Database.SDRipping.SDRippingUtil.DriveRoot(chDrive) + @"\zalnodor.dap\dbupdateresponse.dap3";
                    // The write receives the remaining TOC entries, the info table, the device
                    // serial number and the masters read at the start. Its callback repeats the
                    // drive check so the write can stop when the device is removed.
                    WWNDataBuilder.Write(sFilePath, dictTocInfo, _dbMaster.GetInfoTable(), tocs.SerialNumber,
                        (spl) =>
                        {
                            if (internalExec() == false)
                            {
                                return false;
                            }

                            return true;
                        }, dap3list);

                    // Failed albums are listed by title after the file is written.
                    if (0 < unknowns.Count)
                    {
                        List<String> albumTitles = new List<string>();
                        // Unknown Album listを作る
                        foreach (String albumID in unknowns.Keys)
                        {
                            albumTitles.Add(unknowns[albumID].Title);
                        }

                        FlashUpdate_FailListForm form = new FlashUpdate_FailListForm(albumTitles);
                        form.ShowDialog();
                    }

                    // True means the response file was written.
                    return true;
                }
			}
			// Reached when the album dialog was not confirmed, no album was selected, or the
			// analysis dialog did not end with OK.
			return false;
		}

        #region ライブラリ関連

        /// <summary>
        /// Returns the node's Value, or sDefault when the node is missing or has no value.
        /// </summary>
        private static String GetNodeValue(XmlNode nd, String sDefault)
        {
            if (null == nd) return sDefault;
            if (null == nd.Value) return sDefault;

            return nd.Value;
        }

        /// <summary>
        /// Shorthand that uses an empty string as the default.
        /// </summary>
        private static String GetNodeValue(XmlNode nd)
        {
            return GetNodeValue(nd, String.Empty);
        }

        /// <summary>
        /// Runs sXPath relative to ndBase and returns the value of the first matching node. It
        /// falls back to sDefault when the base is null or nothing matches.
        /// </summary>
        private static String GetNodeValueIndirect(XmlNode ndBase, String sXPath, String sDefault)
        {
            if (null == ndBase) return sDefault;

            // もし取得データが小文字だったら、とりあえずそのままで露出させとく
            return GetNodeValue(ndBase.SelectSingleNode(sXPath), sDefault);
        }
        /// <summary>
        /// Same lookup with an empty default.
        /// </summary>
        private static String GetNodeValueIndirect(XmlNode ndBase, String sXPath)
        {
            return GetNodeValueIndirect(ndBase, sXPath, String.Empty);
        }

        /// <summary>
        /// 指定された楽曲の属性情報のうち、拡張情報部分を取得する
        /// </summary>
        /// <param name="songID">楽曲ID</param>
        /// <param name="intValues">拡張整数情報</param>
        /// <param name="strValues">拡張文字情報</param>
        /// <returns>取得できた場合はtrue, 取れなかった場合はfalse</returns>
        private Boolean GetLassoSongAtt(String songID, out int[] intValues, out String[] strValues)
        {
            // These are the values returned when no row matches: five zeros and five empty
            // strings. A match fills only the first two integers but all five strings.
            intValues = new int[5];
           
            strValues = new String[]
            { 
                String.Empty,
                String.Empty,
                String.Empty,
                String.Empty,
                String.Empty
            };

            // Builds a DataTable filter of the form SONG_ID='x' and ATT_ID=n and ATT_SUB_ID=m.
            // Single quotes in the ID are doubled so they stay inside the string literal, and a
            // null ID searches for an empty one.
            string filterstring = string.Format("{0}='{1}' and {2}={3} and {4}={5}", "SONG_ID", (songID ?? String.Empty).Replace("'", "''"), "ATT_ID", (int)AttributeId.ExpandInfo, "ATT_SUB_ID", (int)ExpandInfoKind.LassoPerformerMusicType);

            DataRow[] rows = _dbMaster.GetSongAttTable().Select(filterstring);
            // Only the first matching row is read; a DBNull in any of these columns would make the
            // cast throw.
            if (rows.Length > 0)
            {
                DataRow row = rows[0];
                intValues[0] = (int)row["INT_VALUE1"];
                intValues[1] = (int)row["INT_VALUE2"];
                strValues[0] = (string)row["STR_VALUE1"];
                strValues[1] = (string)row["STR_VALUE2"];
                strValues[2] = (string)row["STR_VALUE3"];
                strValues[3] = (string)row["STR_VALUE4"];
                strValues[4] = (string)row["STR_VALUE5"];

                return true;
            }
            return false;
        }

        #region 楽曲検索処理

        #region Lasso分析処理

        /// <summary>
        /// Lasso分析ボタンのClickイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonLassoBackAnalysis_Click_EventHandler(object sender, EventArgs e)
        {
            // 時間切れチェック
            if (false == SerialCheckForm.CheckSerial()) return;

            // Toggle: a stopped analysis is started, after suspending the other background
            // analysis, and a running one is stopped.
            if (backgroundFP.IsStopped)
            {
                // 停止してる場合は開始
                BackgroundAnalyzeSuspend();
                // The button switches to its running look only if Start reports success.
                if (backgroundFP.Start(GetLookupCulture()))
                {
                    SetLassoBackgroundStartStopButtonImage(true);
                }
            }
            else
            {
                // 動作中の場合は停止
                StopLassoBackgroundAnalysis();
                // After stopping, the other background analysis is resumed.
                BackgroundAnalyzeResume();
            }
        }

        /// <summary>
        /// Lasso分析処理を停止する
        /// </summary>
        private void StopLassoBackgroundAnalysis()
        {
            // Stops the analysis, returns the button to its stopped look and refreshes whether it
            // is enabled.
            backgroundFP.Stop();
            SetLassoBackgroundStartStopButtonImage(false);
            UpdateLassoBackAnalysisButtonEnebled();
        }

        /// <summary>
        /// Lasso分析設定ボタンの表示内容を動作中、停止中で切り替える
        /// </summary>
        /// <param name="start">true:動作中、false:停止中</param>
        private void SetLassoBackgroundStartStopButtonImage(Boolean start)
        {
            // The tooltip names the action the next click performs, so a running analysis shows
            // the stop text while the button animates.
            if (start)
            {
                filelist.toolTip.SetToolTip(filelist.ButtonLassoBackAnalysis, Zalnodor.Properties.Resources.String_Tooltip_LassoBackgroundAnalysisStop);
                filelist.ButtonLassoBackAnalysis.StartAnimation();
            }
            else
            {
                filelist.toolTip.SetToolTip(filelist.ButtonLassoBackAnalysis, Zalnodor.Properties.Resources.String_Tooltip_LassoBackgroundAnalysisStart);
                filelist.ButtonLassoBackAnalysis.StopAnimation();
            }
        }

        #endregion

        /// <summary>
        /// 現在のメディア検索に利用する言語を取得する。
        /// </summary>
        /// <returns></returns>
        private CultureInfo GetLookupCulture()
        {
            // Falls back to the current thread's UI culture when CreateSpecificCulture rejects the
            // saved language; an accepted neutral name is widened to a specific culture, so "ja"
            // gives ja-JP.
            CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            LookupSongSettingInfo setting = _userSettingAccesser.LoadLookupSongSettingInfo();
            String strLanguage = setting.Language;

            try
            {
                culture = CultureInfo.CreateSpecificCulture(strLanguage);
            }
            catch (Exception) { }
            return culture;
        }

		/// <summary>
		/// SDリッピング　－　「楽曲管理データベースの作成」ボタンが押された。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void panelSDRipping_ButtonCreateDatabase_Click(object sender, EventArgs e)
		{
			// 時間切れチェック
			if (SerialCheckForm.CheckSerial() == false)
			{
				return;
			}

			// Creates the music database on the drive chosen in the panel, then enables the delete
			// button only if a database now exists there. Any error is logged and shown.
			try
			{
				var drive = this.panelSDRipping.TargetDrive;
				this._execSdRippingCreateDatabaseCore(drive);
                panelSDRipping.ButtonDeleteDatabase.Enabled = this.isMusicDapExists(drive);
			}
			catch (Exception ex)
			{
				ExceptionLog.Write(ex, "SDRipping.CreateDatabase");
				MsgBoxUtility.ErrorAlert(ex.Message);
			}
		}

		/// <summary>
		/// SDリッピング　－　「楽曲管理データベースの削除」ボタンが押された。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void panelSDRipping_ButtonDeleteDatabase_Click(object sender, EventArgs e)
		{
			// Deletes the database from the selected drive, with no serial check, then refreshes
			// the delete button the same way. Errors are logged and shown.
			try
			{
				var drive = this.panelSDRipping.TargetDrive;
				this._execSdRippingDeleteDatabaseCore(drive);
                panelSDRipping.ButtonDeleteDatabase.Enabled = this.isMusicDapExists(drive);
			}
			catch (Exception ex)
			{
				ExceptionLog.Write(ex, "SDRipping.DeleteDatabase");
				MsgBoxUtility.ErrorAlert(ex.Message);
			}
		}

        #endregion
        #endregion
    }
}
