/*
 * Fills a read-only grid with the rows of a table. In SQL mode it instead adds a text box and an
 * Execute button above the grid and shows whatever the typed statement returns. Both paths go
 * through showRows, which opens the stored connection if needed and loads the reader fully into a
 * new DataTable before binding it.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Elrevia.Data.Common;
using Elrevia.Data.Provider;

namespace Elrevia.Data.Explorer
{
	/// <summary>
	/// Shows the rows of a table or view, or, as a SQL window, the rows that the typed statement returns.
	/// </summary>
	public class TableViewerControl : UserControl
	{
		private BdpConnection connection;
		private DataGrid dataGrid;
		private TextBox sqlTextBox;

		public TableViewerControl()
		{
			this.dataGrid = new DataGrid();
			this.dataGrid.Dock = DockStyle.Fill;
			this.dataGrid.ReadOnly = true;
			this.dataGrid.CaptionVisible = false;
			this.Controls.Add(this.dataGrid);
		}

		public void ShowTable(BdpConnection connection, string tableName, bool showSQL)
		{
			this.connection = connection;
			if (showSQL)
			{
				Panel editor = new Panel();
				// Docked Top and added after the grid, so WinForms docks it first and the Fill
				// grid takes the area below.
				editor.Dock = DockStyle.Top;
				editor.Height = 120;
				this.sqlTextBox = new TextBox();
				this.sqlTextBox.Multiline = true;
				this.sqlTextBox.ScrollBars = ScrollBars.Both;
				this.sqlTextBox.Dock = DockStyle.Fill;
				Button executeButton = new Button();
				executeButton.Text = BdpResources.GetString("Explorer.Execute");
				executeButton.Dock = DockStyle.Right;
				executeButton.Click += new EventHandler(this.executeButton_Click);
				editor.Controls.Add(this.sqlTextBox);
				editor.Controls.Add(executeButton);
				this.Controls.Add(editor);
			}
			else
			{
				this.showRows(CommandType.TableDirect, tableName);
			}
		}

		private void showRows(CommandType commandType, string commandText)
		{
			// Opens only when not already Open, and never closes it, so later queries on this page
			// reuse the open connection.
			if (this.connection.State != ConnectionState.Open)
				this.connection.Open();
			BdpCommand command = new BdpCommand();
			command.CommandType = commandType;
			command.CommandText = commandText;
			command.Connection = this.connection;
			DataTable rows = new DataTable();
			// The whole reader is loaded before binding so it can be disposed here; the grid then
			// holds a detached table.
			using (IDataReader reader = command.ExecuteReader())
				rows.Load(reader);
			this.dataGrid.DataSource = rows;
		}

		private void executeButton_Click(object sender, EventArgs e)
		{
			try
			{
				// If the statement fails, the message is shown and the grid keeps its previous
				// rows, since DataSource is set only after a full load.
				this.showRows(CommandType.Text, this.sqlTextBox.Text);
			}
			catch (Exception ex)
			{
				DEUtils.ShowErrorMessage(ex.Message);
			}
		}
	}
}
