/*
 * Shows one song's tags and file details and writes the user's edits back to the database. The
 * constructor runs InitializeControl, which finds the song from the grid's first selected row and
 * fills every control. OnLoad then fills the genre list and the suggestion lists; the suggestions
 * come from AutoCompleteDataRequested and are cached by type. buttonOk_Click compares each control
 * with the loaded song and builds a mask of the changed fields for UpdateSongs.
 * SetupVideoBrowseMode and any AutoCompleteDataRequested subscription must come before the form
 * loads, or they miss OnLoad.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Zalnodor.Common;
using Zalnodor.Controls;
using Zalnodor.Lasso;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;
using Zalnodor.Properties;

namespace Zalnodor
{
    /// <summary>
    /// 楽曲プロパティ設定ダイアログ（1曲）
    /// Shows the tags and file information of the one song selected in the file list. On OK it
    /// writes back to that song only the fields the user changed; nothing changed writes nothing.
    /// MultiPropertySettingForm is the several-songs case.
    /// </summary>
    public partial class PropertySettingForm : IxdavoForm
    {
        /// <summary>
        /// Used both to look the song up and to write the changes back.
        /// </summary>
        private Zalnodor.Music.Database.IMasterDatabase2 _dbMaster;
        /// <summary>
        /// Its NowTargetID and the SONG_ID cell of its first selected row decide which song is
        /// edited.
        /// </summary>
        private Zalnodor.Controls.IxdavoDataGridView _fileListView;
        /// <summary>
        /// Passed to the genre combo at load as the names added to the standard list.
        /// </summary>
        private List<string> _initializeGenreList = null;
        /// <summary>
        /// SetupVideoBrowseMode はフォーム表示前に呼ぶこと（OnLoad でジャンル一覧を作るため）
        /// </summary>
        private bool bVideoBrowseMode = false;
        /// <summary>
        /// Set only when the extension-info dialog closes with OK, and never cleared afterwards.
        /// </summary>
        private bool _IsLassoInfoEdited = false;
        /// <summary>
        /// Captured once in InitializeControl, so the update goes to the same target as the lookup
        /// even if the grid changes later.
        /// </summary>
        private uint _targetID;
        /// <summary>
        /// Stays null when nothing is selected or the lookup finds nothing; the OK and
        /// extension-info handlers then return without doing anything.
        /// </summary>
        private ISongInfo _song;

        #region AutoCompleteDataRequestEvent
        /// <summary>
        /// Raised at most once per AutoCompleteDataType, on the first request for that type during
        /// load.
        /// </summary>
        public event PropertyAutoCompleteDataRequestEventHandler AutoCompleteDataRequested;
        /// <summary>
        /// A type's entry may be null if the handler left AutoCompleteDataList unset; that null is
        /// cached, and the type then gets no suggestions.
        /// </summary>
        private Dictionary<AutoCompleteDataType, List<string>> _dictAutoCompleteDataList
            = new Dictionary<AutoCompleteDataType, List<string>>();
        #endregion

        /// <summary>
        /// The fields are assigned before InitializeControl runs because it reads the grid and the
        /// database.
        /// </summary>
        public PropertySettingForm(Zalnodor.Music.Database.IMasterDatabase2 dataBase, Zalnodor.Controls.IxdavoDataGridView fileListView, List<string> genreList)
        {
            this._dbMaster = dataBase;
            this._fileListView = fileListView;
            this._initializeGenreList = genreList;
            InitializeComponent();
            InitializeControl();
        }

        private void InitializeControl()
        {
            this.Text = Resources.String_TrackProperty;
            this.contextMenuWebSearch_Artist.Text = Resources.String_WebSearchArtist;
            this.contextMenuWebSearch_Album.Text = Resources.String_WebSearchAlbum;
            this.labelFilePath.Text = Resources.String_FilePath;
            this.labelSize.Text = Resources.String_Size;
            this.buttonEditExtensionInfo.Visible = false;
            // Mono gives a TextBox its own edit menu, shown before ContextMenuStrip; without it the
            // web search menu opens on the artist and album boxes as on Windows.
            this.textBoxArtist.ContextMenu = null;
            this.textBoxAlbum.ContextMenu = null;

            // The blank entries let the user clear the track number or year.
            this.comboBoxTrackNumber.Items.Add("");
            this.comboBoxYear.Items.Add("");

            // With no selection every field stays blank and _song stays null.
            if (this._fileListView.SelectedRows.Count < 1)
            {
                return;
            }
            this._targetID = this._fileListView.NowTargetID;
            // Convert.ToString returns an empty string for a null cell value, so a missing ID
            // reaches the lookup as empty text.
            string songID = Convert.ToString(this._fileListView.SelectedRows[0].Cells["SONG_ID"].Value);
            this._song = this._dbMaster.FindSongByID(this._targetID, songID);
            if (this._song == null)
            {
                return;
            }

            this.textBoxSongName.Text = this._song.SONG_NAME;
            this.textBoxArtist.Text = this._song.ARTIST_NAME;
            this.textBoxAlbum.Text = this._song.ALBUM_NAME;
            this.textBoxComposer.Text = this._song.COMPOSER_NAME;
            this.textBoxComment.Text = this._song.DESCRIPTION;
            this.comboBoxGenre.Text = this._song.GENRE_NAME;
            this.comboBoxYear.Text = this._song.YEAR;
            // A track of 0 or less is shown blank; on OK a blank box maps back to 0, so the track
            // is seen as unchanged.
            this.comboBoxTrackNumber.Text = this._song.ALBUM_TRACK > 0 ? this._song.ALBUM_TRACK.ToString() : string.Empty;
            this.starRatingButton.SelectedStars = this._song.USER_RATING;
            if (this._song.PICT_ID != null)
            {
                // With no picture the box keeps its default background image.
                this.albumArtPictureBox.AlbumArt = this._song.PICT_ID.CreateBitmap();
            }
            this.albumArtPictureBox.Caption = this._song.SONG_NAME;

            // A null or empty folder shows the bare file name.
            string folder = this._song.FILE_DIR == null ? string.Empty : this._song.FILE_DIR.ToString();
            this.textBoxFilePathValue.Text = folder.Length == 0 ? this._song.FILE_NAME : Path.Combine(folder, this._song.FILE_NAME);
            // Rounds up to whole kilobytes: 1 byte gives (1 + 1023) / 1024 = 1 KB, 2048 bytes
            // gives 2 KB, and 0 bytes gives 0 KB.
            this.labelSizeValue.Text = string.Format("{0:#,0} KB", (this._song.FILE_SIZE + 1023) / 1024);
            // Negative durations are clamped to zero; 245 seconds displays as 00:04:05.
            this.labelDurationValue.Text = TimeSpan.FromSeconds(Math.Max(0, this._song.DURATION)).ToString();
            // The bit rate is shown in thousands, so 128000 displays as 128 kbps.
            this.labelFormatValue.Text = string.Format("{0}  {1} kbps  {2} Hz", this._song.ENC_TYPE, this._song.BIT_RATE / 1000, this._song.SAMPLE_RATE);
            this.labelDrmValue.Text = this._song.IS_PROTECTED ? Resources.String_DRM_Valid : Resources.String_DRM_Invalid;
        }

        /// <summary>
        /// In music mode the list is the standard names for indexes 0 to 125 plus addGenreNameList;
        /// in video mode it is addGenreNameList alone.
        /// </summary>
        private void InitializeGenreComboBox(List<string> addGenreNameList)
        {
            List<string> aAllGenreNameList = new List<string>();
            if (!bVideoBrowseMode)
            {
                // Indexes 0 to 125, as in MultiPropertySettingForm.
                for (int i = 0; i <= 125; i++)
                {
                    aAllGenreNameList.Add(GenreString.GetGenre(i));
                }
            }
            // Saved and restored so that the song's genre, set by InitializeControl, survives the
            // combo being filled again.
            string current = this.comboBoxGenre.Text;
            comboBoxGenre.InitializeGenreList(aAllGenreNameList, addGenreNameList);
            this.comboBoxGenre.Text = current;
        }

        /// <summary>
        /// 選択中のアーティスト名（Web 検索用）
        /// </summary>
        public string SelectedArtsitName
        {
            get { return this.textBoxArtist.Text; }
        }

        /// <summary>
        /// 選択中のアルバム名（Web 検索用）
        /// </summary>
        public string SelectedAlbumName
        {
            get { return this.textBoxAlbum.Text; }
        }

        /// <summary>
        /// 拡張情報ダイアログが OK で閉じられたか（フォームの寿命の間は戻らない）
        /// </summary>
        public bool IsLassoInfoEdited { get { return this._IsLassoInfoEdited; } }

        /// <summary>
        /// 動画表示モードにする（フォーム表示前に呼ぶこと）
        /// </summary>
        public void SetupVideoBrowseMode()
        {
            // Read by InitializeGenreComboBox in OnLoad; setting it after load leaves the genre
            // list unchanged.
            bVideoBrowseMode = true;

            this.labelAlbum.Text = Resources.String_Video_Album;
            this.labelArtist.Text = Resources.String_Video_Artist;
            this.labelGenre.Text = Resources.String_Video_Category;
        }

        /// <summary>
        /// Compares each field with the loaded song, treating a null value as empty, so a null tag
        /// next to a blank box counts as unchanged. Only changed fields are set on info and flagged
        /// in mask.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            if (this._song == null)
            {
                return;
            }

            UpdateSongsMask mask = UpdateSongsMask.None;
            ISongInfo info = new SongInfo();

            if (this.textBoxSongName.Text != (this._song.SONG_NAME ?? string.Empty))
            {
                info.SONG_NAME = this.textBoxSongName.Text;
                mask |= UpdateSongsMask.SONG_NAME;
            }
            if (this.textBoxArtist.Text != (this._song.ARTIST_NAME ?? string.Empty))
            {
                info.ARTIST_NAME = this.textBoxArtist.Text;
                mask |= UpdateSongsMask.ARTIST_NAME;
            }
            if (this.textBoxAlbum.Text != (this._song.ALBUM_NAME ?? string.Empty))
            {
                info.ALBUM_NAME = this.textBoxAlbum.Text;
                mask |= UpdateSongsMask.ALBUM_NAME;
            }
            if (this.comboBoxGenre.Text != (this._song.GENRE_NAME ?? string.Empty))
            {
                info.GENRE_NAME = this.comboBoxGenre.Text;
                mask |= UpdateSongsMask.GENRE_NAME;
            }
            if (this.textBoxComposer.Text != (this._song.COMPOSER_NAME ?? string.Empty))
            {
                info.COMPOSER_NAME = this.textBoxComposer.Text;
                mask |= UpdateSongsMask.COMPOSER_NAME;
            }
            if (this.textBoxComment.Text != (this._song.DESCRIPTION ?? string.Empty))
            {
                info.DESCRIPTION = this.textBoxComment.Text;
                mask |= UpdateSongsMask.DESCRIPTION;
            }

            // As in MultiPropertySettingForm: a blank box clears the value, text that gives no
            // number leaves it unchanged.
            int year = this.comboBoxYear.ToInteger();
            // ToInteger gives -1 when the text is not a number. "1999" gives "1999", which is
            // written if it differs; a blank box gives "", which clears the year; "abc" gives
            // null, and the year is skipped.
            string yearText = year != -1 ? year.ToString() : (string.IsNullOrEmpty(this.comboBoxYear.Text) ? string.Empty : null);
            if (yearText != null && yearText != (this._song.YEAR ?? string.Empty))
            {
                info.YEAR = yearText;
                mask |= UpdateSongsMask.YEAR;
            }
            // Same rule for the track: a blank box becomes 0, which clears it; non-numeric text
            // stays -1 and is skipped; "7" against a stored 7 is no change.
            int track = this.comboBoxTrackNumber.ToInteger();
            if (track == -1 && string.IsNullOrEmpty(this.comboBoxTrackNumber.Text))
            {
                track = 0;
            }
            if (track != -1 && track != this._song.ALBUM_TRACK)
            {
                info.ALBUM_TRACK = track;
                mask |= UpdateSongsMask.ALBUM_TRACK;
            }

            if (this.starRatingButton.SelectedStars != this._song.USER_RATING)
            {
                info.USER_RATING = this.starRatingButton.SelectedStars;
                mask |= UpdateSongsMask.USER_RATING;
            }

            // A null picture is written as a null PICT_ID, which removes the album art.
            if (this.albumArtPictureBox.IsAlbumArtChanged)
            {
                info.PICT_ID = this.albumArtPictureBox.AlbumArt == null ? null : PictureContents.FromImage(this.albumArtPictureBox.AlbumArt);
                mask |= UpdateSongsMask.PICT_ID;
            }

            // Nothing is written when no field changed; the wait cursor covers the update call.
            if (mask != UpdateSongsMask.None)
            {
                this.Cursor = Cursors.WaitCursor;
                this._dbMaster.UpdateSongs(this._targetID, new List<string> { this._song.SONG_ID }, mask, info);
                this.Cursor = Cursors.Default;
            }
            this.DialogResult = DialogResult.OK;
        }

        private void buttonReference_Click(object sender, EventArgs e)
        {
            this.albumArtPictureBox.OpenAlbumArtFileDialog(
                Resources.String_Property_ImportImageDialogTitle,
                Resources.String_Property_ImportImageFilter,
                Resources.String_MsgBox_NotSupportedFile);
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            // Clears the shown picture; on OK, PICT_ID is written only if the picture box reports
            // IsAlbumArtChanged.
            this.albumArtPictureBox.SetAlbumArt(null);
        }

        private void PropertySettingForm_DragDrop(object sender, DragEventArgs e)
        {
            // AllowDrop is set on the whole form, so a drop anywhere is handed to the picture box.
            this.albumArtPictureBox.AlbumArtDragDrop(e, Resources.String_MsgBox_NotSupportedFile);
        }

        private void PropertySettingForm_DragEnter(object sender, DragEventArgs e)
        {
            // The picture box decides which drop effect the dragged data allows.
            e.Effect = this.albumArtPictureBox.AlbumArtDragEnter(e);
        }

        /// <summary>
        /// Names chosen in the extension-info dialog only fill the artist and album boxes, and only
        /// when the checker's settings allow it and the name is not empty. They are saved like any
        /// other edit when this dialog's OK is pressed.
        /// </summary>
        private void buttonEditExtensionInfo_Click(object sender, EventArgs e)
        {
            if (this._song == null)
            {
                return;
            }
            using (EditExInfoForm form = new EditExInfoForm())
            {
                if (form.ShowDialog(this._dbMaster, new List<string> { this._song.SONG_ID }) == DialogResult.OK)
                {
                    LassoPropertyReplaceSettingsChecker checker = new LassoPropertyReplaceSettingsChecker();
                    if (checker.IsReplaceArtistName && !string.IsNullOrEmpty(form.SelectedArtist.Name))
                    {
                        this.textBoxArtist.Text = form.SelectedArtist.Name;
                    }
                    if (checker.IsReplaceAlbumName && !string.IsNullOrEmpty(form.SelectedAlbum.Name))
                    {
                        this.textBoxAlbum.Text = form.SelectedAlbum.Name;
                    }
                    _IsLassoInfoEdited = true;
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // アイテムの登録はここで行わないと効かない場合がある
            InitializeGenreComboBox(this._initializeGenreList);
            // Runs after the genre list is filled, so SetAutoCompleteItems skips genres already in
            // the combo.
            InitializeAutoCompleteData();
            base.OnLoad(e);
        }

        private void InitializeAutoCompleteData()
        {
            SetAutoCompleteText(this.textBoxSongName, AutoCompleteDataType.SongName);
            SetAutoCompleteText(this.textBoxArtist, AutoCompleteDataType.AritstName);
            SetAutoCompleteText(this.textBoxAlbum, AutoCompleteDataType.AlbumName);
            SetAutoCompleteText(this.textBoxComposer, AutoCompleteDataType.ArtistAndComposer);
            SetAutoCompleteItems(this.comboBoxGenre, AutoCompleteDataType.GenreName);
            SetAutoCompleteItems(this.comboBoxTrackNumber, AutoCompleteDataType.TrackNo);
            SetAutoCompleteItems(this.comboBoxYear, AutoCompleteDataType.Year);
        }

        /// <summary>
        /// A null list leaves the box with no suggestions.
        /// </summary>
        private void SetAutoCompleteText(TextBox textBox, AutoCompleteDataType type)
        {
            List<string> list = AutoCompleteDataRequestEvent(type);
            if (list == null)
            {
                return;
            }
            AutoCompleteStringCollection collection = new AutoCompleteStringCollection();
            collection.AddRange(list.ToArray());
            textBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            textBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
            textBox.AutoCompleteCustomSource = collection;
        }

        /// <summary>
        /// Adds only non-empty values that are not already items; the text is restored afterwards
        /// so the song's value stays shown.
        /// </summary>
        private void SetAutoCompleteItems(ComboBox comboBox, AutoCompleteDataType type)
        {
            List<string> list = AutoCompleteDataRequestEvent(type);
            if (list == null)
            {
                return;
            }
            string current = comboBox.Text;
            foreach (string value in list)
            {
                if (!string.IsNullOrEmpty(value) && !comboBox.Items.Contains(value))
                {
                    comboBox.Items.Add(value);
                }
            }
            comboBox.Text = current;
        }

        /// <summary>
        /// 入力補完データを種類ごとに一度だけ要求し、以後はキャッシュを返す（購読者なしは null）
        /// </summary>
        private List<string> AutoCompleteDataRequestEvent(AutoCompleteDataType type)
        {
            // With no subscriber nothing is cached, so a handler attached later is still asked.
            if (this.AutoCompleteDataRequested == null)
            {
                return null;
            }
            if (!this._dictAutoCompleteDataList.ContainsKey(type))
            {
                PropertyAutoCompleteDataRequestArgs args = new PropertyAutoCompleteDataRequestArgs(type);
                this.AutoCompleteDataRequested(this, args);
                // Stores whatever the handler left, including null, so a type is never requested
                // twice.
                this._dictAutoCompleteDataList.Add(type, args.AutoCompleteDataList);
            }
            return this._dictAutoCompleteDataList[type];
        }
    }
}
