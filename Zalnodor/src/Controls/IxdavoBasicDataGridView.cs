/*
 * A DataGridView that paints selected rows with a linear gradient in place of the stock selection
 * color. It draws column headers itself, with text and an optional sort-direction image. Enter is
 * turned into one OnEnterKeyDown notification per key press. OnRowPrePaint fills the gradient
 * across the visible columns, and OnCellPainting then draws the text of selected text-box cells
 * over it. Focus changes and horizontal scrolls invalidate the selected rows so the gradient's
 * colors and width are worked out again, and HideSelection decides whether an unfocused grid keeps
 * the active gradient.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Zalnodor.Controls
{
	public partial class IxdavoBasicDataGridView : DataGridView
	{
		public delegate void EnterKeyDownEventHandler(object sender, EventArgs e);
		/// <summary>
		/// Raised by EnterKeyEventNotify from OnKeyDown, with EventArgs.Empty.
		/// </summary>
		public event EnterKeyDownEventHandler OnEnterKeyDown;

		/// <summary>
		/// Set on the Enter key-down that raised OnEnterKeyDown and cleared on the Enter key-up or
		/// any focus change, so auto-repeated key-downs while Enter is held raise nothing more.
		/// </summary>
		private bool _enterKeyDown = false;

		//選択行の色
		//非アクティブ
		private Color _selectionDeactiveColorStart = Color.LightGray;
		private Color _selectionDeactiveColorEnd = Color.WhiteSmoke;
		//アクティブ
		private Color _selectionActiveColorStart = Color.FromArgb(39, 0, 61);
		private Color _selectionActiveColorEnd = Color.FromArgb(146, 138, 253);

		/// <summary>
		/// Gradient directions used by OnRowPrePaint for the active and inactive selection brushes.
		/// </summary>
		private LinearGradientMode _selectionDeactiveGradientMode = LinearGradientMode.BackwardDiagonal;
		private LinearGradientMode _selectionActiveGradientMode = LinearGradientMode.BackwardDiagonal;

		//1行目カラムの枠線の色
		private Color _columnGridColor = Color.FromArgb(58, 58, 58);

		//ソート方向を表すイメージ
		private Image _sortImageAscending = null;
		private Image _sortImageDescending = null;

		/// <summary>
		/// True by default: an unfocused grid then paints selection with the inactive gradient and
		/// the normal fore color, and false keeps the active look without focus.
		/// </summary>
		private bool _hideSelection = true;

		public IxdavoBasicDataGridView()
		{
			InitializeComponent();

			//ソート方向を表すイメージ下
			_sortImageAscending = CommonImageResource.icon_sort_ascending;
			// These defaults come from a resource; the properties can replace them, and a null
			// image means no arrow is drawn for that direction.
			_sortImageDescending = CommonImageResource.icon_sort_descending;

		}

		#region DefineEvnetHandler
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Enter returns early, so base.OnKeyDown is never called for it and KeyDown
			// subscribers do not see it.
			if (e.KeyCode == Keys.Return)
			{
				if (_enterKeyDown == false)
				{
					EnterKeyEventNotify();
					_enterKeyDown = true;
				}
				return;
			}

			base.OnKeyDown(e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				_enterKeyDown = false;
			}

			base.OnKeyUp(e);
		}

		protected override void OnScroll(ScrollEventArgs e)
		{
			// The gradient width in OnRowPrePaint subtracts HorizontalScrollingOffset, so a
			// horizontal scroll changes it and the selected rows must be painted again.
			if (e.ScrollOrientation.Equals(ScrollOrientation.HorizontalScroll))
			{
				//選択行の再描画: 左カラム位置を考慮するため
				foreach (DataGridViewRow row in this.SelectedRows)
				{
					if (row.Selected)
					{
						this.InvalidateRow(row.Index);
					}
				}
			}
			base.OnScroll(e);
		}

		protected override void OnRowPrePaint(DataGridViewRowPrePaintEventArgs e)
		{
			int nRowIndex = e.RowIndex;

			//フォーカス枠は描画しない
			e.PaintParts &= (~DataGridViewPaintParts.Focus);

			// Header rows (negative index) get no gradient.
			if (nRowIndex < 0) return;

			Rectangle inRect = e.RowBounds;
			// Width is the sum of the visible column widths minus the scroll offset, starting one
			// pixel in from the row's left. For example, columns of 100 and 150 scrolled by 40
			// give 210; scrolled far enough it reaches zero or below, which the check that follows
			// skips.
			inRect = new Rectangle(inRect.Left + 1, e.RowBounds.Top, this.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Sum(c => c.Width) - this.HorizontalScrollingOffset, e.RowBounds.Height);
			
            if ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected && inRect.Width > 0 && inRect.Height > 0)
			{
                // Background and SelectionBackground are removed so the stock painting does not
                // cover the gradient filled below.
                e.PaintParts &= ~(DataGridViewPaintParts.Background);
                e.PaintParts &= ~(DataGridViewPaintParts.SelectionBackground);

                LinearGradientBrush brush;
                // Focused, or HideSelection false, uses the active colors; only an unfocused grid
                // with HideSelection true gets the inactive ones.
                if (this.Focused == true)
                {
                    brush = new LinearGradientBrush(inRect, _selectionActiveColorStart, _selectionActiveColorEnd, _selectionActiveGradientMode);
                }
                else if (HideSelection == false)
                {
                    brush = new LinearGradientBrush(inRect, _selectionActiveColorStart, _selectionActiveColorEnd, _selectionActiveGradientMode);
                }
                else
                {
                    brush = new LinearGradientBrush(inRect, _selectionDeactiveColorStart, _selectionDeactiveColorEnd, _selectionDeactiveGradientMode);
                }
                e.Graphics.FillRectangle(brush, inRect);
                brush.Dispose();
			}
		}

		protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
		{
			// Header cells are drawn fully here; Handled stops the default header rendering.
			if (e.RowIndex < 0)
			{
				#region Header color
				e.Handled = true;

				// セルの境界線の描画
				DataGridViewColumn column = this.Columns[e.ColumnIndex];
				Rectangle textRect = Rectangle.Empty;
				Rectangle arrowRect = Rectangle.Empty;

				Image arrowImage = null;

				// Fills textRect, arrowRect and arrowImage for this column; true means an arrow
				// should be drawn.
				bool drawForArrow = GetDrawColumnInfo(column, e.CellBounds, ref textRect, ref arrowRect, ref arrowImage);

				e.Graphics.FillRectangle(new SolidBrush(e.CellStyle.BackColor), e.CellBounds);

				TextFormatFlags flags;
				flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix |
						TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping;

				TextRenderer.DrawText(e.Graphics, e.Value.ToString(), e.CellStyle.Font,
					textRect, e.CellStyle.ForeColor, flags);

				if (drawForArrow)
				{
					e.Graphics.DrawImage(arrowImage, arrowRect);
				}

                // Width-1 and height-2 keep the one-pixel outline inside the cell bounds.
                Rectangle outRect = new Rectangle(e.CellBounds.X, e.CellBounds.Y, e.CellBounds.Width - 1, e.CellBounds.Height - 2);
                e.Graphics.DrawRectangle(new Pen(this.ColumnGridColor), outRect);
				#endregion
			}

            // Only selected data cells whose column type is exactly DataGridViewTextBoxColumn are
            // custom drawn; other column types keep default painting over the gradient.
            if (e.RowIndex >= 0 &&
                (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected &&
                Columns[e.ColumnIndex].GetType() == typeof(DataGridViewTextBoxColumn))
			{
				#region Drawing Text on selection color
				// Handled skips the default cell painting, so the row's gradient from
				// OnRowPrePaint stays visible behind the text.
				e.Handled = true;

				Color foreColor = e.CellStyle.ForeColor;
                // Selection fore color is used whenever the active gradient is shown, matching the
                // brush choice in OnRowPrePaint.
                if (this.HideSelection == false || this.Focused == true)
				{
                    foreColor = e.CellStyle.SelectionForeColor;
				}

				Rectangle textRect = new Rectangle(e.CellBounds.X, e.CellBounds.Y, e.CellBounds.Width, e.CellBounds.Height);

				TextFormatFlags flags;
				flags = TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping;

				//表示列幅がイレギュラーなので、右寄せだと最後の文字だけ省略されるのを防ぎたい
				flags |= TextFormatFlags.EndEllipsis;

				if (e.CellStyle.Alignment == DataGridViewContentAlignment.MiddleRight)
				{
					//フォーカス状態によって、左横に指し位置が表示されるので最後の文字は表示にしない
					flags |= TextFormatFlags.Right;
					textRect.Width -= 1;
				}

				TextRenderer.DrawText(e.Graphics,
										e.FormattedValue.ToString(),
										e.CellStyle.Font,
										textRect, foreColor, flags);

				// After the text, only the cell border is drawn by the stock renderer.
				e.Paint(e.ClipBounds, DataGridViewPaintParts.Border);

				#endregion
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			// Reset so a focus change between key-down and key-up cannot leave Enter blocked.
			this._enterKeyDown = false;
			// Selected rows are repainted so they switch between the active and inactive gradient.
			InvalidateSelectedRow();

			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			this._enterKeyDown = false;
			InvalidateSelectedRow();

			base.OnLostFocus(e);
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			if (this.Enabled == true)
			{
				this.ForeColor = Color.Black;
			}
			else
			{
				this.ForeColor = Color.Gray;
			}
			
			base.OnEnabledChanged(e);
		}

		/// <summary>
		/// Chooses the sort image from the header's SortGlyphDirection and lays out the header: the
		/// arrow sits at the right edge, and the text takes what remains after the margins. It
		/// returns true only when an image was found.
		/// </summary>
		private bool GetDrawColumnInfo(DataGridViewColumn column, Rectangle cellBounds, ref Rectangle textRect, ref Rectangle arrowRect, ref Image arrowImage)
		{
			bool retValue = false;

			// ソートの矢印画像の取得
			arrowImage = null;
			switch (column.HeaderCell.SortGlyphDirection)
			{
				case SortOrder.Ascending:
					if (this.SortImageAscending != null)
					{
						arrowImage = this.SortImageAscending;			
					}
					break;

				case SortOrder.Descending:
					if (this.SortImageDescending != null)
					{
						arrowImage = this.SortImageDescending;
					}
					break;
			}

			int padLeft = 6;			// マージン
			int padRight = 3;			// マージン
			int arrowWidth = 0;

			// ヘッダーテキストと矢印の位置決め
			if (arrowImage != null)
			{
				// 矢印の位置を決める
				int half1 = cellBounds.Height / 2;
				int half2 = arrowImage.Height / 2;
				// Example: a cell 24 high with its right edge at 200 and a 16x16 image gives x =
				// 200-3-16 = 181 and y = top+12-8 = top+4.
				arrowRect = new Rectangle(cellBounds.Right - padRight - arrowImage.Width, cellBounds.Top + half1 - half2, arrowImage.Width, arrowImage.Height);
				arrowWidth = arrowImage.Width;
				retValue = true;
			}

			// ヘッダーテキストの位置を決める
			textRect = new Rectangle(cellBounds.X + padLeft, cellBounds.Y, cellBounds.Width - (padLeft + 1) - padRight - arrowWidth, cellBounds.Height - 1);

			return retValue;
		}
		#endregion

		#region PublicInterfaceMethodDefine
		/// <summary>
		/// Sets sortColumnName whenever a sorted column exists, even for SortOrder.None. sortOrder
		/// becomes 0, 1 or 2 for none, ascending and descending. It returns true only for the last
		/// two, and with no sorted column both refs are left untouched.
		/// </summary>
		public bool GetSortedColumn(ref string sortColumnName, ref int sortOrder)
		{
			bool sorted = false;

			DataGridViewColumn sortedColumn = this.SortedColumn;
			if (sortedColumn != null)
			{
				sortColumnName = sortedColumn.Name;

				switch (this.SortOrder)
				{
					case SortOrder.None:
						sortOrder = 0;
						break;

					case SortOrder.Ascending:
						sortOrder = 1;
						sorted = true;
						break;

					case SortOrder.Descending:
						sortOrder = 2;
						sorted = true;
						break;
				}
			}
			return sorted;
		}

		#region "選択行の再描画"
		/// <summary>
		/// Walks down from the first displayed row and invalidates the selected rows, stopping at
		/// the first row not displayed.
		/// </summary>
		public void InvalidateSelectedRow()
		{
			int firstIndex = this.FirstDisplayedScrollingRowIndex;
			// Negative when no row is displayed, for example in an empty grid.
			if (firstIndex < 0)
			{
				return;
			}

			//選択行の再描画: 先頭の表示行から調べて表示外になったら抜ける
			int rowCount = this.Rows.Count;
			for (int index = firstIndex; index < rowCount; ++index)
			{
				DataGridViewElementStates state = this.Rows[index].State;

				//非表示（検索結果外のデータ等）になったら抜ける:最初の非表示があれば抜ける
				if ((state & DataGridViewElementStates.Displayed) != DataGridViewElementStates.Displayed)
				{
					break;
				}

				if (Rows[index].Selected)
				{
					InvalidateRow(index);
				}
			}
		}
		#endregion

		#region "Invoke Event"
		private void EnterKeyEventNotify()
		{
			if (this.OnEnterKeyDown != null)
			{
				this.OnEnterKeyDown(this, EventArgs.Empty);
			}
		}
		#endregion
		#endregion

		#region PublicDevelopmentMethodDefine
		#region "ハイライト色のプロパティ"
		/// <summary>
		/// Each of these setters stores the value and calls Invalidate so the next paint picks it
		/// up.
		/// </summary>
		[Category("グラデーション表示"), Description("ハイライト表示（非アクティブ）で使用するグラデーションの開始色を指定します。")]
		public Color SelectionDeactiveColorStart
		{
			get
			{
				return _selectionDeactiveColorStart;
			}

			set
			{
				_selectionDeactiveColorStart = value;
				Invalidate();
			}

		}

		[Category("グラデーション表示"), Description("ハイライト表示（非アクティブ）で使用するグラデーションの終了色を指定します。")]
		public Color SelectionDeactiveColorEnd
		{
			get
			{
				return _selectionDeactiveColorEnd;
			}

			set
			{
				_selectionDeactiveColorEnd = value;
				Invalidate();
			}
		}

		[Category("グラデーション表示"), Description("ハイライト表示（非アクティブ）で使用するグラデーションの方向を指定します。")]
		public LinearGradientMode SelectionDeactiveGradMode
		{
			set
			{
				_selectionDeactiveGradientMode = value;
				Invalidate();
			}


			get
			{
				return _selectionDeactiveGradientMode;
			}
		}

		[Category("グラデーション表示"), Description("ハイライト表示（アクティブ）で使用するグラデーションの開始色を指定します。")]
		public Color SelectionActiveColorStart
		{
			get
			{
				return _selectionActiveColorStart;
			}

			set
			{
				_selectionActiveColorStart = value;
				Invalidate();
			}
		}

		[Category("グラデーション表示"), Description("ハイライト表示（アクティブ）で使用するグラデーションの終了色を指定します。")]
		public Color SelectionActiveColorEnd
		{
			get
			{
				return _selectionActiveColorEnd;
			}

			set
			{
				_selectionActiveColorEnd = value;
				Invalidate();
			}
		}

		[Category("グラデーション表示"), Description("ハイライト表示（アクティブ）で使用するグラデーションの方向を指定します。")]
		public LinearGradientMode SelectionActiveGradMode
		{
			set
			{
				_selectionActiveGradientMode = value;
				Invalidate();
			}

			get
			{
				return _selectionActiveGradientMode;
			}
		}
		#endregion

		#region "カラムヘッダカラーのプロパティ"
		[Category("Appearance"), Description("カラムヘッダの枠の色を指定します。")]
		public Color ColumnGridColor
		{
			get
			{
				return _columnGridColor;
			}
			set
			{
				_columnGridColor = value;
				Invalidate();
			}
		}
		#endregion

		#region "ソート方向イメージのプロパティ"

		/// <summary>
		/// OnCellPainting reads this through GetDrawColumnInfo for ascending headers.
		/// </summary>
		[Category("ソート方向イメージ"), Description("昇順ソートイメージを指定します。")]
		public Image SortImageAscending
		{
			set
			{
				_sortImageAscending = value;
				Invalidate();
			}

			get
			{
				return _sortImageAscending;
			}
		}

		[Category("ソート方向イメージ"), Description("降順ソートイメージを指定します。")]
		public Image SortImageDescending
		{
			set
			{
				_sortImageDescending = value;
			}

			get
			{
				return _sortImageDescending;
			}
		}
		#endregion

		#region "選択行を非アクティブ時のハイライト表示に変更"
		/// <summary>
		/// Read during painting by OnRowPrePaint and OnCellPainting when the grid lacks focus.
		/// </summary>
		[Category("表示"), Description("フォーカスがないときに選択行カラーを変更します。")]
		public bool HideSelection
		{
			set
			{
				_hideSelection = value;
			}

			get
			{
				return _hideSelection;
			}
		}
		#endregion
		#endregion
	}
}
