/*
 * Shows WinForms message boxes that all carry one caption. The caption is read from resources into
 * a static field.
 */
using System.Windows.Forms;
using Elrevia.Data.Common;

namespace Elrevia.Data.Explorer
{
	public class DEUtils
	{
		public static void ShowMessage(string message)
		{
			MessageBox.Show(message, cstrMESSAGE_BOXTITLE);
		}

		public static void ShowErrorMessage(string message)
		{
			MessageBox.Show(message, cstrMESSAGE_BOXTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
        
		/// <summary>
		/// Returns the button the user pressed, DialogResult.Yes or DialogResult.No.
		/// </summary>
		public static DialogResult ShowYesNo(string message)
		{
			return MessageBox.Show(message, cstrMESSAGE_BOXTITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
		}

		private static string cstrMESSAGE_BOXTITLE = BdpResources.GetString("Explorer.Caption");
	}
}
