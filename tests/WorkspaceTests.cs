/*
 * Drives the explorer's workspace tabs through a started Harness: SQL windows, data and parameter
 * views, the table designer, dropping tables and closing tabs. Each test picks tree nodes by path,
 * clicks menu items by field name, and checks tab titles, grid rows and the MySQL schema through
 * Harness.Scalar. Dialogs raised during a click are answered by handlers set up beforehand with
 * Harness.Answer or Harness.AnswerMessage, so those calls must come before the click that shows
 * the dialog. The static helpers find controls on the selected tab and invoke protected members by
 * reflection.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using Elrevia.Data.Common;
using Xunit;

namespace Elrevia.Data.Explorer.Tests
{
	public class WorkspaceTests
	{
		/// <summary>
		/// Titles of data and parameter tabs on the TestBdp connection start with this, followed by
		/// the schema-qualified object name.
		/// </summary>
		const string Prefix = "BDP Providers:TestBdp: ";

		/// <summary>
		/// Tab titles in display order, copied into a string array so Assert.Equal can compare them
		/// element by element.
		/// </summary>
		static string[] TabTexts(Harness h)
		{
			ArrayList texts = new ArrayList();
			foreach (TabPage page in h.Tabs.TabPages)
				texts.Add(page.Text);
			return (string[])texts.ToArray(typeof(string));
		}

		/// <summary>
		/// The rows shown on a page are the DataTable bound to its first DataGrid; a grid bound to
		/// anything else throws on the cast.
		/// </summary>
		static DataTable GridRows(TabPage page)
		{
			return (DataTable)((DataGrid)Harness.Find(page, typeof(DataGrid))).DataSource;
		}

		/// <summary>
		/// OnDoubleClick is protected, so it is invoked by reflection; the node is selected first
		/// so the double-click lands on it.
		/// </summary>
		static void DoubleClick(Harness h, TreeNode node)
		{
			h.Tree.SelectedNode = node;
			typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(h.Tree, new object[] { EventArgs.Empty });
		}

		static TableDesignControl Designer(Harness h)
		{
			return (TableDesignControl)Harness.Find(h.Tabs.SelectedTab, typeof(TableDesignControl));
		}

		/// <summary>
		/// The first Button found in the designer is taken as its save button.
		/// </summary>
		static void Save(TableDesignControl designer)
		{
			((Button)Harness.Find(designer, typeof(Button))).PerformClick();
		}

		[Fact]
		public void SqlWindowsAreNumberedRunQueriesAndShowErrors()
		{
			using (Harness h = new Harness().Start())
			{
				// Restarting the count makes the two windows Query1 and Query2.
				h.Explorer.ResetSQLWCount(true);
				TreeNode connection = h.Node("BDP Providers", "MySQL", "TestBdp");
				h.Click(connection, "miConnectionSQLWindow");
				h.Click(connection, "miConnectionSQLWindow");
				Assert.Equal(new[] { "Query1: TestBdp", "Query2: TestBdp" }, TabTexts(h));
				TabPage page = h.Tabs.SelectedTab;
				// The first Panel on the page holds the query TextBox and the run Button.
				Control editor = Harness.Find(page, typeof(Panel));
				Harness.Find(editor, typeof(TextBox)).Text = "SELECT name FROM customers ORDER BY name";
				((Button)Harness.Find(editor, typeof(Button))).PerformClick();
				// The query orders by name, so Ada is row 0 of the two customers.
				Assert.Equal("Ada", GridRows(page).Rows[0][0]);
				Assert.Equal(2, GridRows(page).Rows.Count);
				// The handler is set up before the failing run; the list collects the message
				// text, which must name the unknown column.
				ArrayList message = Harness.AnswerMessage(DialogResult.OK);
				Harness.Find(editor, typeof(TextBox)).Text = "SELECT nothing FROM customers";
				((Button)Harness.Find(editor, typeof(Button))).PerformClick();
				Assert.Contains("nothing", (string)message[0]);
			}
		}

		[Fact]
		public void RetrieveDataOfTableAndViewByMenuAndDoubleClickReplacesTheTab()
		{
			using (Harness h = new Harness().Start())
			{
				h.Click(h.Node("BDP Providers", "MySQL", "TestBdp", "Tables", "explorer_test.orders"), "miTableRetrieveData");
				Assert.Equal(3, GridRows(h.Tabs.SelectedTab).Rows.Count);
				TabPage first = h.Tabs.SelectedTab;
				// Double-clicking the same table replaces its tab instead of adding one, so only
				// two tabs remain and the first of them is a new page.
				DoubleClick(h, h.Node("BDP Providers", "MySQL", "TestBdp", "Tables", "explorer_test.orders"));
				h.Click(h.Node("BDP Providers", "MySQL", "TestBdp", "Views", "explorer_test.customer_names"), "miViewRetrieveData");
				DoubleClick(h, h.Node("BDP Providers", "MySQL", "TestBdp", "Views", "explorer_test.customer_names"));
				Assert.Equal(new[] { Prefix + "explorer_test.orders", Prefix + "explorer_test.customer_names" }, TabTexts(h));
				Assert.NotSame(first, h.Tabs.TabPages[0]);
				Assert.Equal("Ada", GridRows(h.Tabs.SelectedTab).Rows[0]["name"]);
			}
		}

		[Fact]
		public void ViewParametersOfProcedureByMenuAndFunctionByDoubleClick()
		{
			using (Harness h = new Harness().Start())
			{
				// Parameter rows carry ParamName, DataType and Direction; a function's first row
				// is its RETURN value.
				h.Click(h.Node("BDP Providers", "MySQL", "TestBdp", "Procedures", "explorer_test.add_order"), "miViewParameters");
				DataTable parameters = GridRows(h.Tabs.SelectedTab);
				Assert.Equal("p_customer", parameters.Rows[0]["ParamName"]);
				Assert.Equal("decimal(10,2)", parameters.Rows[1]["DataType"]);
				Assert.Equal("IN", parameters.Rows[1]["Direction"]);
				DoubleClick(h, h.Node("BDP Providers", "MySQL", "TestBdp", "Functions", "explorer_test.customer_total"));
				Assert.Equal(new[] { Prefix + "explorer_test.add_order", Prefix + "explorer_test.customer_total" }, TabTexts(h));
				Assert.Equal("RETURN", GridRows(h.Tabs.SelectedTab).Rows[0]["Direction"]);
			}
		}

		[Fact]
		public void NewTableIsCreatedNamedAndShownAfterRefresh()
		{
			using (Harness h = new Harness().Start())
			{
				TreeNode tables = h.Node("BDP Providers", "MySQL", "TestBdp", "Tables");
				h.Click(tables, "menuItemNewTable");
				Assert.Equal("Table Design: TestBdp", h.Tabs.SelectedTab.Text);
				TableDesignControl designer = Designer(h);
				// Row values go in column order: name, type, size, a fourth value left null,
				// AllowNull, AutoIncrement.
				designer.dataTable1.Rows.Add("id", "int", null, null, false, true);
				designer.dataTable1.Rows.Add("title", "varchar", 30, null, true, false);
				// The name dialog opens during Save, so its handler is set up first; it types the
				// name and presses OK.
				Harness.Answer("NewTableNameDlg", delegate(Form form)
				{
					Harness.Find(form, typeof(TextBox)).Text = "books";
					Harness.Press(form, "OK");
				});
				Save(designer);
				// Saving renames the tab from the connection to the table, and size 30 on varchar
				// gives varchar(30).
				Assert.Equal("Table Design: books", h.Tabs.SelectedTab.Text);
				Assert.Equal("varchar(30)", Harness.Scalar(Harness.Database, "SELECT COLUMN_TYPE FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'books' AND COLUMN_NAME = 'title'"));
				// menuItem2 reloads the Tables folder; a table's children list Indices first, then
				// its columns.
				h.Click(tables, "menuItem2");
				Assert.Equal(new[] { "Indices", "id", "title" }, h.Children("BDP Providers", "MySQL", "TestBdp", "Tables", "explorer_test.books"));
				// Yes confirms the drop from menuItem4, which also closes the designer tab,
				// leaving no tabs.
				Harness.AnswerMessage(DialogResult.Yes);
				h.Click(h.Node("BDP Providers", "MySQL", "TestBdp", "Tables", "explorer_test.books"), "menuItem4");
				Assert.Empty(h.Tabs.TabPages);
			}
		}

		/// <summary>
		/// Selecting the page first makes Designer return that page's control; one column is added,
		/// the name dialog is answered and the design is saved.
		/// </summary>
		static void SaveNew(Harness h, TabPage page, string name)
		{
			h.Tabs.SelectedTab = page;
			Designer(h).dataTable1.Rows.Add("id", "int", null, null, false, false);
			Harness.Answer("NewTableNameDlg", delegate(Form form)
			{
				Harness.Find(form, typeof(TextBox)).Text = name;
				Harness.Press(form, "OK");
			});
			Save(Designer(h));
		}

		[Fact]
		public void TwoNewTableDesignersKeepTheNamesTheyWereSavedUnder()
		{
			using (Harness h = new Harness().Start())
			{
				h.Click(h.Node("BDP Providers", "MySQL", "TestBdp", "Tables"), "menuItemNewTable");
				h.Click(h.Node("BDP Providers", "MySQL", "CopyBdp", "Tables"), "menuItemNewTable");
				ArrayList unnamed = new ArrayList();
				// The Hashtable keys are the still unnamed designer pages, both reachable through
				// the selected designer; Hashtable order is not guaranteed to follow creation
				// order, so which page belongs to which connection is not fixed.
				foreach (DictionaryEntry entry in (Hashtable)Harness.Field(Harness.Field(Designer(h), "events"), "m_pageArray"))
					unnamed.Add(entry.Key);
				// The page the record lists last is saved first, so relabelling the first unnamed page is wrong.
				TabPage gadgets = (TabPage)unnamed[1], widgets = (TabPage)unnamed[0];
				// The connection is read from the title, e.g. "Table Design: CopyBdp" yields
				// "CopyBdp" after the ": ".
				string connection = gadgets.Text.Substring(gadgets.Text.IndexOf(": ") + 2);
				SaveNew(h, gadgets, "gadgets");
				SaveNew(h, widgets, "widgets");
				TreeNode tables = h.Node("BDP Providers", "MySQL", connection, "Tables");
				h.Click(tables, "menuItem2");
				Harness.AnswerMessage(DialogResult.Yes);
				// The gadgets table lives in the schema of the connection its designer came from;
				// after dropping it, only the widgets designer must remain.
				h.Click(h.Node("BDP Providers", "MySQL", connection, "Tables", (connection == "TestBdp" ? Harness.Database : Harness.CopyDatabase) + ".gadgets"), "menuItem4");
				Assert.Equal(new[] { "Table Design: widgets" }, TabTexts(h));
			}
		}

		[Fact]
		public void AlterTableAddsChangesAndDeletesColumns()
		{
			using (Harness h = new Harness().Start())
			{
				TreeNode customers = h.Node("BDP Providers", "MySQL", "TestBdp", "Tables", "explorer_test.customers");
				h.Click(customers, "menuItem3");
				TableDesignControl designer = Designer(h);
				// The rows are id, name, city before any change.
				Assert.Equal(3, designer.dataTable1.Rows.Count);
				DataGrid grid = (DataGrid)Harness.Find(designer, typeof(DataGrid));
				// city becomes town with size 60; row 1, name, is deleted while it is the grid's
				// current row.
				designer.dataTable1.Rows[2]["ColumnName"] = "town";
				designer.dataTable1.Rows[2]["Size"] = 60;
				grid.CurrentRowIndex = 1;
				designer.dataTable1.Rows[1].Delete();
				// email has no type, so the first Save fails with one message and the table keeps
				// id, name, city.
				designer.dataTable1.Rows.Add("email", null, 80, null, true, false);
				designer.dataTable1.Rows.Add("phone", "varchar", 20, null, false, false);
				// Grid rows are id, town, email, phone; the deleted row stays in the table until Save.
				Assert.False(((CheckBox)Harness.Call(grid.TableStyles[0].GridColumnStyles[4], "getCheckBox", 3)).Checked);
				((CheckBox)Harness.Call(grid.TableStyles[0].GridColumnStyles[4], "getCheckBox", 1)).CheckState = CheckState.Unchecked;
				// Grid row 1 is town, whose AllowNull was just cleared to ask for NOT NULL, so the
				// NULL cities are filled first and every existing row holds a value.
				Harness.Sql(Harness.Database, "UPDATE customers SET city = 'Paris' WHERE city IS NULL");
				ArrayList message = Harness.AnswerMessage(DialogResult.OK);
				Save(designer);
				Assert.Single(message);
				Assert.Equal(new[] { "Indices", "id", "name", "city" }, h.Children("BDP Providers", "MySQL", "TestBdp", "Tables", "explorer_test.customers"));
				// Rows[3] is email, since the deleted name row still occupies index 1; giving
				// email a type lets the second Save pass.
				designer.dataTable1.Rows[3]["DataType"] = "varchar";
				Save(designer);
				h.Click(customers, "miTableRefresh");
				Assert.Equal(new[] { "Indices", "id", "town", "email", "phone" }, Harness.Texts(customers));
				Assert.Equal("NO", Harness.Scalar(Harness.Database, "SELECT IS_NULLABLE FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'customers' AND COLUMN_NAME = 'town'"));
				Assert.Equal("varchar(60)", Harness.Scalar(Harness.Database, "SELECT COLUMN_TYPE FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'customers' AND COLUMN_NAME = 'town'"));
				// Opening the designer again for the same table reuses its tab.
				h.Click(customers, "menuItem3");
				Assert.Single(h.Tabs.TabPages);
			}
		}

		[Fact]
		public void DropTableRemovesItAndClosesItsTabsWithoutError()
		{
			using (Harness h = new Harness().Start())
			{
				TreeNode orders = h.Node("BDP Providers", "MySQL", "TestBdp", "Tables", "explorer_test.orders");
				// orders gets a data tab and a designer tab; customers gets a data tab.
				h.Click(orders, "miTableRetrieveData");
				h.Click(orders, "menuItem3");
				h.Click(h.Node("BDP Providers", "MySQL", "TestBdp", "Tables", "explorer_test.customers"), "miTableRetrieveData");
				ArrayList messages = new ArrayList();
				// Yes answers the drop confirmation; the nested handler answers any later message
				// into the same list, so a list holding only the confirmation shows that no error
				// followed.
				Harness.AnswerMessage(DialogResult.Yes, messages, delegate { Harness.AnswerMessage(DialogResult.OK, messages, null); });
				h.Click(orders, "menuItem4");
				Assert.Equal(new object[] { String.Format(BdpResources.GetString("Explorer.Control.ConfirmDropTable"), "explorer_test.orders") }, messages.ToArray());
				Assert.Equal(0L, Convert.ToInt64(Harness.Scalar(Harness.Database, "SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'orders'")));
				Assert.Equal(new[] { "explorer_test.customers" }, Harness.Texts(h.Node("BDP Providers", "MySQL", "TestBdp", "Tables")));
				// Both orders tabs close; the customers tab stays.
				Assert.Equal(new[] { Prefix + "explorer_test.customers" }, TabTexts(h));
			}
		}

		[Fact]
		public void CloseWorkspaceTabFromItsMenuAndWithCtrlF4()
		{
			using (Harness h = new Harness().Start())
			{
				h.Click(h.Node("BDP Providers", "MySQL", "TestBdp", "Tables", "explorer_test.orders"), "miTableRetrieveData");
				h.Click(h.Node("BDP Providers", "MySQL", "TestBdp", "Tables", "explorer_test.customers"), "miTableRetrieveData");
				h.Tabs.SelectedIndex = 0;
				// The first item of the tab strip's menu closes the selected tab, here the orders
				// one.
				h.Tabs.ContextMenu.MenuItems[0].PerformClick();
				Assert.Equal(new[] { Prefix + "explorer_test.customers" }, TabTexts(h));
				Assert.True(h.Tabs.SelectedTab.Visible);
				Control grid = Harness.Find(h.Tabs.SelectedTab, typeof(DataGrid));
				grid.Focus();
				// ProcessCmdKey is protected, so it is invoked by reflection with Ctrl+F4 as the
				// key data; true means the key was handled, and the last tab must close.
				Message message = Message.Create(grid.Handle, 0x100, (IntPtr)Keys.F4, IntPtr.Zero);
				MethodInfo processCmdKey = typeof(Control).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance);
				Assert.True((bool)processCmdKey.Invoke(grid, new object[] { message, Keys.Control | Keys.F4 }));
				Assert.Empty(h.Tabs.TabPages);
			}
		}

		[Fact]
		public void AllowNullAndAutoIncrementExcludeEachOther()
		{
			using (Harness h = new Harness().Start())
			{
				h.Click(h.Node("BDP Providers", "MySQL", "TestBdp", "Tables", "explorer_test.customers"), "menuItem3");
				TableDesignControl designer = Designer(h);
				DataGrid grid = (DataGrid)Harness.Find(designer, typeof(DataGrid));
				CheckBox[] allowNull = new CheckBox[3], autoIncrement = new CheckBox[3];
				for (int row = 0; row < 3; row++)
				{
					allowNull[row] = (CheckBox)Harness.Call(grid.TableStyles[0].GridColumnStyles[4], "getCheckBox", row);
					autoIncrement[row] = (CheckBox)Harness.Call(grid.TableStyles[0].GridColumnStyles[5], "getCheckBox", row);
				}
				// Only row 2, city, starts nullable.
				Assert.Equal(new[] { false, false, true }, new[] { allowNull[0].Checked, allowNull[1].Checked, allowNull[2].Checked });
				ArrayList message = Harness.AnswerMessage(DialogResult.OK);
				// Checking AllowNull on row 0 is refused with the TableDesign.Nullable message,
				// and both the box and the row value go back to false.
				allowNull[0].CheckState = CheckState.Checked;
				Assert.Equal(new object[] { BdpResources.GetString("TableDesign.Nullable") }, message.ToArray());
				Assert.False(allowNull[0].Checked);
				Assert.Equal(false, designer.dataTable1.Rows[0]["AllowNull"]);
				// Checking AutoIncrement on row 2 clears its AllowNull.
				autoIncrement[2].CheckState = CheckState.Checked;
				Assert.False(allowNull[2].Checked);
				// The grid's current row is now 2; deleting row 0 takes row 0's boxes.
				designer.dataTable1.Rows[0].Delete();
				// The boxes shift up with the rows: the box that belonged to row 1 is now returned
				// for row 0.
				Assert.Same(allowNull[1], Harness.Call(grid.TableStyles[0].GridColumnStyles[4], "getCheckBox", 0));
			}
		}

		[Fact]
		public void TypeComboWritesOnlyACommittedChoice()
		{
			using (Harness h = new Harness().Start())
			{
				h.Click(h.Node("BDP Providers", "MySQL", "TestBdp", "Tables", "explorer_test.customers"), "menuItem3");
				TableDesignControl designer = Designer(h);
				DataGrid grid = (DataGrid)Harness.Find(designer, typeof(DataGrid));
				DataGridComboBoxColumn column = (DataGridComboBoxColumn)grid.TableStyles[0].GridColumnStyles[1];
				CurrencyManager rows = (CurrencyManager)designer.BindingContext[grid.DataSource, grid.DataMember];
				ComboBox combo = (ComboBox)Harness.Field(column, "m_Combo");
				// Typing text alone does not count as a choice: Commit returns true yet leaves int
				// in the row.
				combo.Text = "bigint";
				Assert.Equal(true, Harness.Call(column, "Commit", rows, 0));
				Assert.Equal("int", designer.dataTable1.Rows[0]["DataType"]);
				// Once SelectionChangeCommitted is raised, the next Commit writes bigint.
				Harness.Call(column, "OnCboSelectionChangeCommitted", combo, EventArgs.Empty);
				Harness.Call(column, "Commit", rows, 0);
				Assert.Equal("bigint", designer.dataTable1.Rows[0]["DataType"]);
			}
		}
	}
}
