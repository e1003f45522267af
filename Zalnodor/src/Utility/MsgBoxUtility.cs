using System.Windows.Forms;

namespace Zalnodor.Utility
{
	/// <summary>
	/// Message boxes titled with the product name.
	/// </summary>
	public static class MsgBoxUtility
	{
		public static void ErrorAlert(string message)
		{
			MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public static void Alert(string message)
		{
			MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// Asks Yes/No; true for Yes.
		/// </summary>
		public static bool Confirm(string message)
		{
			return MessageBox.Show(message, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
		}
	}
}
