/*
 * Draws a two-line DataGridView cell: the current text fills the upper half, and the replacement
 * text fills the lower half, indented past a status icon. The icon image is not kept with the
 * cell. On each read, IconImage passes the cell's IconType to the delegate supplied through Setup,
 * which the owning column and grid provide. Paint draws from NowText and NewText, not from the
 * value the grid passes in. Clone copies every field so that cells cloned from a column template
 * keep them.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Zalnodor.Controls
{
	/// <summary>
	/// IxdavoAmgDataGridViewTextBlockCell の概要の説明です。
	/// </summary>
	public class IxdavoAmgDataGridViewTextBlockCell : IxdavoAmgDataGridViewBaseCell
	{
		/// <summary>パース前の文字列</summary>
		private string _nowText;

		/// <summary>パース後の文字列</summary>
		private string _newText;

		/// <summary>アイコンの画像</summary>
		private System.Drawing.Image _iconImage;

		/// <summary>アイコンの種別</summary>
		private AmgReplaceIconImageType _iconType;

		/// <summary>アイコンの画像を作成するために必要な処理</summary>
		private IxdavoAmgReplaceDataGridView.GetReplaceIconImageDelegate GetReplaceIconImageMethod;

		/// <summary>
		/// コンストラクター
		/// </summary>
		public IxdavoAmgDataGridViewTextBlockCell() : base()
		{
			// 初期化
			this.Value = string.Empty;
			
			// パースをした値
			this._nowText = string.Empty;


			// パースする前の値
			this._newText = string.Empty;

			// 検索結果と比べた結果として出力するアイコン
			_iconImage = null;

			// 検索結果と比べた結果として出力するアイコン
			_iconType = AmgReplaceIconImageType.None;
		}

		/// <summary>
		/// GetReplaceIconImageMethod を設定をする
		/// </summary>
		/// <param name="getIconImageMethod"></param>
		public void Setup(IxdavoAmgReplaceDataGridView.GetReplaceIconImageDelegate getIconImageMethod)
		{
			// The delegate may be null; IconImage then yields null and no icon is drawn.
			this.GetReplaceIconImageMethod = getIconImageMethod;
		}

		/// <summary>パース済みの値の列情報</summary>
		public string NowText
		{
			get{ return this._nowText;}
			set{this._nowText = value;}
		}

		/// <summary>パース不かの値の列情報</summary>
		public string NewText
		{
			get{return this._newText;}
			set{this._newText = value;}
		}
		
		/// <summary>
		/// 表示するアイコン情報
		/// </summary>
		public System.Drawing.Image IconImage
		{
			// The image is resolved on every read, so a change to the grid's icon images shows on
			// the next paint without touching the cell.
			get
			{
				// GetReplaceIconImageMethod から画像を取得する
				if (this.GetReplaceIconImageMethod != null) return this.GetReplaceIconImageMethod(this.IconType);
				return null;
			}
		}

		/// <summary>
		/// 格納するアイコンの番号情報
		/// </summary>
		public AmgReplaceIconImageType IconType
		{
			get{return this._iconType;}
			set{this._iconType = value;}
		}

		/// <summary>
		/// 種別の定義
		/// </summary>
		public override Type ValueType
		{
			// Values are strings, and new rows start with an empty string.
			get{return typeof(string);}
		}

		/// <summary>
		/// セルの値の定義
		/// </summary>
		public override object DefaultNewRowValue
		{
			get{return string.Empty;}
		}

		/// <summary>クローンを作成する</summary>
		/// <returns>クローン</returns>
		public override object Clone()
		{
			// クローンを元設定から作成
			IxdavoAmgDataGridViewTextBlockCell cell = (IxdavoAmgDataGridViewTextBlockCell)base.Clone();
			// The delegate and the private text and icon fields are copied explicitly. Cells
			// cloned from this one, such as those a column makes from its CellTemplate for each
			// new row, then keep the same texts, icon type and image source.
			cell.Setup(this.GetReplaceIconImageMethod);
			
			// 値を参照元と作り直し
			cell._newText = this._newText;
			cell._nowText = this._nowText;
			cell.Value = this.Value;
			cell._iconImage = this._iconImage;
			cell._iconType = this._iconType;
			
			return cell;
		}

		/// <summary>
		/// セルを描画する処理
		/// </summary>
		/// <param name="graphics">描画用グラフィックス</param>
		/// <param name="clipBounds">描画エリア全体</param>
		/// <param name="cellBounds">対象のセルの描画エリア</param>
		/// <param name="rowIndex">描画する行</param>
		/// <param name="cellState">セルの状態情報</param>
		/// <param name="value">指定した列情報の要素</param>
		/// <param name="formattedValue">コピー前の列情報の要素</param>
		/// <param name="errorText">エラー情報</param>
		/// <param name="cellStyle">セルのスタイル</param>
		/// <param name="advancedBorderStyle">セル周りの枠の描画スタイル</param>
		/// <param name="paintParts">表示のパーツ指定</param>
		protected override void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState,
			object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			Rectangle paintRect =GetPaintRect(cellBounds, cellStyle, advancedBorderStyle);
			// Selection decides only the colours; the layout is the same for selected and
			// unselected cells.
			bool cellSelected = (cellState& DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
			
			DrawBackground(graphics,cellBounds,cellSelected,cellStyle,paintParts);
		
			// The text and the icon are drawn only when ContentForeground is requested; the
			// background, grid lines and error icon are handled around this block.
			if ((paintParts & DataGridViewPaintParts.ContentForeground) == DataGridViewPaintParts.ContentForeground)
			{
				// Text too long for its line ends in an ellipsis, an ampersand is drawn literally,
				// and each line is centred vertically in its half.
				TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix |TextFormatFlags.VerticalCenter| TextFormatFlags.PreserveGraphicsClipping;

				Color foreBush;
				if (cellSelected)
				{
					foreBush = cellStyle.SelectionForeColor;
				}
				else
				{
					foreBush = cellStyle.ForeColor;
				}
				
					// The content area shrinks by 4 pixels at each side and 2 at top and bottom.
					// Example: a paintRect of (0, 0, 100, 44) becomes (4, 2, 92, 40), so htf is
					// 20.
					paintRect.Inflate(-4,-2);

					int htf = paintRect.Height>>1;
					
					System.Drawing.Rectangle row = new System.Drawing.Rectangle(paintRect.X, paintRect.Y, paintRect.Width, htf);
					System.Windows.Forms.TextRenderer.DrawText(graphics, this.NowText, cellStyle.Font, row, foreBush, flags);

					// The second line starts 20 pixels further right, which leaves room for the
					// 16-pixel icon that DrawReplaceIcon places at the left of the lower half of
					// the same rectangle.
					row = new System.Drawing.Rectangle(row.X+20, row.Y+htf, row.Width-20, htf);
					System.Windows.Forms.TextRenderer.DrawText(graphics, this.NewText, cellStyle.Font, row, foreBush, flags);
				
				this.DrawReplaceIcon(graphics, this.IconImage, paintRect);
			}
		
			// Grid lines and the error icon are drawn last, so they sit above the content.
			this.DrawGridLine(graphics,cellBounds,paintParts);
			this.DrawErrorIcon(graphics, cellBounds, rowIndex, errorText, cellStyle, paintParts);
		}
	}
}
