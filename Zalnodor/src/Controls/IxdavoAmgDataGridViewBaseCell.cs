/*
 * Provides drawing helpers for DataGridView text cells that paint their own content. A subclass's
 * Paint gets the inner rectangle from GetPaintRect, fills the background, and draws its content
 * and an icon placed by DrawReplaceIcon and GetDrawImageRectangle. It then adds the grid lines and
 * the error icon. Each helper draws only the DataGridViewPaintParts it is given. The grid-line and
 * error helpers read the owning DataGridView, so the cell must belong to a grid when painted.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Zalnodor.Controls
{
	/// <summary>
	/// IxdavoAmgDataGridViewBaseCell の概要の説明です。
	/// </summary>
	public class IxdavoAmgDataGridViewBaseCell : System.Windows.Forms.DataGridViewTextBoxCell
	{
		#region ユーザーデファインされた定数宣言
		#endregion

		#region ユーザーデファインされた型宣言(非共有)
		#endregion
  
		#region ユーザーデファインされた型宣言(共有)
		#endregion
  
		#region クラス変数型宣言(クラス内だけから参照するデータの宣言)
		#endregion
   
		#region クラス変数宣言(変数型以外パブリック)
		#endregion
   
		#region クラス変数宣言(変数型以外プライベート)
		#endregion

		#region コンストラクタ
		#endregion

		#region クラス内部で使用するメソッド
		/// <summary>
		/// 描画をする際の幅を取得する
		/// </summary>
		/// <param name="cellBounds">描画エリア</param>
		/// <param name="cellStyle">セルのスタイル</param>
		/// <param name="advancedBorderStyle">セルの枠スタイル</param>
		/// <returns>描画をする際の幅</returns>
		protected System.Drawing.Rectangle GetPaintRect(System.Drawing.Rectangle cellBounds, DataGridViewCellStyle cellStyle,
			DataGridViewAdvancedBorderStyle advancedBorderStyle)
		{
			// Left and top border widths move the origin, while right and bottom widths shrink the
			// size. Example: cellBounds (10, 20, 100, 46) with borders 0, 0, 1, 1 gives (10, 20,
			// 99, 45), and zero padding then leaves it as is.
			System.Drawing.Rectangle borderWidths = this.BorderWidths(advancedBorderStyle);
			System.Drawing.Rectangle paintRect = new System.Drawing.Rectangle( cellBounds.Left + borderWidths.Left, cellBounds.Top + borderWidths.Top,
																			   cellBounds.Width - borderWidths.Right, cellBounds.Height - borderWidths.Bottom);
			
			System.Windows.Forms.Padding padding = cellStyle.Padding;
			// The rectangle moves by the style's right and top padding and shrinks by the total
			// horizontal and vertical padding.
			paintRect.Offset(padding.Right, cellStyle.Padding.Top);
			paintRect.Width = paintRect.Width - cellStyle.Padding.Horizontal;
			paintRect.Height = paintRect.Height - cellStyle.Padding.Vertical;
			return paintRect;
		}

		/// <summary>
		/// 背景を描画する
		/// </summary>
		/// <param name="graphics">描画用グラフィックス</param>
		/// <param name="cellBounds">描画エリア</param>
		/// <param name="isSelected">選択されているかどうか</param>
		/// <param name="cellStyle">セルのスタイル</param>
		/// <param name="paintParts">セルの描画パーツ遺産タ</param>
		protected void DrawBackground(System.Drawing.Graphics graphics, System.Drawing.Rectangle cellBounds, bool isSelected,
					DataGridViewCellStyle cellStyle, DataGridViewPaintParts paintParts)
		{
			Color backgroundBush;
			// The selection colour applies only when the cell is selected and the selection
			// background was requested; otherwise BackColor is used, even for a selected cell.
			if	(isSelected && (paintParts & DataGridViewPaintParts.SelectionBackground) == DataGridViewPaintParts.SelectionBackground)
			{
				backgroundBush = cellStyle.SelectionBackColor;
			}
			else
			{
				backgroundBush = cellStyle.BackColor;
			}

			// Without the Background part nothing is filled at all, so the colour chosen above is
			// then unused. The brush is disposed after the fill.
			if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
			{
				using (System.Drawing.SolidBrush gb = new SolidBrush(backgroundBush))
				{
					graphics.FillRectangle(gb, cellBounds);
				}
			}
		}

		/// <summary>
		/// 四角の枠を描画する
		/// </summary>
		/// <param name="graphics">描画用グラフィックス</param>
		/// <param name="cellBounds">描画エリア</param>
		/// <param name="paintParts">セルの描画パーツ遺産タ</param>
		protected void DrawGridLine(System.Drawing.Graphics graphics, System.Drawing.Rectangle  cellBounds, DataGridViewPaintParts paintParts)
		{
			// The pen takes the owning grid's GridColor, so DataGridView must not be null when
			// this runs.
			if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
			{
				using (Pen borderPen = new Pen(this.DataGridView.GridColor))
				{
					// Draws two lines, each one pixel inside the bounds: one along the bottom
					// edge, then one up the right edge. This cell does not draw its top and left
					// edges.
					Point[] p ={new Point(cellBounds.Left, cellBounds.Bottom - 1), new Point(cellBounds.Right - 1, cellBounds.Bottom - 1), new Point(cellBounds.Right - 1, cellBounds.Top)};
					graphics.DrawLines(borderPen, p);
				}
			}
		}
		
		/// <summary>
		/// アイコンを描画する
		/// </summary>
		/// <param name="graphics">描画用グラフィックス</param>
		/// <param name="iconImage">描画する画像情報</param>
		/// <param name="paintRect">描画エリア</param>
		protected void DrawReplaceIcon(System.Drawing.Graphics graphics, System.Drawing.Image iconImage, System.Drawing.Rectangle paintRect)
		{
			// A null image draws nothing, which is how the icon type None ends up with no icon.
			if (iconImage != null) 
			{
				// 描画する位置を算出する
				int partHeight = (paintRect.Height >> 1);
				// The icon box is 16 pixels wide and sits at the left of the lower half of
				// paintRect. Example: paintRect (5, 10, 90, 38) gives partHeight 19 and the box
				// (5, 29, 16, 19).
				System.Drawing.Rectangle drawRect = new Rectangle(paintRect.X, paintRect.Y + partHeight, 16, partHeight);
				System.Drawing.Rectangle drawImageRect = this.GetDrawImageRectangle(drawRect, iconImage);

				// 描画が必要な場合は描画する。
				graphics.DrawImage(iconImage, drawImageRect);
			}
		}

		/// <summary>
		/// エラー状態を描画する
		/// </summary>
		/// <param name="graphics">描画用グラフィックス</param>
		/// <param name="cellBounds">描画エリア</param>
		/// <param name="rowIndex">描画する行</param>
		/// <param name="errorText">エラー情報</param>
		/// <param name="cellStyle">セルのスタイル</param>
		/// <param name="paintParts">セルの描画パーツ遺産タ</param>
		protected void DrawErrorIcon(System.Drawing.Graphics graphics, System.Drawing.Rectangle cellBounds, int rowIndex,
									 string errorText, DataGridViewCellStyle cellStyle, DataGridViewPaintParts paintParts)
		{
			if ((paintParts & DataGridViewPaintParts.ErrorIcon) == DataGridViewPaintParts.ErrorIcon)
			{
				if (this.DataGridView.ShowCellErrors && !String.IsNullOrEmpty(errorText))
				{
					// GetErrorIconBounds is relative to the cell, so the bounds are moved to the
					// cell's position before PaintErrorIcon draws them.
					Rectangle iconBounds = this.GetErrorIconBounds(graphics, cellStyle, rowIndex);
					iconBounds.Offset(cellBounds.X, cellBounds.Y);
					this.PaintErrorIcon(graphics, iconBounds, cellBounds, errorText);
				}
			}
		}

		/// <summary>
		/// 描画する場合の幅を取得
		/// </summary>
		/// <param name="drawRect">描画する幅</param>
		/// <param name="drawImage">描画する画像</param>
		/// <returns>表示する場合に正しい大きさと位置の幅を返す</returns>
		protected Rectangle GetDrawImageRectangle(Rectangle drawRect, System.Drawing.Image drawImage)
		{
			// 送り値用の変数を作成
			Rectangle result = Rectangle.Empty;

			// 幅、高さを算出
			int target = drawRect.Width;
			// target is the shorter side of drawRect. The image's longer side is scaled to target,
			// keeping the aspect ratio, and the other side is centred. drawImage must not be null;
			// DrawReplaceIcon checks this before calling.
			if (drawRect.Width > drawRect.Height) target = drawRect.Height;
			int halbRectWidth = drawRect.Width  >> 1;
			int halbRectHeight = drawRect.Height >> 1;

			// デフォルトの大きさに合わせて出力する大きさと位置を更新を行う
			if (drawImage.Width > drawImage.Height)
			{
				// 描画する場所に合わせて大きさを調整
				float scale = (float)target / (float)drawImage.Width;
				// Wide image. Example: drawRect (5, 29, 16, 19) and a 32×16 image give target 16,
				// scale 0.5 and scaleHeight 8, so the result is (5, 29 + 9 - 4, 16, 8) = (5, 34,
				// 16, 8).
				int scaleHeight = (int)(drawImage.Height * scale);

				// 送り値を更新
				result = new System.Drawing.Rectangle(drawRect.X, drawRect.Y + halbRectHeight - (scaleHeight >> 1), target, scaleHeight);
			}
			else
			{
				// センターになるように座標を算出
				float scale = (float)target / (float)drawImage.Height;
				// Tall or square image. Example: a 32×32 image in the same drawRect gives
				// scaleWidth 16, so the result is (5 + 8 - 8, 29, 16, 16) = (5, 29, 16, 16).
				int scaleWidth = (int)(drawImage.Width * scale);
				
				// 送り値を更新
				result = new System.Drawing.Rectangle(drawRect.X + halbRectWidth - (scaleWidth >> 1), drawRect.Y, scaleWidth, target);
			}
			return result;
		}
		#endregion

		#region クラス公開プロパティ
		#endregion
  
		#region クラス プロパティ
		#endregion
  
		#region クラス内部で使用するイベント定義
		#endregion
  
		#region クラス公開メソッド
		#endregion
  
		#region クラス内部メソッド
		#endregion

	}
}
