using System;
using System.Windows.Forms;
using Elrevia.Data.Provider;

namespace Elrevia.Data.Explorer
{
	/// <summary>
	/// Lists the parameters of a procedure or function: name, type and direction.
	/// </summary>
	public class StoredProcControl : UserControl
	{
		private DataGrid dataGrid;

		public StoredProcControl(BdpConnection connection, string procedureName)
		{
			this.dataGrid = new DataGrid();
			this.dataGrid.Dock = DockStyle.Fill;
			this.dataGrid.ReadOnly = true;
			this.dataGrid.CaptionVisible = false;
			this.Controls.Add(this.dataGrid);
		}

		public void ShowProcedure(TabPage page, BdpConnection connection, string procedureName)
		{
			this.dataGrid.DataSource = connection.GetMetaData().GetProcedureParams(procedureName, "");
		}
	}
}
