/*
 * Shows a connection string object in a property grid with OK and Cancel buttons. The grid writes
 * each change straight into the object it was handed, and the dialog result tells the caller
 * whether to keep it. The index constructor hands in a field-by-field copy of a stored connection
 * instead. After OK, the caller reads that copy back through ConnectionString.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Elrevia.Data.Common;
using Elrevia.Data.Design;

namespace Elrevia.Data.Explorer
{
	/// <summary>
	/// Edits a connection string object in a property grid.
	/// </summary>
	public class EditConnectionDlg : Form
	{
		private BdpConnectionString connectionString;

		/// <summary>
		/// Edits the given object in place.
		/// </summary>
		public EditConnectionDlg(BdpConnectionString connectionString)
		{
			this.connectionString = connectionString;
			this.Text = BdpResources.GetString("EditConnection.Caption");
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(400, 360);
			PropertyGrid propertyGrid = new PropertyGrid();
			propertyGrid.SetBounds(8, 8, 384, 310);
			// Anchored on all four sides, so the grid grows with the dialog while the bottom-right
			// buttons keep their corner.
			propertyGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			propertyGrid.SelectedObject = connectionString;
			this.Controls.Add(propertyGrid);
			Button okButton = new Button();
			okButton.Text = BdpResources.GetString("Dialog.OK");
			okButton.DialogResult = DialogResult.OK;
			okButton.SetBounds(236, 328, 75, 24);
			okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Button cancelButton = new Button();
			cancelButton.Text = BdpResources.GetString("Dialog.Cancel");
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.SetBounds(317, 328, 75, 24);
			cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.Controls.Add(okButton);
			this.Controls.Add(cancelButton);
			// Enter and Escape press these buttons, and their DialogResult values end a modal
			// ShowDialog with OK or Cancel.
			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;
		}

		/// <summary>
		/// Edits a copy of the stored connection at index, so nothing changes until the caller stores it.
		/// </summary>
		public EditConnectionDlg(int index) : this(copyOf(BdpConnectionManager.ConnectionStrings[index]))
		{
		}

		/// <summary>
		/// Only these four properties are carried over; anything else the source holds starts at
		/// the new object's defaults.
		/// </summary>
		private static BdpConnectionString copyOf(BdpConnectionString source)
		{
			BdpConnectionString copy = new BdpConnectionString();
			copy.Name = source.Name;
			copy.Provider = source.Provider;
			copy.ConnectionString = source.ConnectionString;
			copy.ConnectionOptions = source.ConnectionOptions;
			return copy;
		}

		public BdpConnectionString ConnectionString
		{
			get
			{
				return this.connectionString;
			}
		}
	}
}
