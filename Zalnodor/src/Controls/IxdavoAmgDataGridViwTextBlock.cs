/*
 * Defines a text column whose cells are the two-line replacement cells. Its properties read and
 * write the column's CellTemplate, so they set the defaults that rows added afterwards clone. The
 * icon delegate given to the constructor is passed to the template and also kept for IconImage.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Zalnodor.Controls
{
	/// <summary>
	/// AmgDataGridViewにて使用する旧と新を表示するためのセル
	/// </summary>
	public class IxdavoAmgDataGridViwTextBlock : System.Windows.Forms.DataGridViewTextBoxColumn
	{
		/// <summary>アイコン画像を作成するために必要な処理</summary>
		private IxdavoAmgReplaceDataGridView.GetReplaceIconImageDelegate GetReplaceIconImageMethod;

		/// <summary>
		/// GetReplaceIconImage may be null, in which case IconImage returns null. MinimumWidth can
		/// be changed afterwards, as the grid's AddColumn does when it is given a minimum above 2.
		/// </summary>
		public IxdavoAmgDataGridViwTextBlock(IxdavoAmgReplaceDataGridView.GetReplaceIconImageDelegate GetReplaceIconImage)
		{
			// デフォルトを新しく作成したセルにして最少サイズを指定して記憶をしておく
			this.CellTemplate = new IxdavoAmgDataGridViewTextBlockCell();
			((IxdavoAmgDataGridViewTextBlockCell)this.CellTemplate).Setup(GetReplaceIconImage);
			this.MinimumWidth = 50;
			this.GetReplaceIconImageMethod = GetReplaceIconImage;
		}

		/// <summary>
		/// 列にデフォルト設定
		/// </summary>
		public override DataGridViewCell CellTemplate
		{
			get { return base.CellTemplate; }
			set
			{
				// 専用のセル以外が指定された場合は例外とする
				if (!(value is IxdavoAmgDataGridViewTextBlockCell))
				{
					// Rejecting other cell types keeps every cast to
					// IxdavoAmgDataGridViewTextBlockCell in this class valid; the constructor's
					// own assignment also passes through this check.
					throw new System.InvalidCastException("Not \"IxdavoAmgDataGridViewTextBlockCell\"");
				}
				base.CellTemplate = value;
			}
		}
		
		/// <summary>
		/// 表示文字情報
		/// </summary>
		public string NowText
		{
			get{return ((IxdavoAmgDataGridViewTextBlockCell)this.CellTemplate).NowText;}
			set
			{
				// Only the template changes; cells already in rows keep their own text.
				if ( this.NowText == value) return;
				((IxdavoAmgDataGridViewTextBlockCell)this.CellTemplate).NowText = value;
			}
		}
		
		/// <summary>
		/// 置き換えを行う文字情報
		/// </summary>
		public string NewText
		{
			get{return ((IxdavoAmgDataGridViewTextBlockCell)this.CellTemplate).NewText;}
			set
			{
				if ( this.NewText == value) return;
				((IxdavoAmgDataGridViewTextBlockCell)this.CellTemplate).NewText = value;
			}
		}
		
		/// <summary>
		/// 表示するアイコン情報
		/// </summary>
		public System.Drawing.Image IconImage
		{
			get
			{
				// GetReplaceIconImageMethod から画像を取得する
				if (this.GetReplaceIconImageMethod != null) return this.GetReplaceIconImageMethod(((IxdavoAmgDataGridViewTextBlockCell)this.CellTemplate).IconType);
				return null;
			}
		}

		/// <summary>
		/// アイコンの状態
		/// </summary>
		public AmgReplaceIconImageType IconType
		{
			get{return ((IxdavoAmgDataGridViewTextBlockCell)this.CellTemplate).IconType;}
			set{((IxdavoAmgDataGridViewTextBlockCell)this.CellTemplate).IconType = value;}
		}
		
		#region アイコン画像情報
		#endregion
	}
}
