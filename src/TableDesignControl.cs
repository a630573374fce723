/*
 * Edits, through a grid, an in-memory table of column definitions with one row per column of the
 * table being designed. ShowTableDesign must run first: it records the page, connection and table
 * name and, for an existing table, loads the rows from the provider's column metadata and accepts
 * them. Save commits the pending grid edit and asks for a name if the table is new. It then runs
 * each DDL statement the provider's schema creator builds from the rows and accepts the changes.
 * For a new table it also renames the tab and notifies the designer events listener.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Elrevia.Data.Common;
using Elrevia.Data.Provider;
using Elrevia.Data.Schema;

namespace Elrevia.Data.Explorer
{
	/// <summary>
	/// Designs the columns of a new or existing table: one grid row a column (name, type, size, scale,
	/// allows null, auto-increment). Save runs the DDL that the provider makes from the rows' states.
	/// </summary>
	public class TableDesignControl : UserControl
	{
		/// <summary>
		/// The choices offered in the Type column's drop-down, in this order.
		/// </summary>
		private static readonly string[] typeNames = { "int", "bigint", "smallint", "tinyint", "decimal", "float", "double",
			"char", "varchar", "text", "date", "datetime", "timestamp", "blob" };

		/// <summary>
		/// Its rows are passed whole to GetDDL; AcceptChanges after loading and after each
		/// successful save resets every row to unchanged.
		/// </summary>
		public DataTable dataTable1;
		private DataSet dataSet1;
		private Panel gridPanel;
		private DataGrid dataGrid;
		private Button saveButton;
		private ITableDesignerEvents events;
		private TabPage page;
		private BdpConnection connection;
		private string tableName;

		public TableDesignControl(ITableDesignerEvents events)
		{
			this.events = events;
			this.dataTable1 = new DataTable("Columns");
			this.dataTable1.Columns.Add("ColumnName", typeof(string));
			this.dataTable1.Columns.Add("DataType", typeof(string));
			this.dataTable1.Columns.Add("Size", typeof(long));
			this.dataTable1.Columns.Add("Scale", typeof(long));
			// New rows start as nullable and not auto-increment until the user changes them.
			this.dataTable1.Columns.Add("AllowNull", typeof(bool)).DefaultValue = true;
			this.dataTable1.Columns.Add("AutoIncrement", typeof(bool)).DefaultValue = false;
			this.dataSet1 = new DataSet();
			this.dataSet1.Tables.Add(this.dataTable1);

			this.dataGrid = new DataGrid();
			this.dataGrid.Dock = DockStyle.Fill;
			this.dataGrid.CaptionVisible = false;
			// BooleanGridCheck reads the rows from the grid's DataSet, so the source is set before the styles.
			this.dataGrid.DataSource = this.dataSet1;
			this.dataGrid.DataMember = "Columns";
			DataGridTableStyle style = new DataGridTableStyle();
			style.MappingName = "Columns";
			style.GridColumnStyles.Add(this.textColumn("ColumnName", "Name", 140));
			DataGridComboBoxColumn typeColumn = new DataGridComboBoxColumn(new ComboValueChanged(this.typeChanging));
			typeColumn.MappingName = "DataType";
			typeColumn.HeaderText = "Type";
			typeColumn.Width = 100;
			typeColumn.NullText = "";
			typeColumn.m_Combo.Items.AddRange(typeNames);
			style.GridColumnStyles.Add(typeColumn);
			style.GridColumnStyles.Add(this.textColumn("Size", "Size", 60));
			style.GridColumnStyles.Add(this.textColumn("Scale", "Scale", 60));
			BooleanGridCheck allowNull = new BooleanGridCheck(4);
			allowNull.MappingName = "AllowNull";
			allowNull.HeaderText = "Allow Null";
			allowNull.Width = 70;
			style.GridColumnStyles.Add(allowNull);
			BooleanGridCheck autoIncrement = new BooleanGridCheck(5);
			autoIncrement.MappingName = "AutoIncrement";
			autoIncrement.HeaderText = "Auto Increment";
			autoIncrement.Width = 90;
			style.GridColumnStyles.Add(autoIncrement);
			// The style applies only because its MappingName matches the DataTable's name,
			// "Columns", which is also the grid's DataMember.
			this.dataGrid.TableStyles.Add(style);

			// The check boxes sit on the grid, the grid in this panel, the panel in the control.
			this.gridPanel = new Panel();
			this.gridPanel.Dock = DockStyle.Fill;
			this.gridPanel.Controls.Add(this.dataGrid);
			this.saveButton = new Button();
			this.saveButton.Text = BdpResources.GetString("TableDesign.Save");
			this.saveButton.Dock = DockStyle.Bottom;
			this.saveButton.Click += new EventHandler(this.saveButton_Click);
			// The Fill panel is added before the Bottom button because WinForms docks later-added
			// controls first. In the other order the panel would take the whole area and lie under
			// the button.
			this.Controls.Add(this.gridPanel);
			this.Controls.Add(this.saveButton);
		}

		private DataGridTextBoxColumn textColumn(string mappingName, string headerText, int width)
		{
			DataGridTextBoxColumn column = new DataGridTextBoxColumn();
			column.MappingName = mappingName;
			column.HeaderText = headerText;
			column.Width = width;
			column.NullText = "";
			return column;
		}

		private void typeChanging(int row, string text)
		{
		}

		/// <summary>
		/// An empty tableName designs a new table; otherwise the table's columns are loaded.
		/// </summary>
		public void ShowTableDesign(TabPage page, BdpConnection connection, string caption, string tableName)
		{
			this.page = page;
			this.connection = connection;
			this.tableName = tableName;
			if (tableName != "")
			{
				// Values are copied by position through ItemArray, so the metadata table's column
				// order decides which field lands in name, type, size and so on. A row with more
				// values than dataTable1 has columns makes Add throw.
				DataTable columns = connection.GetMetaData().GetColumns(tableName, "", ColumnType.Columns);
				foreach (DataRow row in columns.Rows)
					this.dataTable1.Rows.Add(row.ItemArray);
				// Without this, every loaded row would stay in the Added state when the table
				// reaches GetDDL.
				this.dataTable1.AcceptChanges();
			}
		}

		/// <summary>
		/// The name as the explorer's tree shows the new table, so that dropping it closes this page.
		/// </summary>
		private string shownName(string name)
		{
			// Scans the provider's table list for an exact, case-sensitive TableName match and
			// quotes it with its schema. With no match, the bare name comes back unchanged.
			ISQLMetaData metaData = this.connection.GetMetaData();
			foreach (DataRow row in metaData.GetTables("", TableType.Tables).Rows)
			{
				if (row["TableName"].ToString() == name)
					return BdpMetaDataHelper.GetQuotedName(metaData, metaData, row["SchemaName"].ToString(), name);
			}
			return name;
		}

		private void saveButton_Click(object sender, EventArgs e)
		{
			try
			{
				// Pushes the cell still being edited into dataTable1 first; otherwise that value
				// would be missing from the DDL.
				this.BindingContext[this.dataSet1, "Columns"].EndCurrentEdit();
				string name = this.tableName;
				if (name == "")
				{
					NewTableNameDlg dlg = new NewTableNameDlg();
					if (dlg.ShowDialog(this) == DialogResult.OK)
						name = dlg.GetName();
					// Disposed here because a form shown with ShowDialog is only hidden, not
					// disposed, when it closes.
					dlg.Dispose();
					// Covers both a cancelled dialog and an empty name from it: no statement is
					// run.
					if (name == "")
						return;
				}
				ISQLSchemaCreate creator = this.connection.GetMetaData().GetSchemaCreate();
				// Each statement runs as its own command, in the order given. If one throws, those
				// before it have already run and the rows are not accepted.
				foreach (string ddl in creator.GetDDL(ObjectType.Table, name, "", this.dataTable1))
				{
					BdpCommand command = new BdpCommand();
					command.CommandText = ddl;
					command.Connection = this.connection;
					command.ExecuteNonQuery();
				}
				// Reached only when every statement ran, so after a failed save the rows keep
				// their edit states and the next save builds from them again.
				this.dataTable1.AcceptChanges();
				// Tested before tableName is set, so the renaming and the event happen only on the
				// first save of a new table; later saves treat it as existing.
				if (this.tableName == "")
				{
					this.tableName = name;
					this.page.Text = BdpResources.GetString("Explorer.Control.TableDesign") + name;
					this.events.PageNameChanged(this.page.Text, this.shownName(name));
				}
			}
			catch (Exception ex)
			{
				// Any failure from the dialog, the metadata or a statement is shown as a message
				// instead of leaving the click handler.
				DEUtils.ShowErrorMessage(ex.Message);
			}
		}
	}
}
