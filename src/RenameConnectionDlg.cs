/*
 * Builds a small fixed tool window whose text box starts with the connection's current name, with
 * OK and Cancel below. After the modal dialog returns OK, the caller reads the new name from
 * GetRenameText.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Elrevia.Data.Common;

namespace Elrevia.Data.Explorer
{
	/// <summary>
	/// Asks a new name for a connection, starting from its current one.
	/// </summary>
	public class RenameConnectionDlg : Form
	{
		private TextBox nameTextBox;

		public RenameConnectionDlg(string connectionName)
		{
			this.Text = BdpResources.GetString("RenameConnection.Caption");
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(290, 78);
			this.nameTextBox = new TextBox();
			this.nameTextBox.Text = connectionName;
			this.nameTextBox.SetBounds(8, 12, 274, 20);
			Button okButton = new Button();
			okButton.Text = BdpResources.GetString("Dialog.OK");
			okButton.DialogResult = DialogResult.OK;
			okButton.SetBounds(126, 44, 75, 24);
			Button cancelButton = new Button();
			cancelButton.Text = BdpResources.GetString("Dialog.Cancel");
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.SetBounds(207, 44, 75, 24);
			this.Controls.Add(this.nameTextBox);
			this.Controls.Add(okButton);
			this.Controls.Add(cancelButton);
			// Enter confirms and Escape cancels, each closing the dialog with that button's
			// DialogResult.
			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;
		}

		public string GetRenameText()
		{
			// Surrounding spaces are dropped, so "  db1 " comes back as "db1"; an entry of only
			// spaces gives an empty string.
			return this.nameTextBox.Text.Trim();
		}
	}
}
