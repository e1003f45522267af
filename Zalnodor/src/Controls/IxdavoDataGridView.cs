/*
 * Song list grid that shows rows of a DataView, or of a DataTable's DefaultView, in virtual mode.
 * OnCellValueNeeded reads each cell from the view by row position, OnCellFormatting turns
 * icon-column values into images, and OnCellPainting adds an analysis progress bar. Two
 * dictionaries map SONG_ID+LISTSONG_ID and SONG_ID to row positions. Playback lookup, sorting and
 * selection restore all read them, so UpdateRowIndexDictionary must run after every change of
 * order. The selection is kept as keys, so Sort can reorder the view and reselect the same songs.
 * Drag handling supports multi-row drags and playlist reordering.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Controls
{
    /// <summary>
    /// 楽曲一覧のグリッド。DataSource（DataView または DataTable の DefaultView）の行を仮想モードで表示し、
    /// 再生状態・解析状態・アルバムアート・楽曲情報取得状態・お気に入り（星）の各アイコン列を持つ。
    /// 行は SONG_ID と LISTSONG_ID の組で識別し、再描画後も選択を保てるようにする。
    /// </summary>
    public class IxdavoDataGridView : IxdavoBasicDataGridView
    {
        /// <summary>
        /// 再生状態（PLAY_STATUS 列の値）。Min:通常、NotFound:ファイルなし、CantPlay:再生不可、Play/Pause:再生中の曲だけの表示
        /// </summary>
        public enum PlayStatus
        {
            /// <summary>
            /// Min also means "no special state". GetCellImage draws the default icon for Min and
            /// for any value outside this list, and the playing overlay is applied only while
            /// _playStatus is not Min.
            /// </summary>
            Min = 0,
            NotFound = 1,
            CantPlay = 2,
            Play = 3,
            Pause = 4
        }

        /// <summary>
        /// 列でソートされた
        /// </summary>
        public delegate void ColumnSortedEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Raised after Sort has reordered the view, rebuilt the lookup tables and restored the
        /// selection, not when a sort is cleared.
        /// </summary>
        public event ColumnSortedEventHandler OnColumnSorted;

        /// <summary>
        /// 再生状態列のヘッダがクリックされた
        /// </summary>
        public event EventHandler PlayStateColumnHeaderClick;

        #region 列名
        /// <summary>
        /// Names of the image columns. ImageColumnFields maps each one to the data field that
        /// supplies both its value and its sort order.
        /// </summary>
        private const string COL_PLAY_STATUS = "PLAY_STATUS_IMAGE";
        private const string COL_ANALYZE_STATUS = "ANALYZE_STATUS_IMAGE";
        private const string COL_ALBUM_ART_STATUS = "ALBUM_ART_STATUS_IMAGE";
        private const string COL_TRACK_LOOKUP_STATUS = "AMG_TRACK_STATUS_IMAGE";
        private const string COL_STAR = "FAVARIT_STAR_IMAGE";
        /// <summary>
        /// Ratings are clamped to 0..STAR_COUNT both when the stars are drawn and when a click sets
        /// a rating.
        /// </summary>
        private const int STAR_COUNT = 5;
        // 星1つの大きさ：5つ並べても最小幅 90 px の列に縮められずに収まる
        private const int STAR_SIZE = 16;
        /// <summary>
        /// Windows message sent when a context menu is requested. Its lParam holds screen
        /// coordinates, which WndProc decodes.
        /// </summary>
        private const int WM_CONTEXTMENU = 0x007B;

        /// <summary>
        /// アイコン列とその値・ソートに使うデータ列
        /// </summary>
        private static readonly Dictionary<string, string> ImageColumnFields = new Dictionary<string, string>
        {
            { COL_PLAY_STATUS, "PLAY_STATUS" },
            { COL_ANALYZE_STATUS, "_SOM_STAT" },
            { COL_ALBUM_ART_STATUS, "PICT_ID" },
            { COL_TRACK_LOOKUP_STATUS, "_AMG_TRK_STS" },
            { COL_STAR, "USER_RATING" },
        };
        #endregion

        #region フィールド
        /// <summary>
        /// Either a DataView or a DataTable. GetDataView resolves it on every call, so the sort
        /// order that Sort sets on a table's DefaultView is the order the rows show.
        /// </summary>
        private object _dataSource = null;
        private DISPLAY_MODE _displayMode = DISPLAY_MODE.LIBRARY_ALLSONGS;
        /// <summary>
        /// Compared with the targetId passed to the row lookups. A mismatch means the song belongs
        /// to a list that is not on screen.
        /// </summary>
        private uint _nowTargetId = 0;
        private ManagedPathContext _managedPathContext = null;
        private IMasterDatabase2 _masterDataBase = null;
        private ContextMenuStrip _displayItemContextMenu = null;

        private Image _playStateIconDefault;
        private Image _playStateIconPlay;
        private Image _playStateIconPause;
        private Image _playStateIconNotFound;
        private Image _playStateIconCantPlay;
        private Image _analyzeStateIconNotYet;
        private Image _analyzeStateIconAnalyzed;
        private Image _analyzeStateIconFailure;
        private Image _analyzeStateIconSemiAnalyzed;
        private Image _startImage;
        /// <summary>
        /// Cache of rendered star strips indexed by rating 0..5. GetStarImage fills it on first
        /// use, and setting StartImage empties it.
        /// </summary>
        private Image[] _starImages = null;

        // 再生中の曲
        private string _playSongId = null;
        /// <summary>
        /// Together with _playSongId, this picks the one row that gets the _playStatus icon. A song
        /// listed twice in a playlist is marked only at the occurrence that is playing.
        /// </summary>
        private int _playListSongId = 0;
        private PlayStatus _playStatus = PlayStatus.Min;

        // 解析中の曲
        private string _analyzingSongId = null;
        /// <summary>
        /// Progress from 0 to 100 for every row whose SONG_ID equals _analyzingSongId. It has no
        /// effect while that id is null.
        /// </summary>
        private int _analyzingPercentage = 0;

        // 行の検索用（SONG_ID+LISTSONG_ID → 行、SONG_ID → 最初の行）
        private Dictionary<string, int> _rowIndexByKey = new Dictionary<string, int>();
        /// <summary>
        /// Each table keeps only the first row for a key, so a later duplicate cannot be found
        /// through it. _rowIndexBySongId serves lookups that ignore LISTSONG_ID.
        /// </summary>
        private Dictionary<string, int> _rowIndexBySongId = new Dictionary<string, int>();

        // 選択の保存と復元
        private int _selectionLockCount = 0;
        /// <summary>
        /// Keys built by MakeKey, in row order. They are rewritten only while _selectionLockCount
        /// is zero.
        /// </summary>
        private List<string> _savedSelection = new List<string>();

        // ソート
        private DataGridViewColumn _sortedColumn = null;
        /// <summary>
        /// These record the sort that Sort applied to the DataView, because the grid itself holds
        /// no bound data to sort.
        /// </summary>
        private SortOrder _sortOrder = SortOrder.None;

        // ドラッグ
        private Rectangle _dragBox = Rectangle.Empty;
        /// <summary>
        /// _dragBox is the system drag-size rectangle around the left press. Leaving it with the
        /// button held starts a drag. _deferredMouseDown holds a press on an already selected row
        /// until release.
        /// </summary>
        private MouseEventArgs _deferredMouseDown = null;
        private bool _isDraggingFromThis = false;
        /// <summary>
        /// _dragData is the object this grid passed to DoDragDrop and is compared by reference to
        /// recognise its own drops. _dropRowIndex is the insert position found while dragging, or
        /// -1.
        /// </summary>
        private DataObject _dragData = null;
        private int _dropRowIndex = -1;
        #endregion

        public IxdavoDataGridView()
            : base()
        {
            // The grid is read-only because values come from the view, and rating edits go through
            // SetRating. Disabling the new-row line keeps RowCount equal to the number of view
            // rows.
            this.MultiSelect = true;
            this.ReadOnly = true;
            this.AllowUserToAddRows = false;
        }

        #region データソース

        /// <summary>
        /// 表示する曲の DataView または DataTable。グリッドには結び付けず、仮想モードで行の値を取り出す。
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new object DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                if (value != null)
                {
                    // Virtual mode makes the grid ask OnCellValueNeeded for every value instead of
                    // binding. Assigning null leaves virtual mode on.
                    this.VirtualMode = true;
                }
                // With no columns yet, rows cannot be created, so the source is only stored.
                if (this.ColumnCount > 0)
                {
                    // Clearing first drops the old rows. RowCount then creates one virtual row per
                    // view row, for example 250 for a 250-row view or 0 for a null or unsupported
                    // source.
                    this.Rows.Clear();
                    DataView view = GetDataView();
                    this.RowCount = (view != null) ? view.Count : 0;
                }
                // The lookup tables are rebuilt even when the rows were not, so key lookups match
                // the new view.
                UpdateRowIndexDictionary();
            }
        }

        private DataView GetDataView()
        {
            // A DataView is used as it is. A DataTable is read through its DefaultView, so the
            // sort and filter on that view apply. Any other type gives null.
            DataView view = _dataSource as DataView;
            if (view == null)
            {
                DataTable table = _dataSource as DataTable;
                if (table != null)
                {
                    view = table.DefaultView;
                }
            }
            return view;
        }

        private DataRowView GetRowView(int rowIndex)
        {
            DataView view = GetDataView();
            // Out-of-range positions give null instead of throwing, since RowCount can differ from
            // the view's Count until the grid is refreshed.
            if (view == null || rowIndex < 0 || rowIndex >= view.Count)
            {
                return null;
            }
            return view[rowIndex];
        }

        private static object GetField(DataRowView row, string name)
        {
            // A missing column and DBNull both read as null. For example, a row whose USER_RATING
            // is DBNull gives null, and GetIntField then returns its default.
            if (row == null || name == null || !row.Row.Table.Columns.Contains(name))
            {
                return null;
            }
            object value = row[name];
            return (value is DBNull) ? null : value;
        }

        private static int GetIntField(DataRowView row, string name, int defaultValue)
        {
            object value = GetField(row, name);
            // Convert.ToInt32 accepts any boxed number, so a long 3 and a byte 3 both give 3.
            return (value != null) ? Convert.ToInt32(value) : defaultValue;
        }

        private string GetSongId(int rowIndex)
        {
            return GetField(GetRowView(rowIndex), "SONG_ID") as string;
        }

        private int GetListSongId(int rowIndex)
        {
            return GetIntField(GetRowView(rowIndex), "LISTSONG_ID", 0);
        }

        private static string MakeKey(string songId, int listSongId)
        {
            return songId + "\u0001" + listSongId.ToString();
        }

        /// <summary>
        /// 行の検索用の表を作り直す。行の並びが変わった後（再表示、ソート）に呼ぶ。
        /// </summary>
        public void UpdateRowIndexDictionary()
        {
            // New tables replace the old ones before the null check, so a null source leaves both
            // empty.
            _rowIndexByKey = new Dictionary<string, int>();
            _rowIndexBySongId = new Dictionary<string, int>();
            DataView view = GetDataView();
            if (view == null)
            {
                return;
            }
            int count = view.Count;
            // Walks the view in display order, so every stored value is a grid row index. Rows
            // without a SONG_ID are skipped.
            for (int i = 0; i < count; i++)
            {
                DataRowView row = view[i];
                string songId = GetField(row, "SONG_ID") as string;
                if (songId == null)
                {
                    continue;
                }
                string key = MakeKey(songId, GetIntField(row, "LISTSONG_ID", 0));
                // The first occurrence wins. In a library view without a LISTSONG_ID column every
                // key ends in 0, so a key found at rows 2 and 7 maps to 2.
                if (!_rowIndexByKey.ContainsKey(key))
                {
                    _rowIndexByKey.Add(key, i);
                }
                // Keeps the song's first row for lookups where LISTSONG_ID need not match.
                if (!_rowIndexBySongId.ContainsKey(songId))
                {
                    _rowIndexBySongId.Add(songId, i);
                }
            }
        }

        protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
        {
            // The base call raises CellValueNeeded first. A value set below replaces whatever a
            // subscriber set.
            base.OnCellValueNeeded(e);
            if (e.ColumnIndex < 0 || e.ColumnIndex >= this.Columns.Count)
            {
                return;
            }
            DataRowView row = GetRowView(e.RowIndex);
            if (row == null)
            {
                // A row left over after the view shrank (a new search or filter before the grid is refreshed) has no value.
                e.Value = null;
                return;
            }
            DataGridViewColumn column = this.Columns[e.ColumnIndex];
            string field;
            // Icon columns get a typed status value rather than an image. OnCellFormatting
            // converts it into the picture.
            if (ImageColumnFields.TryGetValue(column.Name, out field))
            {
                e.Value = GetImageColumnValue(column.Name, row);
                return;
            }
            // Other columns read the field named by DataPropertyName, falling back to the column
            // name. If the table lacks that field, the value is not set here.
            field = string.IsNullOrEmpty(column.DataPropertyName) ? column.Name : column.DataPropertyName;
            if (row.Row.Table.Columns.Contains(field))
            {
                e.Value = row[field];
            }
        }

        /// <summary>
        /// アイコン列の値（再生状態、解析状態、アルバムアートの有無、楽曲情報取得状態、評価）
        /// </summary>
        private object GetImageColumnValue(string columnName, DataRowView row)
        {
            // Turns a row's raw fields into the status value that GetCellImage expects for each
            // icon column.
            switch (columnName)
            {
                case COL_PLAY_STATUS:
                    return (PlayStatus)GetIntField(row, "PLAY_STATUS", (int)PlayStatus.Min);
                case COL_ANALYZE_STATUS:
                    // The song being analysed reports Analyzing whatever its stored _SOM_STAT
                    // says. The match is on SONG_ID alone, so every row of that song is affected.
                    if (_analyzingSongId != null && _analyzingSongId == (GetField(row, "SONG_ID") as string))
                    {
                        return AnalzeStatus.Analyzing;
                    }
                    return (AnalzeStatus)GetIntField(row, "_SOM_STAT", (int)AnalzeStatus.NotYet);
                case COL_ALBUM_ART_STATUS:
                    // True when PICT_ID is not empty. Convert.ToString turns a null field into an
                    // empty string, so a row without art gives false.
                    return !string.IsNullOrEmpty(Convert.ToString(GetField(row, "PICT_ID")));
                case COL_TRACK_LOOKUP_STATUS:
                    return GetIntField(row, "_AMG_TRK_STS", (int)AmgTrackStatus.NOT_YET);
                default:
                    // Only the star column reaches this branch, because callers pass only names
                    // found in ImageColumnFields.
                    return GetIntField(row, "USER_RATING", 0);
            }
        }
        #endregion

        #region 表示状態のプロパティ

        /// <summary>表示中のリストの種類</summary>
        [Category("動作"), DefaultValue(DISPLAY_MODE.LIBRARY_ALLSONGS)]
        public DISPLAY_MODE DisplayMode
        {
            get { return _displayMode; }
            set { _displayMode = value; }
        }

        /// <summary>表示中のターゲットID（0:ライブラリ）</summary>
        [Category("動作"), DefaultValue(0u)]
        public uint NowTargetID
        {
            get { return _nowTargetId; }
            set { _nowTargetId = value; }
        }

        /// <summary>アーティスト・アルバムとも「すべて」が選ばれているか</summary>
        [Category("動作"), DefaultValue(false)]
        public bool IsSelectedAllAtristAndAlbbum { get; set; }

        /// <summary>検索文字列で絞り込まれているか</summary>
        [Category("動作"), DefaultValue(false)]
        public bool IsSerchText { get; set; }

        /// <summary>表示中のプレイリストがオートプレイリストか</summary>
        [Category("動作"), DefaultValue(false)]
        public bool IsAutoPlaylist { get; set; }

        /// <summary>IMPORT_FOLDER 列の管理パスを実パスで表示するためのコンテキスト</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ManagedPathContext DataGridManagedPathContext
        {
            get { return _managedPathContext; }
            // Repainting formats the IMPORT_FOLDER cells again with the new context.
            set { _managedPathContext = value; Invalidate(); }
        }

        /// <summary>お気に入り（星）列のクリックで評価を書き込むデータベース</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IMasterDatabase2 MasterDataBase
        {
            get { return _masterDataBase; }
            set { _masterDataBase = value; }
        }

        /// <summary>列ヘッダを右クリックした時に表示する表示項目のメニュー</summary>
        [Category("動作"), DefaultValue(null)]
        public ContextMenuStrip DisplayItemContextMenu
        {
            get { return _displayItemContextMenu; }
            set { _displayItemContextMenu = value; }
        }

        /// <summary>解析済みの曲の解析状態列に表示する、カテゴリ（_SOM_X）ごとの画像を返す関数</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FunctionDelegate<Image, int> GetSongCategotyImage { get; set; }

        /// <summary>行の並べ替えができるか（表示する曲がある）</summary>
        [Browsable(false)]
        public bool IsSortAvailable
        {
            // False for a null or unsupported source and for an empty list.
            get { return GetDataView() != null && this.RowCount > 0; }
        }
        #endregion

        #region アイコン画像のプロパティ
        /// <summary>
        /// Each icon setter below repaints the grid so the new image appears at once. The three
        /// lookup icon properties do not repaint.
        /// </summary>
        public Image PlayStateIconDefault { get { return _playStateIconDefault; } set { _playStateIconDefault = value; Invalidate(); } }
        public Image PlayStateIconPlay { get { return _playStateIconPlay; } set { _playStateIconPlay = value; Invalidate(); } }
        public Image PlayStateIconPause { get { return _playStateIconPause; } set { _playStateIconPause = value; Invalidate(); } }
        public Image PlayStateIconNotFound { get { return _playStateIconNotFound; } set { _playStateIconNotFound = value; Invalidate(); } }
        public Image PlayStateIconCantPlay { get { return _playStateIconCantPlay; } set { _playStateIconCantPlay = value; Invalidate(); } }
        /// <summary>楽曲情報の取得待ちの再生状態アイコン</summary>
        public Image PlayStateIconLookupWait { get; set; }
        /// <summary>楽曲情報の取得中の再生状態アイコン</summary>
        public Image PlayStateIconLookup { get; set; }
        /// <summary>フィンガープリント生成中の再生状態アイコン</summary>
        public Image PlayStateIconGeneratingFingerprint { get; set; }
        public Image AnalyzeStateIconNotYet { get { return _analyzeStateIconNotYet; } set { _analyzeStateIconNotYet = value; Invalidate(); } }
        public Image AnalyzeStateIconAnalyzed { get { return _analyzeStateIconAnalyzed; } set { _analyzeStateIconAnalyzed = value; Invalidate(); } }
        public Image AnalyzeStateIconFailure { get { return _analyzeStateIconFailure; } set { _analyzeStateIconFailure = value; Invalidate(); } }
        public Image AnalyzeStateIconSemiAnalyzed { get { return _analyzeStateIconSemiAnalyzed; } set { _analyzeStateIconSemiAnalyzed = value; Invalidate(); } }

        /// <summary>お気に入り列に評価の数だけ並べる星の画像</summary>
        public Image StartImage
        {
            get { return _startImage; }
            set
            {
                _startImage = value;
                // Emptying the cache makes GetStarImage redraw every strip with the new star
                // picture.
                _starImages = null;
                Invalidate();
            }
        }
        #endregion

        #region 列の追加

        private DataGridViewImageColumn AddImageColumn(string name, int width)
        {
            // An existing column of that name is returned unchanged, so calling an Add...Column
            // method twice neither duplicates the column nor resets its width.
            if (this.Columns.Contains(name))
            {
                return (DataGridViewImageColumn)this.Columns[name];
            }
            DataGridViewImageColumn column = new DataGridViewImageColumn();
            column.Name = name;
            column.HeaderText = string.Empty;
            column.Width = width;
            column.ImageLayout = DataGridViewImageCellLayout.Normal;
            // MainFrameForm_Load makes a DataColumn of this type for every column not bound to data.
            column.ValueType = typeof(Image);
            // Programmatic mode stops header clicks from sorting. Rows are reordered only by Sort.
            column.SortMode = DataGridViewColumnSortMode.Programmatic;
            // A null NullValue keeps cells without a value blank instead of showing the image
            // column's default placeholder.
            column.DefaultCellStyle.NullValue = null;
            column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.Columns.Add(column);
            return column;
        }

        /// <summary>再生状態の列を追加する</summary>
        public void AddPlayStatusColumn()
        {
            // 22 px fits one icon, and turning off resizing keeps that width.
            AddImageColumn(COL_PLAY_STATUS, 22).Resizable = DataGridViewTriState.False;
        }

        /// <summary>ミュージックソムリエの解析状態の列を追加する</summary>
        public void AddMusicSommelierAnalyzeStatusColumn()
        {
            AddImageColumn(COL_ANALYZE_STATUS, 50);
        }

        /// <summary>アルバムアートの有無の列を追加する</summary>
        public void AddAlbumArtStatusColumn()
        {
            AddImageColumn(COL_ALBUM_ART_STATUS, 50);
        }

        /// <summary>楽曲情報の取得状態の列を追加する</summary>
        public void AddTrackLookupStatusColumn()
        {
            AddImageColumn(COL_TRACK_LOOKUP_STATUS, 50);
        }

        /// <summary>お気に入り（星）の列を追加する</summary>
        public void AddStarImageColumn()
        {
            AddImageColumn(COL_STAR, 90);
        }

        /// <summary>お気に入り（星）の列</summary>
        public DataGridViewColumn GetStarImageColumn()
        {
            return this.Columns[COL_STAR];
        }

        /// <summary>お気に入り（星）の列の名前</summary>
        public string GetStartImageColumnName()
        {
            return COL_STAR;
        }

        /// <summary>お気に入り（星）の列の表示・非表示</summary>
        public void VisibleStarImageColumn(bool visible)
        {
            DataGridViewColumn column = GetStarImageColumn();
            if (column != null)
            {
                column.Visible = visible;
            }
        }
        #endregion

        #region セルの書式と描画

        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            // This runs before the base call, so CellFormatting handlers already receive the image
            // or the real path.
            if (e.ColumnIndex >= 0 && e.RowIndex >= 0 && e.ColumnIndex < this.Columns.Count)
            {
                string name = this.Columns[e.ColumnIndex].Name;
                if (ImageColumnFields.ContainsKey(name))
                {
                    // e.Value arrives as the status object from OnCellValueNeeded.
                    // FormattingApplied stops the grid from converting it further.
                    e.Value = GetCellImage(name, e.RowIndex, e.Value);
                    e.FormattingApplied = true;
                }
                else if (name == "IMPORT_FOLDER" && _managedPathContext != null)
                {
                    string managedPath = e.Value as string;
                    if (!string.IsNullOrEmpty(managedPath))
                    {
                        // Stored values are managed paths. They are shown as real paths when the
                        // context resolves them, and the stored text stays otherwise.
                        string realPath = _managedPathContext.GetRealPath2(new ManagedFilePath(managedPath));
                        if (!string.IsNullOrEmpty(realPath))
                        {
                            e.Value = realPath;
                        }
                    }
                }
            }
            base.OnCellFormatting(e);
        }

        private Image GetCellImage(string columnName, int rowIndex, object value)
        {
            switch (columnName)
            {
                case COL_PLAY_STATUS:
                    {
                        // The row of the playing occurrence shows _playStatus in place of its
                        // stored status. For example, a stored NotFound row that is currently
                        // playing shows the Play icon.
                        PlayStatus status = (value is PlayStatus) ? (PlayStatus)value : PlayStatus.Min;
                        if (_playSongId != null && _playStatus != PlayStatus.Min && IsPlaybackRow(rowIndex))
                        {
                            status = _playStatus;
                        }
                        switch (status)
                        {
                            case PlayStatus.Play: return _playStateIconPlay;
                            case PlayStatus.Pause: return _playStateIconPause;
                            case PlayStatus.NotFound: return _playStateIconNotFound;
                            case PlayStatus.CantPlay: return _playStateIconCantPlay;
                            default: return _playStateIconDefault;
                        }
                    }
                case COL_ANALYZE_STATUS:
                    {
                        AnalzeStatus status = (value is AnalzeStatus) ? (AnalzeStatus)value : AnalzeStatus.NotYet;
                        switch (status)
                        {
                            case AnalzeStatus.Analyzed:
                                {
                                    Image category = null;
                                    // Analysed songs show the category picture that
                                    // GetSongCategotyImage returns for _SOM_X. The generic
                                    // analysed icon is used when there is no function, no _SOM_X
                                    // or no picture.
                                    object somX = GetField(GetRowView(rowIndex), "_SOM_X");
                                    if (GetSongCategotyImage != null && somX != null)
                                    {
                                        category = GetSongCategotyImage(Convert.ToInt32(somX));
                                    }
                                    return (category != null) ? category : _analyzeStateIconAnalyzed;
                                }
                            case AnalzeStatus.Failure: return _analyzeStateIconFailure;
                            // Analyzing comes only from the in-progress override. OnCellPainting
                            // draws a progress bar under this icon for the same song.
                            case AnalzeStatus.Analyzing: return _analyzeStateIconSemiAnalyzed;
                            default: return _analyzeStateIconNotYet;
                        }
                    }
                case COL_ALBUM_ART_STATUS:
                    // The transparent picture keeps cells without art blank rather than empty of
                    // any image.
                    return (value is bool && (bool)value) ? CommonImageResource.icon_jacket : CommonImageResource.transparent16x16;
                case COL_TRACK_LOOKUP_STATUS:
                    {
                        int status = (value is int) ? (int)value : (int)AmgTrackStatus.NOT_YET;
                        // Not yet looked up, or no resource found, shows kyoku_no. A looked-up row
                        // without _AMG_TRK_ID shows kyoku_mis, and any other row shows a
                        // transparent image.
                        if (status == (int)AmgTrackStatus.NOT_YET || status == (int)AmgTrackStatus.URI_NOT_FOUND)
                        {
                            return CommonImageResource.kyoku_no;
                        }
                        string trackId = Convert.ToString(GetField(GetRowView(rowIndex), "_AMG_TRK_ID"));
                        return string.IsNullOrEmpty(trackId) ? CommonImageResource.kyoku_mis : CommonImageResource.transparent16x16;
                    }
                default:
                    // Star column. Ratings outside 0..5 are clamped by GetStarImage.
                    return GetStarImage((value is int) ? (int)value : 0);
            }
        }

        /// <summary>
        /// 評価の数だけ星を並べた画像（評価ごとに作って使い回す）
        /// </summary>
        private Image GetStarImage(int rating)
        {
            // A rating of 7 draws five stars and -1 draws none. The clamped value also indexes the
            // six-slot cache.
            rating = Math.Max(0, Math.Min(STAR_COUNT, rating));
            if (_starImages == null)
            {
                _starImages = new Image[STAR_COUNT + 1];
            }
            if (_starImages[rating] == null)
            {
                Size starSize = new Size(STAR_SIZE, STAR_SIZE);
                // Each strip is five stars wide, 80 x 16 px, whatever the rating. A two-star image
                // is therefore centred like a five-star one, and click positions line up with the
                // drawn stars.
                Bitmap bitmap = new Bitmap(starSize.Width * STAR_COUNT, starSize.Height);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    for (int i = 0; i < rating; i++)
                    {
                        Rectangle rc = new Rectangle(i * starSize.Width, 0, starSize.Width, starSize.Height);
                        if (_startImage != null)
                        {
                            g.DrawImage(_startImage, rc);
                        }
                        else
                        {
                            // Without StartImage, a gold disc inset 3 px on each side is drawn for
                            // each star.
                            g.FillEllipse(Brushes.Gold, Rectangle.Inflate(rc, -3, -3));
                        }
                    }
                }
                // Cached, so each rating is drawn only once until StartImage changes.
                _starImages[rating] = bitmap;
            }
            return _starImages[rating];
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            // The base call first lets CellPainting subscribers handle the cell, and a handled
            // cell is left to them.
            base.OnCellPainting(e);
            if (e.Handled || e.RowIndex < 0 || e.ColumnIndex < 0 || _analyzingSongId == null)
            {
                return;
            }
            if (this.Columns[e.ColumnIndex].Name != COL_ANALYZE_STATUS || GetSongId(e.RowIndex) != _analyzingSongId)
            {
                return;
            }
            // 解析中の曲は解析状態アイコンの下に進捗バーを描く
            e.Paint(e.ClipBounds, DataGridViewPaintParts.All & ~DataGridViewPaintParts.Focus);
            // The bar is 3 px high, its top 5 px above the cell's bottom edge, inset 3 px on the
            // left and 4 px on the right. A 50 px cell gives a 43 px track.
            Rectangle bar = new Rectangle(e.CellBounds.X + 3, e.CellBounds.Bottom - 5, e.CellBounds.Width - 7, 3);
            if (bar.Width > 0)
            {
                e.Graphics.FillRectangle(Brushes.LightGray, bar);
                // Filled width is track width × percentage / 100 in integer arithmetic, with the
                // percentage clamped to 0..100. A 43 px track at 60% gives 2580 / 100 = 25 px.
                bar.Width = bar.Width * Math.Max(0, Math.Min(100, _analyzingPercentage)) / 100;
                e.Graphics.FillRectangle(Brushes.SteelBlue, bar);
            }
            // Handled stops the grid from painting the cell again over the bar.
            e.Handled = true;
        }
        #endregion

        #region 解析状態

        /// <summary>
        /// 解析中の曲と進捗率（0～100）を設定する。100 を超える値は解析中の表示を消す。
        /// </summary>
        public void SetAnalyzingStatus(string songId, int percentage)
        {
            // A value over 100 ends the display when nothing is analysing, when the finishing id
            // matches, or when no id is given. For example, ("A", 101) while "B" is analysing
            // keeps "B".
            if (percentage > 100)
            {
                if (_analyzingSongId == null || _analyzingSongId == songId || string.IsNullOrEmpty(songId))
                {
                    _analyzingSongId = null;
                }
            }
            else if (!string.IsNullOrEmpty(songId))
            {
                // Any percentage up to 100, even a negative one, makes this song the analysing
                // one. Painting clamps the stored value. An empty id changes nothing.
                _analyzingSongId = songId;
                _analyzingPercentage = percentage;
            }
            // Only the analysis column is repainted, both for progress and for the end.
            InvalidateColumnByName(COL_ANALYZE_STATUS);
        }

        /// <summary>
        /// 選択中の先頭行の解析状態
        /// </summary>
        public AnalzeStatus GetSelectedRowAnalizeStatus()
        {
            List<int> selected = GetSelectedRowIndexes();
            if (selected.Count == 0)
            {
                // No selection reads as NotYet.
                return AnalzeStatus.NotYet;
            }
            // Goes through GetImageColumnValue so the in-progress override applies. A song being
            // analysed reports Analyzing even when _SOM_STAT says otherwise.
            return (AnalzeStatus)GetImageColumnValue(COL_ANALYZE_STATUS, GetRowView(selected[0]));
        }

        /// <summary>
        /// 解析を依頼できる選択曲の SONG_ID。1曲だけ選ばれ、解析中でない時以外は null。
        /// </summary>
        public string GetSelectedSongIdForAnalyzeRequest()
        {
            // Zero or several selected rows give null.
            List<int> selected = GetSelectedRowIndexes();
            if (selected.Count != 1)
            {
                return null;
            }
            // Video lists never offer a song for analysis.
            if (_displayMode == DISPLAY_MODE.LIBRARY_ALLVIDEOS || _displayMode == DISPLAY_MODE.TARGET_ALLVIDEOS)
            {
                return null;
            }
            // A song already being analysed cannot be requested again.
            if (GetSelectedRowAnalizeStatus() == AnalzeStatus.Analyzing)
            {
                return null;
            }
            return GetSongId(selected[0]);
        }
        #endregion

        #region 選択行

        private List<int> GetSelectedRowIndexes()
        {
            List<int> indexes = new List<int>();
            foreach (DataGridViewRow row in this.SelectedRows)
            {
                if (row.Index >= 0)
                {
                    indexes.Add(row.Index);
                }
            }
            // SelectedRows is not in row order. Sorting puts the topmost row first, so selecting
            // rows 8 then 3 gives [3, 8].
            indexes.Sort();
            return indexes;
        }

        /// <summary>
        /// 表示中の全行の SONG_ID（表示順）
        /// </summary>
        public string[] GetSongIds()
        {
            List<string> ids = new List<string>();
            // Iterates grid rows rather than view rows. Rows past the view's end or without a
            // SONG_ID yield no id, so the array can be shorter than RowCount.
            int count = this.RowCount;
            for (int i = 0; i < count; i++)
            {
                string songId = GetSongId(i);
                if (songId != null)
                {
                    ids.Add(songId);
                }
            }
            return ids.ToArray();
        }

        /// <summary>
        /// 選択中の行の SONG_ID（表示順）
        /// </summary>
        public List<string> GetSelectedRowList()
        {
            List<string> ids = new List<string>();
            foreach (int index in GetSelectedRowIndexes())
            {
                // Rows without a SONG_ID are left out, so the list can be shorter than the
                // selection.
                string songId = GetSongId(index);
                if (songId != null)
                {
                    ids.Add(songId);
                }
            }
            return ids;
        }

        /// <summary>
        /// 選択中の行（表示順）
        /// </summary>
        public List<DataGridViewRow> GetSelectedRowsByIndexSort()
        {
            List<DataGridViewRow> rows = new List<DataGridViewRow>();
            foreach (int index in GetSelectedRowIndexes())
            {
                rows.Add(this.Rows[index]);
            }
            return rows;
        }

        /// <summary>
        /// 選択中の先頭行の位置（選択がなければ -1）
        /// </summary>
        public int GetStartSeletedRowIndex()
        {
            List<int> selected = GetSelectedRowIndexes();
            return (selected.Count > 0) ? selected[0] : -1;
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            // 行の作り直し中は選択の変化を記録も通知もしない
            if (_selectionLockCount > 0)
            {
                return;
            }
            // Every unlocked change records the new selection, so a later rollback restores the
            // latest selection the user made.
            SaveSelection();
            base.OnSelectionChanged(e);
        }

        private void SaveSelection()
        {
            List<string> keys = new List<string>();
            foreach (int index in GetSelectedRowIndexes())
            {
                string songId = GetSongId(index);
                if (songId != null)
                {
                    // The key includes LISTSONG_ID, so a song listed twice is restored at the
                    // exact occurrence that was selected.
                    keys.Add(MakeKey(songId, GetListSongId(index)));
                }
            }
            _savedSelection = keys;
        }

        /// <summary>
        /// 選択の記録と SelectionChanged の通知を止める（入れ子にできる）
        /// </summary>
        public void LockRowSelectionChangingState()
        {
            // Nesting works by counting. Two locks need two unlocks before changes are recorded
            // again.
            _selectionLockCount++;
        }

        /// <summary>
        /// LockRowSelectionChangingState を1回分解除する
        /// </summary>
        public void UnlockRowSelectionChangingState()
        {
            // Extra unlocks stop at zero instead of going negative.
            if (_selectionLockCount > 0)
            {
                _selectionLockCount--;
            }
        }

        /// <summary>
        /// 記録しておいた選択（曲）を現在の行に選び直す
        /// </summary>
        public void RollbackRowSelectionChangingState()
        {
            // Works on a copy and writes it back at the end. The saved keys, including those of
            // songs not listed now, therefore survive whatever selection changes happen meanwhile.
            List<string> saved = new List<string>(_savedSelection);
            // The lock keeps CurrentCell, ClearSelection and the row selections below from
            // overwriting the saved list or raising SelectionChanged.
            _selectionLockCount++;
            try
            {
                List<int> indexes = new List<int>();
                foreach (string key in saved)
                {
                    int index;
                    // Keys of songs that are no longer listed are skipped. The index check guards
                    // against tables built for more rows than RowCount.
                    if (_rowIndexByKey.TryGetValue(key, out index) && index < this.RowCount)
                    {
                        indexes.Add(index);
                    }
                }
                if (indexes.Count > 0)
                {
                    indexes.Sort();
                    DataGridViewColumn firstColumn = this.Columns.GetFirstColumn(DataGridViewElementStates.Visible);
                    if (firstColumn != null)
                    {
                        // The current cell moves to the topmost restored row, which also scrolls
                        // that row into view. The selection is then rebuilt from scratch.
                        this.CurrentCell = this.Rows[indexes[0]].Cells[firstColumn.Index];
                    }
                }
                // If no saved key matches, the grid ends with nothing selected.
                this.ClearSelection();
                foreach (int index in indexes)
                {
                    this.Rows[index].Selected = true;
                }
            }
            finally
            {
                _selectionLockCount--;
            }
            _savedSelection = saved;
        }

        /// <summary>
        /// 記録しておいた選択から曲を除く（削除する曲を選び直さないようにする）
        /// </summary>
        public void RemoveCurrentGridSelectionFromSaveList(string songId, int listSongId)
        {
            // Removes only this exact occurrence. Other rows of the same song stay saved.
            _savedSelection.Remove(MakeKey(songId, listSongId));
        }
        #endregion

        #region 再生中の曲

        private bool IsPlaybackRow(int rowIndex)
        {
            // Both ids must match, so only the playing occurrence is marked.
            return GetSongId(rowIndex) == _playSongId && GetListSongId(rowIndex) == _playListSongId;
        }

        /// <summary>
        /// 曲の行の位置を返す（見つからなければ -1）。
        /// matchListSongId が false の時は LISTSONG_ID が違っても同じ曲の最初の行を返す。
        /// </summary>
        public int GetRowIndexBySongId(uint targetId, string songId, int listSongId, bool matchListSongId)
        {
            // A song from a target other than the one shown is never found.
            if (songId == null || targetId != _nowTargetId)
            {
                return -1;
            }
            int index;
            // The exact occurrence is tried first. If song X is listed with LISTSONG_ID 4 and 9,
            // asking for 9 returns that row. If 9 is gone and matchListSongId is false, the first
            // row of X is returned.
            if (_rowIndexByKey.TryGetValue(MakeKey(songId, listSongId), out index) && index < this.RowCount)
            {
                return index;
            }
            if (!matchListSongId && _rowIndexBySongId.TryGetValue(songId, out index) && index < this.RowCount)
            {
                return index;
            }
            return -1;
        }

        /// <summary>
        /// 再生中の曲の行に再生状態アイコンを表示する
        /// </summary>
        public void SetPlayBackStatus(uint targetId, string songId, int listSongId, int rowIndex, PlayStatus status)
        {
            // Stores only the ids and the status. The icon is chosen for each row while it is
            // formatted, so it follows the song through sorting and refreshing.
            _playSongId = songId;
            _playListSongId = listSongId;
            _playStatus = status;
            InvalidateColumnByName(COL_PLAY_STATUS);
        }

        /// <summary>
        /// 再生状態アイコンの表示を消す
        /// </summary>
        public void ClearPlayBackStatus()
        {
            _playSongId = null;
            _playListSongId = 0;
            _playStatus = PlayStatus.Min;
            InvalidateColumnByName(COL_PLAY_STATUS);
        }

        /// <summary>
        /// 再生を始める行（現在行が選ばれていればその行、なければ選択中の先頭行、選択がなければ -1）
        /// </summary>
        public int GetPlayBackSongRowIndex()
        {
            // The current cell's row wins when it is selected. With rows 2 to 6 selected and the
            // cursor on row 4, playback starts at 4.
            if (this.CurrentCell != null && this.CurrentCell.RowIndex >= 0 && this.Rows[this.CurrentCell.RowIndex].Selected)
            {
                return this.CurrentCell.RowIndex;
            }
            return GetStartSeletedRowIndex();
        }

        private bool IsPlayableRow(int rowIndex)
        {
            // A row without PLAY_STATUS counts as Min, so it is playable.
            PlayStatus status = (PlayStatus)GetIntField(GetRowView(rowIndex), "PLAY_STATUS", (int)PlayStatus.Min);
            return status != PlayStatus.NotFound && status != PlayStatus.CantPlay;
        }

        /// <summary>
        /// 再生中の曲の次の再生できる行（なければ -1）。再生中の曲が一覧にない時は元の位置から探す。
        /// </summary>
        public int GetNextPlaybackSongRowIndex(uint targetId, string songId, int listSongId, int rowIndex)
        {
            int current = GetRowIndexBySongId(targetId, songId, listSongId, true);
            // The search starts after the playing song's row. If that song is no longer listed, it
            // starts at rowIndex itself, so the row now at the old position can be chosen.
            int index = (current >= 0) ? current + 1 : rowIndex;
            // Steps forward past NotFound and CantPlay rows. Reaching the end gives -1, without
            // wrapping.
            for (; 0 <= index && index < this.RowCount; index++)
            {
                if (IsPlayableRow(index))
                {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// 再生中の曲の前の再生できる行（なければ -1）
        /// </summary>
        public int GetPreviousPlaybackSongRowIndex(uint targetId, string songId, int listSongId, int rowIndex)
        {
            int current = GetRowIndexBySongId(targetId, songId, listSongId, true);
            // Starts one row above the playing song, or above rowIndex, and stops at row 0 without
            // wrapping.
            int index = ((current >= 0) ? current : rowIndex) - 1;
            for (; 0 <= index && index < this.RowCount; index--)
            {
                if (IsPlayableRow(index))
                {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// 再生中の曲の行を選んで表示する。行が見つかれば true。
        /// </summary>
        public bool ShowPlaybackSong(uint targetId, string songId, int listSongId, int rowIndex)
        {
            // Uses the loose match, so if the exact occurrence is gone, the first row of the same
            // song is shown.
            int index = GetRowIndexBySongId(targetId, songId, listSongId, false);
            if (index < 0)
            {
                return false;
            }
            DataGridViewColumn firstColumn = this.Columns.GetFirstColumn(DataGridViewElementStates.Visible);
            if (firstColumn != null)
            {
                this.CurrentCell = this.Rows[index].Cells[firstColumn.Index];
            }
            this.ClearSelection();
            this.Rows[index].Selected = true;
            // Scrolls only when the row is off screen, and then puts it at the top.
            if (!this.Rows[index].Displayed)
            {
                this.FirstDisplayedScrollingRowIndex = index;
            }
            return true;
        }
        #endregion

        #region ソート

        /// <summary>ソートしている列（ソートしていなければ null）</summary>
        [Browsable(false)]
        public new DataGridViewColumn SortedColumn
        {
            get { return _sortedColumn; }
        }

        /// <summary>ソートの向き</summary>
        [Browsable(false)]
        public new SortOrder SortOrder
        {
            get { return _sortOrder; }
        }

        /// <summary>
        /// ソートしている列の名前と向き（1:昇順 2:降順）を返す。ソートしていれば true。
        /// </summary>
        public new bool GetSortedColumn(ref string sortColumnName, ref int sortOrder)
        {
            if (_sortedColumn == null)
            {
                return false;
            }
            sortColumnName = _sortedColumn.Name;
            // Ascending gives 1, Descending gives 2 and None gives 0. A stored column with order
            // None makes the method return false.
            sortOrder = (_sortOrder == SortOrder.Ascending) ? 1 : (_sortOrder == SortOrder.Descending) ? 2 : 0;
            return sortOrder != 0;
        }

        private string GetSortField(DataGridViewColumn column)
        {
            string field;
            if (!ImageColumnFields.TryGetValue(column.Name, out field))
            {
                field = string.IsNullOrEmpty(column.DataPropertyName) ? column.Name : column.DataPropertyName;
            }
            // Lookup status sorts on _AMG_TRK_STS_SORT. If the table lacks that column, the column
            // cannot be sorted.
            if (field == "_AMG_TRK_STS")
            {
                field = "_AMG_TRK_STS_SORT";
            }
            DataView view = GetDataView();
            // Null means the table has no such field, and Sort then does nothing.
            return (view != null && view.Table.Columns.Contains(field)) ? field : null;
        }

        /// <summary>
        /// 列の値で行を並べ替える（DataSource の並び順を変える）。選択中の曲は並べ替え後も選ばれたままになる。
        /// </summary>
        public new void Sort(DataGridViewColumn dataGridViewColumn, ListSortDirection direction)
        {
            DataView view = GetDataView();
            string field = (dataGridViewColumn != null) ? GetSortField(dataGridViewColumn) : null;
            if (view == null || field == null)
            {
                return;
            }
            // Locked so the selection changes caused by reordering do not overwrite the saved
            // selection. The rollback below reselects the saved songs at their new positions.
            LockRowSelectionChangingState();
            try
            {
                // The field name is bracketed in the sort expression, for example "[USER_RATING]
                // DESC".
                view.Sort = string.Format("[{0}] {1}", field, direction == ListSortDirection.Ascending ? "ASC" : "DESC");
                _sortedColumn = dataGridViewColumn;
                _sortOrder = (direction == ListSortDirection.Ascending) ? SortOrder.Ascending : SortOrder.Descending;
                // Order matters: the tables must reflect the new order before the rollback looks
                // up positions.
                UpdateRowIndexDictionary();
                RollbackRowSelectionChangingState();
            }
            finally
            {
                UnlockRowSelectionChangingState();
            }
            // Virtual rows do not change when the view reorders, so a full repaint is needed to
            // show the new order.
            Invalidate();
            if (OnColumnSorted != null)
            {
                OnColumnSorted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 保存しておいたソート（列名、0:なし 1:昇順 2:降順）を適用する。列がなければソートを解除する。
        /// </summary>
        public void SetSortedColumn(string columnName, int sortOrder)
        {
            foreach (DataGridViewColumn c in this.Columns)
            {
                // Every sort glyph is cleared first, and only the restored column gets one back.
                // Sort itself sets no glyph.
                c.HeaderCell.SortGlyphDirection = SortOrder.None;
            }
            DataGridViewColumn column = string.IsNullOrEmpty(columnName) ? null : this.Columns[columnName];
            // An unknown column, or any order other than 1 or 2, removes the sort. ("TITLE", 0)
            // and a column that no longer exists both end here.
            if (column == null || (sortOrder != 1 && sortOrder != 2))
            {
                DataView view = GetDataView();
                // The view's sort is reset only when this grid had applied one.
                if (view != null && _sortedColumn != null)
                {
                    view.Sort = string.Empty;
                    UpdateRowIndexDictionary();
                }
                _sortedColumn = null;
                _sortOrder = SortOrder.None;
                return;
            }
            column.HeaderCell.SortGlyphDirection = (sortOrder == 1) ? SortOrder.Ascending : SortOrder.Descending;
            Sort(column, (sortOrder == 1) ? ListSortDirection.Ascending : ListSortDirection.Descending);
        }
        #endregion

        #region マウス操作

        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnColumnHeaderMouseClick(e);
            // 列ヘッダの右クリックで表示項目のメニューを出す（Mono は列ヘッダで CellMouseClick を起こさない）
            if (e.Button == MouseButtons.Right && _displayItemContextMenu != null)
            {
                _displayItemContextMenu.Show(Control.MousePosition);
            }
            // A left click on the play-status header is reported through
            // PlayStateColumnHeaderClick, and no sort happens here.
            if (e.Button == MouseButtons.Left && e.ColumnIndex >= 0 && this.Columns[e.ColumnIndex].Name == COL_PLAY_STATUS)
            {
                if (PlayStateColumnHeaderClick != null)
                {
                    PlayStateColumnHeaderClick(this, EventArgs.Empty);
                }
            }
        }

        protected override void OnCellMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnCellMouseClick(e);
            if (e.RowIndex < 0)
            {
                return;
            }
            if (e.Button == MouseButtons.Left && e.ColumnIndex >= 0 && this.Columns[e.ColumnIndex].Name == COL_STAR)
            {
                int starWidth = STAR_SIZE;
                // 星の画像は列の中央に描かれる
                int starLeft = (this.Columns[e.ColumnIndex].Width - starWidth * STAR_COUNT) / 2;
                // e.X is relative to the cell. In a 90 px column the 80 px strip starts at 5, so a
                // click at X = 40 gives (40 - 5) / 16 + 1 = 3 stars. Clicks left of the strip give
                // 1, and clicks right of it give at most 5.
                SetRating(e.RowIndex, Math.Min(STAR_COUNT, Math.Max(0, e.X - starLeft) / starWidth + 1));
            }
        }

        /// <summary>
        /// 行の曲の評価を MasterDataBase と表示中の行に書き込む
        /// </summary>
        private void SetRating(int rowIndex, int rating)
        {
            DataRowView row = GetRowView(rowIndex);
            string songId = GetField(row, "SONG_ID") as string;
            // Nothing is written when there is no database or no song id, or when the rating is
            // unchanged, so clicking the current rating does nothing.
            if (_masterDataBase == null || songId == null || GetIntField(row, "USER_RATING", 0) == rating)
            {
                return;
            }
            ISongInfo songInfo = new SongInfo();
            songInfo.USER_RATING = rating;
            // The database is written first with an ISongInfo whose only masked field is
            // USER_RATING. The view row follows.
            _masterDataBase.UpdateSongs(_nowTargetId, new List<string> { songId }, UpdateSongsMask.USER_RATING, songInfo);
            // BeginEdit and EndEdit commit the new value to the DataRow at once, so the cell reads
            // it on repaint.
            row.BeginEdit();
            row["USER_RATING"] = rating;
            row.EndEdit();
            InvalidateColumnByName(COL_STAR);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Each press starts from a clean drag state, and an unreleased deferred press is
            // dropped.
            _dragBox = Rectangle.Empty;
            _deferredMouseDown = null;
            HitTestInfo hit = this.HitTest(e.X, e.Y);
            if (e.Button == MouseButtons.Left && hit.Type == DataGridViewHitTestType.Cell && hit.RowIndex >= 0)
            {
                Size dragSize = SystemInformation.DragSize;
                // The drag box is the system drag size centred on the press. With a 4 x 4 size and
                // a press at (100, 50), it spans 98 to 102 and 48 to 52.
                _dragBox = new Rectangle(e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2, dragSize.Width, dragSize.Height);
                // 選択済みの行を押した時は、複数行のままドラッグできるよう選択の変更をボタンを離すまで遅らせる
                if (this.Rows[hit.RowIndex].Selected && Control.ModifierKeys == Keys.None
                    && this.Columns[hit.ColumnIndex].Name != COL_STAR)
                {
                    _deferredMouseDown = e;
                    // The base handler is skipped, so focus is taken here. OnMouseUp replays the
                    // press if no drag starts.
                    this.Focus();
                    return;
                }
            }
            // 選択済みの行の右クリックは、.NET と同じく CellMouseDown だけを起こして複数行の選択のままメニューを出す
            // （Mono の DataGridView は押した行だけを選択し直す）
            if (e.Button == MouseButtons.Right && hit.Type == DataGridViewHitTestType.Cell && hit.RowIndex >= 0
                && this.Rows[hit.RowIndex].Selected)
            {
                Rectangle rc = this.GetCellDisplayRectangle(hit.ColumnIndex, hit.RowIndex, false);
                // Coordinates are made cell-relative before CellMouseDown is raised. The base
                // handler is skipped, so the selection stays.
                OnCellMouseDown(new DataGridViewCellMouseEventArgs(hit.ColumnIndex, hit.RowIndex, e.X - rc.X, e.Y - rc.Y, e));
                return;
            }
            base.OnMouseDown(e);
        }

        protected override void WndProc(ref Message m)
        {
            // 列ヘッダの右クリックでは表示項目のメニューだけを出す（Mono は列ヘッダで CellMouseDown を起こさないので、
            // 曲のメニューを取り消す MainFrameForm の処理が動かない）
            if (m.Msg == WM_CONTEXTMENU)
            {
                // lParam packs screen x in the low 16 bits and y in the high 16. The short cast
                // and the signed shift keep negative coordinates from screens left of or above the
                // primary one.
                Point pt = this.PointToClient(new Point((short)m.LParam.ToInt32(), m.LParam.ToInt32() >> 16));
                if (this.HitTest(pt.X, pt.Y).Type == DataGridViewHitTestType.ColumnHeader)
                {
                    // Returning without base processing stops the grid's own context menu from
                    // opening over the header.
                    return;
                }
            }
            base.WndProc(ref m);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // A drag starts only when the pointer leaves the box with the left button held. The
            // deferred press is dropped so that release does not reselect a single row.
            if (_dragBox != Rectangle.Empty && (e.Button & MouseButtons.Left) != 0 && !_dragBox.Contains(e.Location))
            {
                _dragBox = Rectangle.Empty;
                _deferredMouseDown = null;
                StartDragSelectedSongs();
                return;
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _dragBox = Rectangle.Empty;
            if (_deferredMouseDown != null)
            {
                MouseEventArgs down = _deferredMouseDown;
                _deferredMouseDown = null;
                // Replaying the held press on release gives the normal click result. Clicking one
                // of three selected rows without dragging leaves just that row selected.
                base.OnMouseDown(down);
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// 選択中の曲（SONG_ID、ターゲットID、動画か）をドラッグする
        /// </summary>
        private void StartDragSelectedSongs()
        {
            List<string> songIds = GetSelectedRowList();
            if (songIds.Count == 0)
            {
                return;
            }
            DataObject data = new DataObject();
            // SONG_IDs are stored in row order, together with the shown target id and whether a
            // video list is shown.
            data.SetData(DragDropDataFormats.SongID, songIds.ToArray());
            data.SetData(DragDropDataFormats.TargetId, _nowTargetId);
            data.SetData(DragDropDataFormats.IsVideo,
                _displayMode == DISPLAY_MODE.LIBRARY_ALLVIDEOS || _displayMode == DISPLAY_MODE.TARGET_ALLVIDEOS);
            // DoDragDrop blocks until the drop or a cancel. Throughout that time
            // _isDraggingFromThis marks the drag as internal for the DragOver and file-drop
            // checks.
            _isDraggingFromThis = true;
            _dragData = data;
            try
            {
                this.DoDragDrop(data, DragDropEffects.Copy | DragDropEffects.Move);
            }
            finally
            {
                _isDraggingFromThis = false;
                // Cleared even if the drag throws. _dragData stays set, so a drop that arrives
                // after DoDragDrop returns is still recognised.
                _dropRowIndex = -1;
            }
        }
        #endregion

        #region ドラッグ＆ドロップ

        /// <summary>
        /// 曲をドロップする行の位置（最後の行の後ろは RowCount）
        /// </summary>
        [Browsable(false)]
        public int DropRowIndex
        {
            get { return _dropRowIndex; }
        }

        /// <summary>
        /// エクスプローラからのファイルのドロップを受け付けるか（ライブラリ表示中だけ）
        /// </summary>
        public bool IsAcceptedDragDropFromExplore(DragEventArgs e)
        {
            // Files dragged out of this grid are not taken back in, and only FileDrop data counts.
            if (_isDraggingFromThis || e == null || e.Data == null || !e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                return false;
            }
            // Only library views accept files. Every target view returns false.
            return _displayMode == DISPLAY_MODE.LIBRARY_ALLSONGS
                || _displayMode == DISPLAY_MODE.LIBRARY_ALLVIDEOS
                || _displayMode == DISPLAY_MODE.LIBRARY_PLAYLIST;
        }

        /// <summary>
        /// この一覧からドラッグした曲を、表示中のプレイリスト内で移動できるか。
        /// 受け付ける時は DropRowIndex にドロップ位置を設定する。
        /// </summary>
        public bool IsAcceptedDragDropForPlaylistNumberChange(DragEventArgs e)
        {
            // この一覧が渡したデータのドロップか（Mono では DoDragDrop が戻った後にドロップが届くことがある）
            if (e == null || e.Data == null || e.Data != _dragData || !e.Data.GetDataPresent(DragDropDataFormats.SongID))
            {
                return false;
            }
            // Reordering needs a manual target playlist with artist and album both set to all, no
            // search text and no column sort.
            if (_displayMode != DISPLAY_MODE.TARGET_PLAYLIST || this.IsAutoPlaylist || !this.IsSelectedAllAtristAndAlbbum
                || this.IsSerchText || _sortedColumn != null)
            {
                return false;
            }
            // Drag coordinates are screen-based, hence PointToClient.
            Point pt = this.PointToClient(new Point(e.X, e.Y));
            HitTestInfo hit = this.HitTest(pt.X, pt.Y);
            if (hit.RowIndex >= 0)
            {
                Rectangle rc = this.GetRowDisplayRectangle(hit.RowIndex, false);
                // The lower half of a row inserts after it. On row 5 with a 20 px height, offsets
                // 10 to 19 give 6 and offsets 0 to 9 give 5. Any point outside the rows, including
                // the header, gives RowCount.
                _dropRowIndex = (pt.Y >= rc.Top + rc.Height / 2) ? hit.RowIndex + 1 : hit.RowIndex;
            }
            else
            {
                _dropRowIndex = this.RowCount;
            }
            return true;
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            if (IsAcceptedDragDropForPlaylistNumberChange(drgevent))
            {
                // Move is shown only for in-list reordering. Other drags keep the effect the base
                // handlers set.
                drgevent.Effect = DragDropEffects.Move;
            }
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
            if (IsAcceptedDragDropForPlaylistNumberChange(drgevent))
            {
                drgevent.Effect = DragDropEffects.Move;
            }
            else if (_isDraggingFromThis)
            {
                // A drag from this grid that cannot be reordered here shows no-drop.
                drgevent.Effect = DragDropEffects.None;
            }
        }
        #endregion

        private void InvalidateColumnByName(string name)
        {
            // The column indexer returns null for an unknown name, so a column that was never
            // added is ignored.
            DataGridViewColumn column = this.Columns[name];
            if (column != null)
            {
                this.InvalidateColumn(column.Index);
            }
        }
    }
}
