/*
 * Shows tag data in a DataGridView as two-line cells, with the current value above and a looked-up
 * value below, plus an icon for each value's state. A check box stays read-only until lookup data
 * arrives with isChecked. A caller adds columns through AddColumn under the names in
 * AmgDataReplaceColumnName, then adds rows with AddRow. AddRow, SetLookupData and LookupDataClear
 * walk the grid's columns and switch on their names, so a text-field name on a column not built as
 * Text fails the cell cast. Icon images and lookup-state text are taken from this grid's
 * properties and delegates at paint and formatting time.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
	/// <summary>
	/// IxdavoAmgReplaceDataGridView の概要の説明です。
	/// </summary>
	public class IxdavoAmgReplaceDataGridView : IxdavoBasicDataGridView
	{
		/// <summary>ルックアップ状態から状態文字列を取得する処理</summary>
		public GetLookupStateStringDelegate GetLookupStateStringMethod;

		/// <summary>値が取得できた場合に表示するアイコン</summary>
		private System.Drawing.Image _imageEqual = null;

		/// <summary>新しく取得した値を利用可能なアイコン</summary>
		private System.Drawing.Image _imageCanChange = null;

		/// <summary>新しく取得した値を利用しないアイコン</summary>
		private System.Drawing.Image _imageCannotChange = null;

		/// <summary>AMGとの値が違うフラグ</summary>
		private AmgReplaceDataFlags _amgReplaceDataFlags;

		/// <summary>デザイナーで使用する部品のコレクション</summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>現在の情報のパディング処理用</summary>
		private string _paddingSpaceNow = "  ";

		/// <summary>新しい情報のパディング処理用</summary>
		private string _paddingSpaceNew = "       ";

		/// <summary>
		/// The grid only works when the columns are added through AddColumn under the names in
		/// AmgDataReplaceColumnName. AddRow and SetLookupData find cells by those names and cast
		/// the tag columns to IxdavoAmgDataGridViewTextBlockCell. Setup must run before rows are
		/// added, or the padding keeps its default widths.
		/// </summary>
		public IxdavoAmgReplaceDataGridView()
		{
			// この呼び出しは、Windows.Forms フォーム デザイナで必要です。
			InitializeComponent();
		}

		/// <summary>
		/// 使用するコントロールのハンドルを指定して情報を設定する。
		/// </summary>
		/// <param name="paretHandle">情報を取得して設定したいコントロールのHandle</param>
		public void Setup(System.IntPtr paretHandle)
		{
			// スペース一つ分の文字幅を取得
			float xe = this.GetSpaceCharacterWidth(paretHandle);

			// パディング用の空白文字列を計算して設定
			this.SetupSpaceString(xe);
		}

		/// <summary>
		/// データグリッドビューに情報を表示するための列情報を追加する
		/// </summary>
		/// <param name="columnName">列の識別名</param>
		/// <param name="headerText">ヘッダーに表示する文字列</param>
		/// <param name="width">列の初期幅</param>
		/// <param name="minWidth">列を保持できる最少の幅、2以下なら未設定扱い、初期値の方が大きい場合は最少の方が無効</param>
		/// <param name="type">列情報の種別</param>
		/// <returns>登録した列のIndex</returns>
		public int AddColumn(string columnName, string headerText, int width, int minWidth, AmgDataReplaceColumnType type)
		{
			// 送り値の初期化
			int result = -1;
				
			// 列用のcellを種別によって作成し、設定を更新
			System.Windows.Forms.DataGridViewColumn addColumn = null;
			// The type decides the kind of column. SongID gives a hidden text column, CheckBox a
			// check box column of fixed width, State a read-only text column, and Text a read-only
			// two-line column wired to GetReplaceIconImage.
			switch (type)
			{
				case AmgDataReplaceColumnType.SongID:
					addColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
					addColumn.Visible = false;
					break;
					
				case AmgDataReplaceColumnType.CheckBox:
					addColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
					addColumn.Resizable = DataGridViewTriState.False;
					break;

				case AmgDataReplaceColumnType.State:
					addColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
					addColumn.ReadOnly = true;
					break;

				case AmgDataReplaceColumnType.Text:
					addColumn = new IxdavoAmgDataGridViwTextBlock(this.GetReplaceIconImage);
					addColumn.ReadOnly = true;
					break;

				// Any other type leaves addColumn null, so nothing is added and the method returns
				// -1.
				default:
					break;
			}


			// 列を作成している場合は名前の情報を設定して表示する、
			if (addColumn != null)
			{
				addColumn.Name = columnName;
				addColumn.HeaderText = headerText;
				addColumn.Width = width;
				// A minimum of 2 or less keeps the column's own minimum, which is 50 for Text
				// columns.
				if (minWidth > 2) addColumn.MinimumWidth = minWidth;
				addColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				// Columns.Add returns the new column's index. The Name set above is what the row
				// methods later match against.
				result = this.Columns.Add(addColumn);
			}

			return result;
		}

		/// <summary>
		/// データグリッドビューに情報を表示するためのデータを追加する
		/// ルックアップの状態は「検索前」として追加を行う
		/// </summary>
		/// <param name="songId">検索用のID</param>
		/// <param name="songName">表示用の曲情報</param>
		/// <param name="albumName">表示用のアルバム情報</param>
		/// <param name="artistName">表示用のアーティスト情報</param>
		/// <param name="genreName">表示用のジャンル情報</param>
		/// <param name="trackNo">表示用のトラック情報</param>
		/// <param name="year">表示用のリリース年</param>
		/// <param name="publisher">表示用の制作会社</param>
		/// <param name="composer">表示用の作曲者</param>
		/// <param name="duation">表示用の再生時間</param>
		/// <returns>追加した行インデックス情報</returns>
		public int AddRow(string songId, string songName, string albumName, string artistName, string genreName, string trackNo,
						  string year, string publisher, string composer, string duation)
		{
			// Rows added this way start unchecked, with the check box locked, and in the NotYet
			// lookup state.
			return this.AddRow(songId, false, AmgLookupState.NotYet, songName, albumName, artistName, genreName, trackNo, year, publisher, composer, duation);
		}

		/// <summary>
		/// データグリッドビューに情報を表示するためのデータを追加する
		/// ルックアップの状態やチェック状態も指定して追加を行う
		/// </summary>
		/// <param name="songId">検索用のID</param>
		/// <param name="checkState">変換対象チェック</param>
		/// <param name="lookupState">ルックアップ状態</param>
		/// <param name="songName">表示用の曲情報</param>
		/// <param name="albumName">表示用のアルバム情報</param>
		/// <param name="artistName">表示用のアーティスト情報</param>
		/// <param name="genreName">表示用のジャンル情報</param>
		/// <param name="trackNo">表示用のトラック情報</param>
		/// <param name="year">表示用のリリース年</param>
		/// <param name="publisher">表示用の制作会社</param>
		/// <param name="composer">表示用の作曲者</param>
		/// <param name="duation">表示用の再生時間</param>
		/// <returns>追加した行インデックス情報</returns>
		public int AddRow(string songId, bool checkState, AmgLookupState lookupState, 
						  string songName, string albumName, string artistName, string genreName, string trackNo,
						  string year, string publisher, string composer, string duation)
		{
			// 重複を許してない場合は追加処理を中止する
			if (this.GetRowIndexBySongID(songId) > -1) return -1;

			// 行を追加する
			int addRowIndex = this.Rows.Add(); 
		
			// 新規追加された行をデフォルトの値を設定
			int columnCount = this.Columns.Count;
			// The early return above rejects a songId already present, which keeps SongId values
			// unique so id lookups find a single row. Each column of the new row is then filled
			// according to its name; columns with other names keep their defaults.
			for (int lp = 0; lp < columnCount; lp++)
			{
				System.Windows.Forms.DataGridViewColumn targetColumn = this.Columns[lp];
				// The loop walks the grid's own columns, so fetching the cell by the column's name
				// always finds it.
				System.Windows.Forms.DataGridViewCell targetCell = this.Rows[addRowIndex].Cells[targetColumn.Name];

				// カラム情報に合わせて設定を行う
				switch (targetColumn.Name)
				{
					case AmgDataReplaceColumnName.SongId:
						targetCell.Value = songId;
						break;

					// The check box stays read-only until SetLookupData is called with isChecked.
					// IsCheckBoxReadOnly and UpdateStateIcon use this flag to tell enabled rows
					// from the rest.
					case AmgDataReplaceColumnName.CheckBox:
						targetCell.Value = checkState;
						targetCell.ReadOnly = true;
						break;

					// The enum value itself is stored; OnCellFormatting turns it into text for
					// display.
					case AmgDataReplaceColumnName.LookupState:
						targetCell.Value = lookupState;
						break;

					// Text columns get the current value in NowText. UpdateValueString then sets
					// the cell's Value from NowText and the still-empty NewText, both padded.
					case AmgDataReplaceColumnName.SongName:
						((IxdavoAmgDataGridViewTextBlockCell)targetCell).NowText = songName;
						this.UpdateValueString(((IxdavoAmgDataGridViewTextBlockCell)targetCell));
						break;											  
																	  
					case AmgDataReplaceColumnName.ArtistName:			  
						((IxdavoAmgDataGridViewTextBlockCell)targetCell).NowText = artistName;
						this.UpdateValueString(((IxdavoAmgDataGridViewTextBlockCell)targetCell));
						break;											  
																	  
					case AmgDataReplaceColumnName.AlbumName:			  
						((IxdavoAmgDataGridViewTextBlockCell)targetCell).NowText = albumName;
						this.UpdateValueString(((IxdavoAmgDataGridViewTextBlockCell)targetCell));
						break;											  
																	  
					case AmgDataReplaceColumnName.GenreName:			  
						((IxdavoAmgDataGridViewTextBlockCell)targetCell).NowText = genreName;
						this.UpdateValueString(((IxdavoAmgDataGridViewTextBlockCell)targetCell));
						break;											  
																	  
					case AmgDataReplaceColumnName.TrackNo:				  
						((IxdavoAmgDataGridViewTextBlockCell)targetCell).NowText = trackNo;
						this.UpdateValueString(((IxdavoAmgDataGridViewTextBlockCell)targetCell));
						break;											  
																	  
					case AmgDataReplaceColumnName.Year:					  
						((IxdavoAmgDataGridViewTextBlockCell)targetCell).NowText = year;
						this.UpdateValueString(((IxdavoAmgDataGridViewTextBlockCell)targetCell));
						break;											  
																	  
					case AmgDataReplaceColumnName.Publisher:			  
						((IxdavoAmgDataGridViewTextBlockCell)targetCell).NowText = publisher;
						this.UpdateValueString(((IxdavoAmgDataGridViewTextBlockCell)targetCell));
						break;											  
																	  
					case AmgDataReplaceColumnName.Composer:
						((IxdavoAmgDataGridViewTextBlockCell)targetCell).NowText = composer;
						this.UpdateValueString(((IxdavoAmgDataGridViewTextBlockCell)targetCell));
						break;

					// Duration is written to Value directly, so its column may be of any type, and
					// it never gets a looked-up value.
					case AmgDataReplaceColumnName.Duaration:
						targetCell.Value = duation;
						break;
				}
			}

			return addRowIndex;
		}

		/// <summary>
		/// データグリッドビューの一部の表示を更新する
		/// </summary>
		/// <param name="songId">更新する行のキー</param>
		/// <param name="newLookupState">設定する状態</param>
		public void SetLookupState(string songId, AmgLookupState newLookupState)
		{
			// An unknown songId changes nothing.
			int rowIndex = this.GetRowIndexBySongID(songId);
			if (rowIndex >= 0) this.SetLookupState(rowIndex, newLookupState);
		}
		/// <summary>
		/// データグリッドビューの一部の表示を更新する
		/// </summary>
		/// <param name="rowIndex">更新する行</param>
		/// <param name="newLookupState">設定する状態</param>
		public void SetLookupState(int rowIndex, AmgLookupState newLookupState)
		{
			// An index at or past the row count is ignored; the songId overload passes only
			// indexes it has found.
			if (rowIndex < this.Rows.Count)
			{
				// 対象のセルを取得して更新を開始
				System.Windows.Forms.DataGridViewCell targetCell = this.Rows[rowIndex].Cells[AmgDataReplaceColumnName.LookupState];
				// The new state is written to the cell's Value. InvalidateCell then repaints just
				// this cell, which is formatted again through OnCellFormatting.
				this.BeginEdit(false);

				// 表示を更新して終了
				targetCell.Value = newLookupState;
				this.EndEdit();
				this.InvalidateCell(targetCell);
			}
		}

		/// <summary>
		/// データグリッドビューの一部の表示を更新する
		/// </summary>
		/// <param name="songId">更新する行のキー</param>
		/// <param name="songName">表示用の曲情報</param>
		/// <param name="albumName">表示用のアルバム情報</param>
		/// <param name="artistName">表示用のアーティスト情報</param>
		/// <param name="genreName">表示用のジャンル情報</param>
		/// <param name="trackNo">表示用のトラック情報</param>
		/// <param name="year">表示用のリリース年</param>
		/// <param name="publisher">表示用の制作会社</param>
		/// <param name="composer">表示用の作曲者</param>
		/// <param name="isChecked">そのすべての文字情報の有効チェックを入れる</param>
		public void SetLookupData(string songId, string songName, string albumName, string artistName, string genreName, 
								  string trackNo, string year, string publisher, string composer, bool isChecked)
		{
			// An unknown songId changes nothing.
			int rowIndex = this.GetRowIndexBySongID(songId);
			if (rowIndex >= 0) this.SetLookupData(rowIndex, songName, albumName, artistName, genreName, trackNo, year, publisher, composer, isChecked);
		}
		/// <summary>
		/// データグリッドビューの一部の表示を更新する
		/// </summary>
		/// <param name="rowIndex">更新する行</param>
		/// <param name="songName">表示用の曲情報</param>
		/// <param name="albumName">表示用のアルバム情報</param>
		/// <param name="artistName">表示用のアーティスト情報</param>
		/// <param name="genreName">表示用のジャンル情報</param>
		/// <param name="trackNo">表示用のトラック情報</param>
		/// <param name="year">表示用のリリース年</param>
		/// <param name="publisher">表示用の制作会社</param>
		/// <param name="composer">表示用の作曲者</param>
		/// <param name="isChecked">そのすべての文字情報の有効チェックを入れる</param>
		public void SetLookupData(int rowIndex, string songName, string albumName, string artistName, string genreName, 
								  string trackNo, string year, string publisher, string composer, bool isChecked)
		{
			// 列数を取得して表示を更新を開始
			int columnCount = this.Columns.Count;
			// Text columns receive the looked-up value through SetReplaceData, which also picks
			// each icon from the grid's AmgReplaceDataFlags. This method does not touch the lookup
			// state, which is set separately with SetLookupState.
			this.BeginEdit(true);

			// 列の名前にあわせて更新を行う
			for (int lp = 0; lp < columnCount; lp++)
			{
				System.Windows.Forms.DataGridViewColumn targetColumn = this.Columns[lp];
				System.Windows.Forms.DataGridViewCell targetCell = this.Rows[rowIndex].Cells[targetColumn.Name];

				// 列の名前にあわせて値を設定する
				switch (targetColumn.Name)
				{
					case AmgDataReplaceColumnName.SongName:
						this.SetReplaceData((IxdavoAmgDataGridViewTextBlockCell)targetCell, songName, AmgReplaceDataFlags.SongName);
						break;

					case AmgDataReplaceColumnName.ArtistName:
						this.SetReplaceData((IxdavoAmgDataGridViewTextBlockCell)targetCell, artistName, AmgReplaceDataFlags.ArtistName);
						break;
				    
					case AmgDataReplaceColumnName.AlbumName:
						this.SetReplaceData((IxdavoAmgDataGridViewTextBlockCell)targetCell, albumName, AmgReplaceDataFlags.AlbumName);
						break;

					case AmgDataReplaceColumnName.GenreName:
						this.SetReplaceData((IxdavoAmgDataGridViewTextBlockCell)targetCell, genreName, AmgReplaceDataFlags.GenreName);
						break;

					case AmgDataReplaceColumnName.TrackNo:
						this.SetReplaceData((IxdavoAmgDataGridViewTextBlockCell)targetCell, trackNo, AmgReplaceDataFlags.TrackNo);
						break;

					case AmgDataReplaceColumnName.Year:
						this.SetReplaceData((IxdavoAmgDataGridViewTextBlockCell)targetCell, year, AmgReplaceDataFlags.Year);
						break;
				    
					case AmgDataReplaceColumnName.Publisher:
						this.SetReplaceData((IxdavoAmgDataGridViewTextBlockCell)targetCell, publisher, AmgReplaceDataFlags.Publisher);
						break;

					case AmgDataReplaceColumnName.Composer:
						this.SetReplaceData((IxdavoAmgDataGridViewTextBlockCell)targetCell, composer, AmgReplaceDataFlags.Composer);
						break;

					// A true isChecked unlocks and ticks the check box; false leaves it as it was,
					// so an earlier tick or lock is kept.
					case AmgDataReplaceColumnName.CheckBox:
						if (isChecked)
						{
							targetCell.ReadOnly = false;
							targetCell.Value = true;
						}
						break;
				}
			}

			// 更新終了を通知して行を更新する
			this.EndEdit();
			// InvalidateRow repaints every cell of the row, so the new icons show.
			this.InvalidateRow(rowIndex);
		}
		
		/// <summary>
		/// 指定された行の検索結果情報をすべて消去する
		/// </summary>
		/// <param name="rowIndex">クリアされる行</param>
		public void LookupDataClear(int rowIndex)
		{
			// 列数を取得して表示を更新を開始
			int columnCount = this.Columns.Count;
			// Reverses SetLookupData for one row: the state goes back to NotYet, replacement texts
			// and icons are cleared, and the check box is unticked and locked again. NowText is
			// kept.
			this.BeginEdit(true);

			// 列の名前にあわせて更新を行う
			for (int lp = 0; lp < columnCount; lp++)
			{
				System.Windows.Forms.DataGridViewColumn targetColumn = this.Columns[lp];
				System.Windows.Forms.DataGridViewCell targetCell = this.Rows[rowIndex].Cells[targetColumn.Name];

				// 列の名前にあわせて値を設定する
				switch (targetColumn.Name)
				{
					case AmgDataReplaceColumnName.LookupState:
						targetCell.Value = AmgLookupState.NotYet;
						break;

					case AmgDataReplaceColumnName.SongName:
					case AmgDataReplaceColumnName.ArtistName:
					case AmgDataReplaceColumnName.AlbumName:
					case AmgDataReplaceColumnName.GenreName:
					case AmgDataReplaceColumnName.TrackNo:
					case AmgDataReplaceColumnName.Year:
					case AmgDataReplaceColumnName.Publisher:
					case AmgDataReplaceColumnName.Composer:
						((IxdavoAmgDataGridViewTextBlockCell)targetCell).NewText = string.Empty;
						((IxdavoAmgDataGridViewTextBlockCell)targetCell).IconType = AmgReplaceIconImageType.None;
						break;

					case AmgDataReplaceColumnName.CheckBox:
						targetCell.ReadOnly = true;
						targetCell.Value = false;
						break;
				}
			}

			// 更新を終了して表示を切り替える
			this.EndEdit();
			this.InvalidateRow(rowIndex);
		}

		/// <summary>
		/// 1行目の曲情報を取得する
		/// </summary>
		/// <returns>取得した曲情報または取得失敗の場合はnull</returns>
		public string GetSelectedSongID()
		{
			// 1行目のデータを取得
			string key = null;
			// The grid selects whole rows, one at a time, so the first selected row is the only
			// one. null is returned when nothing is selected.
			if (this.SelectedRows.Count > 0) key = this.SelectedRows[0].Cells[AmgDataReplaceColumnName.SongId].Value.ToString();

			return key;
		}

		/// <summary>
		/// 指定されたSongIDの行を取得する、見つからない場合はnull
		/// </summary>
		/// <param name="songId">取得したいID</param>
		/// <returns>見つかった行またはnull</returns>
		public System.Windows.Forms.DataGridViewRow GetRow(string songId)
		{
			// 初期化
			System.Windows.Forms.DataGridViewRow result = null;
			
			// 検索指定IDの行を算出
			int count = this.Rows.Count;
			// Linear scan comparing each row's SongId text with ==, which is ordinal and
			// case-sensitive. The first match wins, and AddRow's duplicate check makes it the only
			// one.
			for (int lp = 0; lp < count; lp++)
			{
				if (this.Rows[lp].Cells[AmgDataReplaceColumnName.SongId].Value.ToString() == songId)
				{
					result = this.Rows[lp];
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// 指定されたGroupIDの行を複数取得する、見つからない場合は空のList
		/// </summary>
		/// <param name="groupId">取得したいID</param>
		/// <returns>見つかった行情報の配列、なければ要素なしのList</returns>
		public System.Collections.Generic.List<System.Windows.Forms.DataGridViewRow> GetRowsByGroupID(string groupId)
		{
			// 戻り値用のリストを作成
			System.Collections.Generic.List<System.Windows.Forms.DataGridViewRow> result = new System.Collections.Generic.List<DataGridViewRow>();
			
			// 検索指定IDの行を算出
			int count = this.Rows.Count;
			// Unlike the SongId lookups, this collects every row whose GroupId text matches. The
			// grid must have a column named GroupId; AddRow never writes to it.
			for (int lp = 0; lp < count; lp++)
			{
				if (this.Rows[lp].Cells[AmgDataReplaceColumnName.GroupId].Value.ToString() == groupId)
				{
					result.Add(this.Rows[lp]);
				}
			}

			return result;
		}

		/// <summary>AMGが値を取得した場合のアイコン</summary>
		[Category("Icon")]
		public System.Drawing.Image ImageEqual
		{
			get { return this._imageEqual; }
			set 
			{ 
				this._imageEqual = value;
				// Invalidate repaints the whole grid. Cells fetch their images through
				// GetReplaceIconImage when painted, so a new image here, or in the two setters
				// below, shows without updating any cell.
				this.Invalidate();
			}
		}

		/// <summary>AMGが該当する情報を見つけて変更可能な場合に表示するアイコン</summary>
		[Category("Icon")]
		public System.Drawing.Image ImageCanChange
		{
			get { return this._imageCanChange; }
			set
			{
				this._imageCanChange = value;
				this.Invalidate();
			}
		}

		/// <summary>AMGが該当する情報を見つけたが変更をしたくない場合のアイコン</summary>
		[Category("Icon")]
		public System.Drawing.Image ImageCannotChange
		{
			get { return this._imageCannotChange; }
			set
			{
				this._imageCannotChange = value;
				this.Invalidate();
			}
		}

		/// <summary>有効になっている検索データの種別フラグ</summary>
		public AmgReplaceDataFlags AmgReplaceDataFlags
		{
			// SetReplaceData reads this whenever lookup data is set. Changing it leaves existing
			// icons as they are until UpdateStateIcon is called.
			get { return this._amgReplaceDataFlags; }
			set { this._amgReplaceDataFlags = value; }
		}

		/// <summary>
		/// セルをコピーする場合に値をコピー前に編集を行うイベント処理
		/// </summary>
		/// <param name="e">セルのフォーマットイベント情報</param>
		protected override void OnCellFormatting(System.Windows.Forms.DataGridViewCellFormattingEventArgs e)
		{
			// 正常に設定されたセルはすべて変換イベントを呼び出す、
			if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
			{
				// 対象の列情報別に作成を行う
				string columnName = this.Columns[e.ColumnIndex].Name;
				// Only the LookupState column is translated, and only when
				// GetLookupStateStringMethod is set; otherwise the base grid formats the stored
				// value. The cast expects an AmgLookupState, which is what AddRow, SetLookupState
				// and LookupDataClear store.
				if (AmgDataReplaceColumnName.LookupState == columnName)
				{
					// ルックアップイベントを呼び出す
					if (this.GetLookupStateStringMethod != null)
					{
						e.Value = this.GetLookupStateStringMethod((AmgLookupState)e.Value);
					}
				}
			}

			// The base handler runs last, so CellFormatting subscribers see the translated text.
			base.OnCellFormatting(e);
		}


		/// <summary>
		/// 指定した曲情報のインデックスを取得する
		/// </summary>
		/// <param name="songId">検索する曲情報</param>
		/// <returns>該当曲のインデックスまたは見つからない場合は-1</returns>
		private int GetRowIndexBySongID(string songId)
		{
			// 初期化
			int result = -1;
			
			// 検索指定IDの行を算出
			int count = this.Rows.Count;
			// Same scan as GetRow, returning the index of the first match or -1. AddRow treats -1
			// as permission to add the songId.
			for (int lp = 0; lp < count; lp++)
			{
				if (this.Rows[lp].Cells[AmgDataReplaceColumnName.SongId].Value.ToString() == songId)
				{
					result = lp;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// 表示するアイコンの種別を取得する
		/// </summary>
		/// <param name="nowText">変換前文字チェック用</param>
		/// <param name="newText">新しいタグ情報</param>
		/// <param name="updateColumn">アップデート対象列</param>
		/// <returns>表示するアイコン</returns>
		private AmgReplaceIconImageType GetReplaceIconType(string nowText, string newText, bool updateColumn)
		{
			// 初期化
			AmgReplaceIconImageType result = AmgReplaceIconImageType.CannotChange;

			// Example: nowText "Abc" with newText "Abc" gives Equal. With "ABC" it gives
			// CanChange, because the comparison is case-sensitive, and with "" or null it gives
			// CannotChange. A field not enabled in the flags is CannotChange whatever the texts
			// are.
			if (updateColumn)
			{
				// 値がない場合は変更不可のアイコンにする
				if (string.IsNullOrEmpty(newText))
				{
					result = AmgReplaceIconImageType.CannotChange;
				}
				else
				{
					// 値チェックで分ける
					if (nowText != newText)
					{
						result = AmgReplaceIconImageType.CanChange;
					}
					else
					{
						result = AmgReplaceIconImageType.Equal;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// 情報に合わせてインデックスを切り替えて画像を取得する
		/// </summary>
		/// <param name="iconType">希望するアイコンインデックス</param>
		/// <returns>アイコン画像/nullの場合はアイコンなし</returns>
		private System.Drawing.Image GetReplaceIconImage(AmgReplaceIconImageType iconType)
		{
			System.Drawing.Image addImage = null;
			// Maps each icon type to the image property of the same meaning. None or any other
			// value gives null, and DrawReplaceIcon then draws no icon.
			switch(iconType)
			{
				case AmgReplaceIconImageType.Equal:
					addImage = this.ImageEqual;
					break;
				    
				case AmgReplaceIconImageType.CanChange:
					addImage = this.ImageCanChange;
					break;
				    
				case AmgReplaceIconImageType.CannotChange:
					addImage = this.ImageCannotChange;
					break;
				    
			}
			return addImage;
		}

		/// <summary>
		/// セルの情報を更新する
		/// </summary>
		/// <param name="cell">更新するセル</param>
		/// <param name="newText">新しい値</param>
		/// <param name="flag">更新を行っていいかを判定するフラグ</param>
		private void SetReplaceData(IxdavoAmgDataGridViewTextBlockCell cell, string newText, AmgReplaceDataFlags flag)
		{
			// NewText is set first, so UpdateValueString sizes Value from both lines.
			cell.NewText = newText;
			this.UpdateValueString(cell);

			// isUpdate is true only if every bit of flag is also set in AmgReplaceDataFlags.
			bool isUpdate = (this.AmgReplaceDataFlags & flag) ==  flag;
			cell.IconType = this.GetReplaceIconType(cell.NowText, cell.NewText, ((isUpdate)  ?  true  :  false) );
		}

		/// <summary>
		/// 表示しているアイコンを切り替える
		/// </summary>
		public void UpdateStateIcon()
		{
			// 行数を取得して表示を更新を開始
			int rowCount = this.Rows.Count;
			// Recomputes icons after AmgReplaceDataFlags changes by running SetLookupData again
			// for each row with its stored NewText values. Rows whose check box is still locked,
			// such as rows never given lookup data with isChecked, are skipped and keep their
			// icons.
			this.BeginEdit(false);

			// 行ごとに更新を行う
			for (int lp = 0; lp < rowCount; lp++)
			{
				System.Windows.Forms.DataGridViewRow targetRow = this.Rows[lp];
				
				// チェックボックスが読み取り専用の行はアイコンを切り替えない
				if (!this.IsCheckBoxReadOnly(lp))
				{
					// The row's own check box value is passed back as isChecked: true ticks it
					// again and false leaves it, so the current tick survives. The (bool) cast
					// relies on AddRow having stored a bool there.
					this.SetLookupData(lp,
									   ((IxdavoAmgDataGridViewTextBlockCell)targetRow.Cells[AmgDataReplaceColumnName.SongName]).NewText, 
									   ((IxdavoAmgDataGridViewTextBlockCell)targetRow.Cells[AmgDataReplaceColumnName.AlbumName]).NewText,
									   ((IxdavoAmgDataGridViewTextBlockCell)targetRow.Cells[AmgDataReplaceColumnName.ArtistName]).NewText, 
									   ((IxdavoAmgDataGridViewTextBlockCell)targetRow.Cells[AmgDataReplaceColumnName.GenreName]).NewText,
									   ((IxdavoAmgDataGridViewTextBlockCell)targetRow.Cells[AmgDataReplaceColumnName.TrackNo]).NewText, 
									   ((IxdavoAmgDataGridViewTextBlockCell)targetRow.Cells[AmgDataReplaceColumnName.Year]).NewText,
									   ((IxdavoAmgDataGridViewTextBlockCell)targetRow.Cells[AmgDataReplaceColumnName.Publisher]).NewText, 
									   ((IxdavoAmgDataGridViewTextBlockCell)targetRow.Cells[AmgDataReplaceColumnName.Composer]).NewText,
									   (bool)targetRow.Cells[AmgDataReplaceColumnName.CheckBox].Value);
				}
			}

			// 更新を終了して表示を切り替える
			this.EndEdit();
		}

		/// <summary>
		/// DataGridViewの大きさを変更させる場合
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLayout(System.Windows.Forms.LayoutEventArgs e)
		{
			// 親クラスを呼び出す
			base.OnLayout (e);
		}

		/// <summary>
		/// 半角のスペースを表示するのに必要なピクセル値を算出する
		/// </summary>
		/// <param name="handle">描画に使用するコントロールのHandle</param>
		/// <returns>スペース一つ分のピクセル値</returns>
		public float GetSpaceCharacterWidth(System.IntPtr handle)
		{
			// 初期化
			float result = 0;
			
			// スペース一つ分の幅を測定してピクセル数を取得
			using (System.Drawing.Graphics gs = System.Drawing.Graphics.FromHwnd(handle))
			{
				// Measures the width of one space in the grid's font on a Graphics made for the
				// given window handle; the Graphics is disposed afterwards.
				result = gs.MeasureString(" ", this.Font).Width;
			}
			
			return result;
		}

		/// <summary>
		/// パディング処理用の文字列を設定する
		/// </summary>
		/// <param name="pixel"></param>
		private void SetupSpaceString(float pixel)
		{
			// Padding targets are 4 pixels for the current line and 24 for the new line. Until
			// Setup runs, the field defaults of 2 and 7 spaces apply.
			this._paddingSpaceNow = this.GetSpaceStringByPixelWidth(4, pixel);
			this._paddingSpaceNew = this.GetSpaceStringByPixelWidth(24, pixel);
		}

		/// <summary>
		/// 指定した幅を指定したピクセル数にあわせて文字列で作成する
		/// </summary>
		/// <param name="width">移動させたい幅</param>
		/// <param name="pixel">スペース一つのピクセル数</param>
		/// <returns>必要なスペース文字列</returns>
		private string GetSpaceStringByPixelWidth(float width, float pixel)
		{
			// 必要な半角スペースを超えるように一つ多く挿入する、（一つ足りないと限界ギリギリでとどまってしまう）
			int needHankakukSpaceCount = (int)((float)(width / pixel) + 1);
			
			// 文字列用を作成
			string result = string.Empty;			
			// One space beyond the quotient is added so the padding reaches at least the requested
			// width. Example: width 24 with a 3.5-pixel space gives 24 / 3.5 + 1 = 7.86, truncated
			// to 7 spaces, while width 4 gives 2. PadLeft on an empty string yields just that many
			// spaces.
			return result.PadLeft(needHankakukSpaceCount);
		}



		/// <summary>
		/// セルの表示用の値を更新する
		/// </summary>
		/// <param name="cell">更新するセル</param>
		private void UpdateValueString(Zalnodor.Controls.IxdavoAmgDataGridViewTextBlockCell cell)
		{
			// The cell's Paint draws NowText and NewText itself, not Value. Value holds whichever
			// padded line has more characters, and ties go to the current text. Example with
			// default padding: NowText "Abc" becomes 5 characters and an empty NewText becomes 7
			// spaces, so Value is 7 spaces. A null text adds nothing beyond the padding.
			string nowValue = cell.NowText;
			string newValue = cell.NewText;

			// 値のパディング処理
			nowValue = nowValue + this._paddingSpaceNow;
			newValue = newValue + this._paddingSpaceNew;
			
			// 値を比較して大きい値に合わせて作成する
			if (newValue.Length > nowValue.Length) 
			{
				cell.Value = newValue;
			}
			else
			{
				cell.Value = nowValue;
			}
		}

		/// <summary>
		/// チェック停止を取得する
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public bool IsCheckBoxReadOnly(int index)
		{
			// An index at or past the row count gives false, as does an unlocked check box.
			if (this.Rows.Count > index && this.Rows[index].Cells[AmgDataReplaceColumnName.CheckBox].ReadOnly)
				return true;
			return false;
		}

		/// <summary>
		/// 指定したSongIDの行のグループIDを取得する
		/// </summary>
		/// <param name="songID"></param>
		/// <returns></returns>
		public int GetGroupID(string songID)
		{
			// Returns -1 when the songId has no row, or when its GroupId value is not a string
			// holding an integer. The as cast gives null for a value that is not a string, and
			// TryParse then fails.
			int result = -1;

			// 戻り値用のデータグリッドビューの行を取得
			DataGridViewRow	row = GetRow(songID);
			if (row != null)
			{
				// 初期化
				string val = row.Cells[AmgDataReplaceColumnName.GroupId].Value as string;

				// 整数に変換できない場合は-1を設定
				if(! Int32.TryParse(val, out result))
				{
					// TryParse sets result to 0 on failure, so -1 is put back here.
					result = -1;
				}
			}

			return result;
		}


		/// <summary>
		/// 使用しているリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region コンポーネント デザイナで生成されたコード 

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// IxdavoAmgReplaceDataGridView
			// 
			this.AllowUserToAddRows = false;
			this.AllowUserToDeleteRows = false;
			this.AllowUserToResizeRows = false;
			dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(222)), ((System.Byte)(225)), ((System.Byte)(235)));
			this.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
			this.BackgroundColor = System.Drawing.Color.White;
			this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.MultiSelect = false;
			this.RowHeadersVisible = false;
			this.RowTemplate.Height = 46;
			this.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Turns a stored AmgLookupState into the text shown in the LookupState column; the caller
		/// assigns it to GetLookupStateStringMethod.
		/// </summary>
		public delegate string GetLookupStateStringDelegate(AmgLookupState state);

		/// <summary>
		/// Resolves an icon type to an image; this grid's GetReplaceIconImage is the instance given
		/// to every Text column and its cells.
		/// </summary>
		public delegate System.Drawing.Image GetReplaceIconImageDelegate(AmgReplaceIconImageType iconType);
	}
}
