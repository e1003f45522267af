/*
 * Lets the user edit tag fields for all songs selected in a grid at once, then writes them to the
 * database in one call. Each field has a check box that its editor ticks whenever the value
 * changes. On OK, only ticked fields are copied into songInfo and flagged in an UpdateSongsMask,
 * so unticked fields keep each song's own value. During OnLoad, autocomplete lists are requested
 * from AutoCompleteDataRequested subscribers and cached per type. SetupVideoBrowseMode relabels
 * three fields and swaps the genre names for video categories, so it must run before the form
 * loads.
 */
using System;
using System.Collections.Generic;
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
	public class MultiPropertySettingForm : IxdavoForm
	{
		/// <summary>
		/// Receives the batch update built in buttonOk_Click and supplies data to EditExInfoForm.
		/// </summary>
		private Zalnodor.Music.Database.IMasterDatabase2 _dbMaster;
		/// <summary>
		/// Grid owned by the caller; its selected rows decide which songs are edited, read through
		/// their SONG_ID cells.
		/// </summary>
		private Zalnodor.Controls.IxdavoDataGridView _fileListView;
        /// <summary>
        /// Read in InitializeGenreComboBox during OnLoad, so it only affects the genre list if
        /// SetupVideoBrowseMode was called before the form is shown.
        /// </summary>
        private bool bVideoBrowseMode = false;
        /// <summary>
        /// Kept from the constructor until OnLoad, where it is merged into the genre combo box.
        /// </summary>
        private System.Collections.Generic.List<string> _initializeGenreList = null;
        /// <summary>
        /// Becomes true once the extension-info dialog returns OK, and is exposed through
        /// IsLassoInfoEdited.
        /// </summary>
        private bool _IsLassoInfoEdited = false;
		private System.ComponentModel.IContainer components;
		private CheckBox checkBoxArtist;
		private CheckBox checkBoxAlbum;
		private CheckBox checkBoxGenre;
		private CheckBox checkBoxYear;
		private CheckBox checkBoxTrackNo;
		private CheckBox checkBoxRating;
		private GroupBox groupBoxAlbumArt;
		private CheckBox checkBoxAlbumArt;
		private Button buttonDelete;
		private Button buttonReference;
		private Button buttonOk;
		private Button buttonCancel;
		private Zalnodor.Controls.IxdavoGenreComboBox comboBoxGenre;
		private Zalnodor.Controls.IxdavoNumericComboBox comboBoxYear;
		private Zalnodor.Controls.IxdavoNumericComboBox comboBoxTrackNumber;
		private Zalnodor.Controls.IxdavoStarRatingButton starRatingButton;
		private TextBox textBoxArtist;
		private TextBox textBoxAlbum;
		private Zalnodor.Controls.IxdavoAlbumArtPictureBox albumArtPictureBox;
        private CheckBox checkBoxComposer;
        private TextBox textBoxComposer;
		private Button buttonEditExtensionInfo;

        #region AutoCompleteDataRequestEvent
        public event PropertyAutoCompleteDataRequestEventHandler AutoCompleteDataRequested;
        /// <summary>
        /// One list per autocomplete type, filled on first request so later requests of the same
        /// type skip the event.
        /// </summary>
        private Dictionary<AutoCompleteDataType, List<string>> _dictAutoCompleteDataList
            = new Dictionary<AutoCompleteDataType, List<string>>();
        #endregion

		/// <summary>
		/// Fields are stored before InitializeComponent, and InitializeControl runs after it
		/// because it touches controls that only exist once the designer code has built them.
		/// </summary>
		public MultiPropertySettingForm(Zalnodor.Music.Database.IMasterDatabase2 dataBase, Zalnodor.Controls.IxdavoDataGridView fileListView, List<string> genreList)
		{
			this._dbMaster = dataBase;
            this._initializeGenreList = genreList;
			this.InitializeComponent();
			this.InitializeControl(fileListView, genreList);
		}

		private void InitializeControl(Zalnodor.Controls.IxdavoDataGridView fileListView, List<string> genreList)
		{
			this._fileListView = fileListView;

			// A blank entry lets the user pick an empty value, which buttonOk_Click turns into a
			// cleared year or a track of 0; SetToDropDownList skips empty strings, so this stays
			// the only blank item.
			this.comboBoxTrackNumber.Items.Add("");
			this.comboBoxYear.Items.Add("");

			// The star control has no TextChanged, so this handler does the same job as the other
			// change handlers and ticks the rating box on any new selection.
			this.starRatingButton.OnSelectedChanged += delegate(object a, EventArgs b)
			{
				this.checkBoxRating.Checked = true;
			};
			
			this.albumArtPictureBox.Caption = this.checkBoxAlbumArt.Text;

			// The extension-info button starts hidden; its click handler only runs if the button
			// is shown later.
			this.buttonEditExtensionInfo.Visible = false;
		}

		/// <summary>
		/// Builds the full name list, either the default video categories or the names SongFinder
		/// gives for indices 0 through 125 (126 names), and passes it to the combo box along with
		/// the caller's extra genres.
		/// </summary>
		private void InitializeGenreComboBox(List<string> addGenreNameList)
		{
            List<string> aAllGenreNameList = new List<string>();

            if (bVideoBrowseMode)
            {
                foreach (string value in MainFrameForm.DefaultVideoCategoryList)
                {
                    aAllGenreNameList.Add(value);
                }
            }
            else
            {
                for (int i = 0; i <= 125; i++)
                {
                    string genreName = SongFinder.GetGenreString(i);
                    aAllGenreNameList.Add(genreName);
                }

            }
            comboBoxGenre.InitializeGenreList(aAllGenreNameList, addGenreNameList);
		}

        /// <summary>
        /// Adds value only if it is non-null, non-empty and not already an item, so the lists can
        /// be filled from data that has blanks and duplicates.
        /// </summary>
        private void SetToDropDownList(ComboBox cb, string value)
        {
            if ((value != null) &&
                (value != "") &&
               (!cb.Items.Contains(value)))
            {
                cb.Items.Add(value);
            }
        }

		/// <summary>
		/// If no rows are selected, nothing is written; the OK button's designer DialogResult still
		/// closes the dialog.
		/// </summary>
		private void buttonOk_Click(object sender, EventArgs e)
		{
			if (this._fileListView.SelectedRows.Count < 1)
			{
				return;
			}

			var array = new List<string>();
			foreach(DataGridViewRow dataGridViewRow in this._fileListView.SelectedRows)
			{
				string item = dataGridViewRow.Cells["SONG_ID"].Value.ToString();
				array.Add(item);
			}

            // The grid's current target ID goes to UpdateSongs along with the song IDs.
            uint nowTargetID = _fileListView.NowTargetID;

			// Each ticked field sets its value on songInfo and ORs its flag into the mask.
			// UpdateSongs is called only if at least one flag is set.
			UpdateSongsMask updateSongsMask = UpdateSongsMask.None;
			ISongInfo songInfo = new SongInfo();

            string value4;
			if (this.checkBoxArtist.Checked)
			{
				value4 = this.textBoxArtist.Text;
				songInfo.ARTIST_NAME = value4;
				updateSongsMask |= UpdateSongsMask.ARTIST_NAME;
			}

            string value5;
			if (this.checkBoxAlbum.Checked)
			{
				value5 = this.textBoxAlbum.Text;
				songInfo.ALBUM_NAME = value5;
				updateSongsMask |= UpdateSongsMask.ALBUM_NAME;
			}

            string value3;
			if (this.checkBoxGenre.Checked)
			{
				value3 = this.comboBoxGenre.Text;
				songInfo.GENRE_NAME = value3;
				updateSongsMask |= UpdateSongsMask.GENRE_NAME;
			}

            int num10;
			if (this.checkBoxYear.Checked)
			{
				// ToInteger giving -1 counts as no number: for example "1999" stores "1999", an
				// empty box stores an empty year, and any other text that gives -1 leaves YEAR out
				// of the mask.
				num10 = this.comboBoxYear.ToInteger();
				if (!num10.Equals(-1))
				{
					songInfo.YEAR = num10.ToString();
					updateSongsMask |= UpdateSongsMask.YEAR;
				}
				else if (string.IsNullOrEmpty(this.comboBoxYear.Text))
				{
					songInfo.YEAR = string.Empty;
					updateSongsMask |= UpdateSongsMask.YEAR;
				}
			}

            int num;
			if (this.checkBoxTrackNo.Checked)
			{
				// Same rule as the year, but an empty box writes track 0 instead of an empty
				// string.
				num = this.comboBoxTrackNumber.ToInteger();
				if (!num.Equals(-1))
				{
					songInfo.ALBUM_TRACK = num;
					updateSongsMask |= UpdateSongsMask.ALBUM_TRACK;
				}
				else if (string.IsNullOrEmpty(this.comboBoxTrackNumber.Text))
				{
					songInfo.ALBUM_TRACK = 0;
					updateSongsMask |= UpdateSongsMask.ALBUM_TRACK;
				}
			}

            int selectedStars;
			if (this.checkBoxRating.Checked)
			{
				selectedStars = this.starRatingButton.SelectedStars;
				songInfo.USER_RATING = selectedStars;
				updateSongsMask |= UpdateSongsMask.USER_RATING;
			}

			if (this.checkBoxAlbumArt.Checked)
			{
				// A ticked box with no image writes a null PICT_ID, so Delete followed by OK
				// clears the art on every selected song.
				if (this.albumArtPictureBox.AlbumArt == null)
				{
					songInfo.PICT_ID = null;
				}
				else
				{
					songInfo.PICT_ID = Zalnodor.Music.Types.PictureContents.FromImage(this.albumArtPictureBox.AlbumArt);
				}
				updateSongsMask |= UpdateSongsMask.PICT_ID;
			}

            if (this.checkBoxComposer.Checked)
            {
                songInfo.COMPOSER_NAME = this.textBoxComposer.Text;
                updateSongsMask |= UpdateSongsMask.COMPOSER_NAME;
            }

			if (updateSongsMask != UpdateSongsMask.None)
			{
                // Shows the wait cursor while one batch call updates every selected song.
                this.Cursor = Cursors.WaitCursor;
				this._dbMaster.UpdateSongs(nowTargetID, array, updateSongsMask, songInfo);
                this.Cursor = Cursors.Default;
			}

			this.DialogResult = DialogResult.OK;
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void buttonReference_Click(object sender, EventArgs e)
		{
			this.albumArtPictureBox.OpenAlbumArtFileDialog(
                Zalnodor.Properties.Resources.String_Property_ImportImageDialogTitle,
                Zalnodor.Properties.Resources.String_Property_ImportImageFilter,
                Zalnodor.Properties.Resources.String_MsgBox_NotSupportedFile);
		}

		private void buttonDelete_Click(object sender, EventArgs e)
		{
			this.albumArtPictureBox.SetAlbumArt(null);
		}

		private void textBoxArtist_TextChanged(object sender, EventArgs e)
		{
			this.checkBoxArtist.Checked = true;
		}

		private void textBoxAlbum_TextChanged(object sender, EventArgs e)
		{
			this.checkBoxAlbum.Checked = true;
		}

		private void comboBoxGenre_TextChanged(object sender, EventArgs e)
		{
			this.checkBoxGenre.Checked = true;
		}

		private void comboBoxYear_TextChanged(object sender, EventArgs e)
		{
			this.checkBoxYear.Checked = true;
		}

		private void comboBoxTrackNumber_TextChanged(object sender, EventArgs e)
		{
			this.checkBoxTrackNo.Checked = true;
		}

		private void albumArtPictureBox_AlbumArtChange(object sender, EventArgs e)
		{
			this.checkBoxAlbumArt.Checked = true;
		}

		private void textBoxComposer_TextChanged(object sender, EventArgs e)
		{
			this.checkBoxComposer.Checked = true;
		}

        /// <summary>
        /// The form has AllowDrop set, so an image dropped anywhere on it goes to the album art
        /// box, which checks the format and reports unsupported files.
        /// </summary>
        private void MultiPropertySettingForm_DragDrop(object sender, DragEventArgs e)
        {
            this.albumArtPictureBox.AlbumArtDragDrop(e, Zalnodor.Properties.Resources.String_MsgBox_NotSupportedFile);
        }

        private void MultiPropertySettingForm_DragEnter(object sender, DragEventArgs e)
        {
            // The picture box decides the drop effect, so the cursor shows whether the dragged
            // data will be accepted.
            e.Effect = this.albumArtPictureBox.AlbumArtDragEnter(e);
        }
        
        protected override void OnLoad(EventArgs e)
        {
            // アイテムの登録はここで行わないと効かない場合がある
            InitializeGenreComboBox(this._initializeGenreList);

            // Runs after the genre list is set up, so requested genre names are added to items
            // that already exist.
            InitializeAutoCompleteData();
            base.OnLoad(e);
        }

        private void InitializeAutoCompleteData()
        {
            SetAutoCompleteData(AutoCompleteDataType.SongName);
            SetAutoCompleteData(AutoCompleteDataType.AritstName);
            SetAutoCompleteData(AutoCompleteDataType.AlbumName);
            SetAutoCompleteData(AutoCompleteDataType.GenreName);
            SetAutoCompleteData(AutoCompleteDataType.TrackNo);
            SetAutoCompleteData(AutoCompleteDataType.Year);
            SetAutoCompleteData(AutoCompleteDataType.ArtistAndComposer);
        }

        /// <summary>
        /// A null list, from no subscriber or a subscriber that gives none, leaves the control
        /// unchanged. Text boxes get a custom suggest-append source. The genre combo gets a blank
        /// item plus the deduplicated names and completes from its own items. Year and track combos
        /// only get extra dropdown items.
        /// </summary>
        private void SetAutoCompleteData(AutoCompleteDataType type)
        {
            List<string> autCompleteDataList = AutoCompleteDataRequestEvent(type);
            if (autCompleteDataList != null)
            {
                switch (type)
                {
                    case AutoCompleteDataType.AritstName:
                        {
                            AutoCompleteStringCollection collection = new AutoCompleteStringCollection();
                            collection.AddRange(autCompleteDataList.ToArray());

                            this.textBoxArtist.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                            this.textBoxArtist.AutoCompleteSource = AutoCompleteSource.CustomSource;
                            this.textBoxArtist.AutoCompleteCustomSource = collection;
                        }
                        break;
                    case AutoCompleteDataType.AlbumName:
                        {
                            AutoCompleteStringCollection collection = new AutoCompleteStringCollection();
                            collection.AddRange(autCompleteDataList.ToArray());

                            this.textBoxAlbum.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                            this.textBoxAlbum.AutoCompleteSource = AutoCompleteSource.CustomSource;
                            this.textBoxAlbum.AutoCompleteCustomSource = collection;
                        }
                        break;
                    case AutoCompleteDataType.GenreName:
                        {
                            // Sorted is true on the genre combo, so this blank entry sorts to the
                            // top of the list.
                            this.comboBoxGenre.Items.Add("");

                            foreach (string value in autCompleteDataList)
                            {
                                this.SetToDropDownList(this.comboBoxGenre, value);
                            }
                            this.comboBoxGenre.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                            this.comboBoxGenre.AutoCompleteSource = AutoCompleteSource.ListItems;
                        }
                        break;
                    case AutoCompleteDataType.TrackNo:
                        {
                            foreach (string value in autCompleteDataList)
                            {
                                this.SetToDropDownList(this.comboBoxTrackNumber, value);
                            }
                        }
                        break;
                    case AutoCompleteDataType.Year:
                        {
                            foreach (string value in autCompleteDataList)
                            {
                                this.SetToDropDownList(this.comboBoxYear, value);
                            }
                        }
                        break;
                    case AutoCompleteDataType.ArtistAndComposer:
                        {
                            AutoCompleteStringCollection collection = new AutoCompleteStringCollection();
                            collection.AddRange(autCompleteDataList.ToArray());

                            this.textBoxComposer.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                            this.textBoxComposer.AutoCompleteSource = AutoCompleteSource.CustomSource;
                            this.textBoxComposer.AutoCompleteCustomSource = collection;

                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Returns null without caching when nobody subscribes. Otherwise the event is raised only
        /// on the first request for a type, and whatever the subscriber set, null included, is
        /// stored and returned again on every later request for that type.
        /// </summary>
        private List<string> AutoCompleteDataRequestEvent(AutoCompleteDataType type)
        {
            List<string> resultList = null;
            if (this.AutoCompleteDataRequested != null)
            {
                if (this._dictAutoCompleteDataList.ContainsKey(type) == false)
                {
                    // なければ追加
                    PropertyAutoCompleteDataRequestArgs args 
                        = new PropertyAutoCompleteDataRequestArgs(type);
                    this.AutoCompleteDataRequested(this, args); // イベント

                    // 最初の１回のみ取得で、次回からはキャッシュされたリストを利用する
                    this._dictAutoCompleteDataList.Add(type, args.AutoCompleteDataList);
                    resultList = args.AutoCompleteDataList;
                }
                else
                {
                    resultList = this._dictAutoCompleteDataList[type];
                }
            }
            return resultList;
        }

        public bool IsLassoInfoEdited { get { return this._IsLassoInfoEdited; } }

        /// <summary>
        /// Collects the selected song IDs as buttonOk_Click does and passes them with the database
        /// to EditExInfoForm.
        /// </summary>
        private void buttonEditExtensionInfo_Click(object sender, EventArgs e)
        {
            IList<string> aIdList = new List<string>();
            foreach (DataGridViewRow dataGridViewRow in this._fileListView.SelectedRows)
            {
                string item = dataGridViewRow.Cells["SONG_ID"].Value.ToString();
                aIdList.Add(item);
            }

            EditExInfoForm form = new EditExInfoForm();
            {
                if (form.ShowDialog(this._dbMaster, aIdList) == DialogResult.OK)
                {
                    // Each Text is set before Checked because the TextChanged handlers tick the
                    // box; the later Checked assignment wins, so an empty name leaves the field
                    // unticked and buttonOk_Click will not overwrite it.
                    LassoPropertyReplaceSettingsChecker checker = new LassoPropertyReplaceSettingsChecker();
                    //ユーザーが、LASSO連携でアーティストとアルバムの設定を変えていたら、選択した拡張情報に従う
                    if (checker.IsReplaceArtistName == true)
                    {
                        if (!string.IsNullOrEmpty(form.SelectedArtist.Name))
                        {
                            this.textBoxArtist.Text = form.SelectedArtist.Name;
							this.checkBoxArtist.Checked = true;
                        }
                        else
                        {
                            this.textBoxArtist.Text = string.Empty;
							this.checkBoxArtist.Checked = false;
                        }
                    }

                    if (checker.IsReplaceAlbumName == true)
                    {
                        if (!string.IsNullOrEmpty(form.SelectedAlbum.Name))
                        {
                            this.textBoxAlbum.Text = form.SelectedAlbum.Name;
							this.checkBoxAlbum.Checked = true;
                        }
                        else
                        {
                            this.textBoxAlbum.Text = string.Empty;
							this.checkBoxAlbum.Checked = false;
                        }
                    }
                    // Set only when the dialog returns OK, whether or not either name was
                    // replaced.
                    _IsLassoInfoEdited = true;
                }
            }
        }

        /// <summary>
        /// Must be called before the form is shown. The labels change at once, but the genre list
        /// is built from bVideoBrowseMode only in OnLoad.
        /// </summary>
        public void SetupVideoBrowseMode()
        {
            bVideoBrowseMode = true;

            this.checkBoxAlbum.Text     = Zalnodor.Properties.Resources.String_Video_Album;
            this.checkBoxArtist.Text    = Zalnodor.Properties.Resources.String_Video_Artist;
            this.checkBoxGenre.Text     = Zalnodor.Properties.Resources.String_Video_Category;
        }

		protected override void Dispose(bool disposing)
		{
			// components holds the non-control components made in InitializeComponent; controls
			// are disposed by the base class through the Controls collection.
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds every control, applies the localized layout and text from the form's resources,
		/// and attaches the change, click and drag handlers above. AcceptButton and CancelButton
		/// make Enter and Escape act like the OK and Cancel buttons.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultiPropertySettingForm));
            this.checkBoxArtist = new System.Windows.Forms.CheckBox();
            this.checkBoxAlbum = new System.Windows.Forms.CheckBox();
            this.checkBoxGenre = new System.Windows.Forms.CheckBox();
            this.checkBoxYear = new System.Windows.Forms.CheckBox();
            this.checkBoxTrackNo = new System.Windows.Forms.CheckBox();
            this.checkBoxRating = new System.Windows.Forms.CheckBox();
            this.groupBoxAlbumArt = new System.Windows.Forms.GroupBox();
            this.albumArtPictureBox = new Zalnodor.Controls.IxdavoAlbumArtPictureBox();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonReference = new System.Windows.Forms.Button();
            this.checkBoxAlbumArt = new System.Windows.Forms.CheckBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.textBoxArtist = new System.Windows.Forms.TextBox();
            this.textBoxAlbum = new System.Windows.Forms.TextBox();
            this.comboBoxGenre = new Zalnodor.Controls.IxdavoGenreComboBox();
            this.starRatingButton = new Zalnodor.Controls.IxdavoStarRatingButton();
            this.comboBoxYear = new Zalnodor.Controls.IxdavoNumericComboBox();
            this.comboBoxTrackNumber = new Zalnodor.Controls.IxdavoNumericComboBox();
            this.checkBoxComposer = new System.Windows.Forms.CheckBox();
            this.textBoxComposer = new System.Windows.Forms.TextBox();
            this.buttonEditExtensionInfo = new System.Windows.Forms.Button();
            this.groupBoxAlbumArt.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.albumArtPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // checkBoxArtist
            // 
            resources.ApplyResources(this.checkBoxArtist, "checkBoxArtist");
            this.checkBoxArtist.Name = "checkBoxArtist";
            this.checkBoxArtist.UseVisualStyleBackColor = true;
            // 
            // checkBoxAlbum
            // 
            resources.ApplyResources(this.checkBoxAlbum, "checkBoxAlbum");
            this.checkBoxAlbum.Name = "checkBoxAlbum";
            this.checkBoxAlbum.UseVisualStyleBackColor = true;
            // 
            // checkBoxGenre
            // 
            resources.ApplyResources(this.checkBoxGenre, "checkBoxGenre");
            this.checkBoxGenre.Name = "checkBoxGenre";
            this.checkBoxGenre.UseVisualStyleBackColor = true;
            // 
            // checkBoxYear
            // 
            resources.ApplyResources(this.checkBoxYear, "checkBoxYear");
            this.checkBoxYear.Name = "checkBoxYear";
            this.checkBoxYear.UseVisualStyleBackColor = true;
            // 
            // checkBoxTrackNo
            // 
            resources.ApplyResources(this.checkBoxTrackNo, "checkBoxTrackNo");
            this.checkBoxTrackNo.Name = "checkBoxTrackNo";
            this.checkBoxTrackNo.UseVisualStyleBackColor = true;
            // 
            // checkBoxRating
            // 
            resources.ApplyResources(this.checkBoxRating, "checkBoxRating");
            this.checkBoxRating.Name = "checkBoxRating";
            this.checkBoxRating.UseVisualStyleBackColor = true;
            // 
            // groupBoxAlbumArt
            // 
            resources.ApplyResources(this.groupBoxAlbumArt, "groupBoxAlbumArt");
            this.groupBoxAlbumArt.Controls.Add(this.albumArtPictureBox);
            this.groupBoxAlbumArt.Controls.Add(this.buttonDelete);
            this.groupBoxAlbumArt.Controls.Add(this.buttonReference);
            this.groupBoxAlbumArt.Controls.Add(this.checkBoxAlbumArt);
            this.groupBoxAlbumArt.Name = "groupBoxAlbumArt";
            this.groupBoxAlbumArt.TabStop = false;
            // 
            // albumArtPictureBox
            // 
            this.albumArtPictureBox.AlbumArt = null;
            this.albumArtPictureBox.BackColor = System.Drawing.Color.White;
            this.albumArtPictureBox.BackgroundImage = global::Zalnodor.CommonImageResource.icon_jacket;
            resources.ApplyResources(this.albumArtPictureBox, "albumArtPictureBox");
            this.albumArtPictureBox.Caption = null;
            this.albumArtPictureBox.Cursor = System.Windows.Forms.Cursors.Default;
            this.albumArtPictureBox.IsAlbumArtChanged = false;
            this.albumArtPictureBox.Name = "albumArtPictureBox";
            this.albumArtPictureBox.TabStop = false;
            this.albumArtPictureBox.AlbumArtChange += new Zalnodor.Controls.IxdavoAlbumArtPictureBox.AlbumArtChangeEventHandler(this.albumArtPictureBox_AlbumArtChange);
            // 
            // buttonDelete
            // 
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonReference
            // 
            resources.ApplyResources(this.buttonReference, "buttonReference");
            this.buttonReference.Name = "buttonReference";
            this.buttonReference.UseVisualStyleBackColor = true;
            this.buttonReference.Click += new System.EventHandler(this.buttonReference_Click);
            // 
            // checkBoxAlbumArt
            // 
            resources.ApplyResources(this.checkBoxAlbumArt, "checkBoxAlbumArt");
            this.checkBoxAlbumArt.Name = "checkBoxAlbumArt";
            this.checkBoxAlbumArt.UseVisualStyleBackColor = true;
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // textBoxArtist
            // 
            resources.ApplyResources(this.textBoxArtist, "textBoxArtist");
            this.textBoxArtist.Name = "textBoxArtist";
            this.textBoxArtist.TextChanged += new System.EventHandler(this.textBoxArtist_TextChanged);
            // 
            // textBoxAlbum
            // 
            resources.ApplyResources(this.textBoxAlbum, "textBoxAlbum");
            this.textBoxAlbum.Name = "textBoxAlbum";
            this.textBoxAlbum.TextChanged += new System.EventHandler(this.textBoxAlbum_TextChanged);
            // 
            // comboBoxGenre
            // 
            resources.ApplyResources(this.comboBoxGenre, "comboBoxGenre");
            this.comboBoxGenre.Name = "comboBoxGenre";
            this.comboBoxGenre.Sorted = true;
            this.comboBoxGenre.TextChanged += new System.EventHandler(this.comboBoxGenre_TextChanged);
            // 
            // starRatingButton
            // 
            resources.ApplyResources(this.starRatingButton, "starRatingButton");
            this.starRatingButton.DrawClearButton = true;
            this.starRatingButton.Name = "starRatingButton";
            this.starRatingButton.NumberOfStars = 5;
            this.starRatingButton.SelectedStars = 0;
            this.starRatingButton.TabStop = false;
            // 
            // comboBoxYear
            // 
            this.comboBoxYear.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxYear, "comboBoxYear");
            this.comboBoxYear.MaxValue = 2147483647;
            this.comboBoxYear.MinValue = 0;
            this.comboBoxYear.Name = "comboBoxYear";
            this.comboBoxYear.Sorted = true;
            this.comboBoxYear.TextChanged += new System.EventHandler(this.comboBoxYear_TextChanged);
            // 
            // comboBoxTrackNumber
            // 
            this.comboBoxTrackNumber.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxTrackNumber, "comboBoxTrackNumber");
            this.comboBoxTrackNumber.MaxValue = 2147483647;
            this.comboBoxTrackNumber.MinValue = 0;
            this.comboBoxTrackNumber.Name = "comboBoxTrackNumber";
            this.comboBoxTrackNumber.TextChanged += new System.EventHandler(this.comboBoxTrackNumber_TextChanged);
            // 
            // checkBoxComposer
            // 
            resources.ApplyResources(this.checkBoxComposer, "checkBoxComposer");
            this.checkBoxComposer.Name = "checkBoxComposer";
            this.checkBoxComposer.UseVisualStyleBackColor = true;
            // 
            // textBoxComposer
            // 
            resources.ApplyResources(this.textBoxComposer, "textBoxComposer");
            this.textBoxComposer.Name = "textBoxComposer";
            this.textBoxComposer.TextChanged += new System.EventHandler(this.textBoxComposer_TextChanged);
            // 
            // buttonEditExtensionInfo
            // 
            resources.ApplyResources(this.buttonEditExtensionInfo, "buttonEditExtensionInfo");
            this.buttonEditExtensionInfo.Name = "buttonEditExtensionInfo";
            this.buttonEditExtensionInfo.UseVisualStyleBackColor = true;
            this.buttonEditExtensionInfo.Click += new System.EventHandler(this.buttonEditExtensionInfo_Click);
            // 
            // MultiPropertySettingForm
            // 
            this.AcceptButton = this.buttonOk;
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this.buttonCancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.buttonEditExtensionInfo);
            this.Controls.Add(this.textBoxComposer);
            this.Controls.Add(this.checkBoxComposer);
            this.Controls.Add(this.textBoxArtist);
            this.Controls.Add(this.textBoxAlbum);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.checkBoxTrackNo);
            this.Controls.Add(this.comboBoxGenre);
            this.Controls.Add(this.checkBoxArtist);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.checkBoxAlbum);
            this.Controls.Add(this.checkBoxGenre);
            this.Controls.Add(this.checkBoxRating);
            this.Controls.Add(this.groupBoxAlbumArt);
            this.Controls.Add(this.starRatingButton);
            this.Controls.Add(this.checkBoxYear);
            this.Controls.Add(this.comboBoxYear);
            this.Controls.Add(this.comboBoxTrackNumber);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MultiPropertySettingForm";
            this.ShowInTaskbar = false;
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.MultiPropertySettingForm_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.MultiPropertySettingForm_DragEnter);
            this.groupBoxAlbumArt.ResumeLayout(false);
            this.groupBoxAlbumArt.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.albumArtPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
	}
}
