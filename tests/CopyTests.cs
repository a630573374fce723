/*
 * Tests table copying in three forms: copy and paste in the tree with a name prompt, BdpCopyTable
 * used on its own, and the data-migration tab with its trace. Dialogs are modal, so each answer is
 * queued through Harness before the click that shows the dialog. Chained answers queue the next
 * one from inside the previous one. Row counts are checked against the fixed rows that Harness
 * inserts: two customers and three orders.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Elrevia.Data.Common;
using Elrevia.Data.Provider;
using Xunit;

namespace Elrevia.Data.Explorer.Tests
{
	public class CopyTests
	{
		/// <summary>
		/// COUNT(*) is converted to long, so the asserts compare it with long literals such as 2L.
		/// </summary>
		static object Count(string database, string table)
		{
			return Convert.ToInt64(Harness.Scalar(database, "SELECT COUNT(*) FROM " + table));
		}

		/// <summary>
		/// Queues an answer to the next NewTableNameDlg: the name goes into the first TextBox found
		/// in it, then the button with that text is pressed.
		/// </summary>
		static void AnswerName(string name, string button)
		{
			Harness.Answer("NewTableNameDlg", delegate(Form form)
			{
				Harness.Find(form, typeof(TextBox)).Text = name;
				Harness.Press(form, button);
			});
		}

		[Fact]
		public void CopyAndPasteToAnotherConnectionRefusingAnInvalidName()
		{
			using (Harness h = new Harness().Start())
			{
				// The copy database starts empty; this table gives its Tables folder a node to
				// select as the paste target.
				Harness.Sql(Harness.CopyDatabase, "CREATE TABLE existing (id INT)");
				h.Click(h.Node("BDP Providers", "MySQL", "TestBdp", "Tables", "explorer_test.customers"), "menuItemCopy");
				TreeNode target = h.Node("BDP Providers", "MySQL", "CopyBdp", "Tables", "explorer_copy.existing");
				h.Tree.SelectedNode = target;
				Assert.True(h.Enabled("menuItemPaste"));
				ArrayList refused = new ArrayList();
				// The first name starts with a digit and is refused. Answering that message queues
				// the second, valid name, so each dialog is answered in the order it appears.
				AnswerName("1customers", "OK");
				Harness.AnswerMessage(DialogResult.OK, refused, delegate { AnswerName("customers_copy", "OK"); });
				h.Click(target, "menuItemPaste");
				Assert.Equal(new object[] { BdpResources.GetString("Explorer.TableNameInvalid") }, refused.ToArray());
				// customers holds two rows in Harness, and both were copied.
				Assert.Equal(2L, Count(Harness.CopyDatabase, "customers_copy"));
				Assert.Equal("Ada", Harness.Scalar(Harness.CopyDatabase, "SELECT name FROM customers_copy WHERE id = 1"));
				// One paste uses up the copied table: paste turns off while copy stays on.
				Assert.False(h.Enabled("menuItemPaste"));
				Assert.True(h.Enabled("menuItemCopy"));
			}
		}

		[Fact]
		public void PasteOnTheSameConnectionAndCancelCopiesNothing()
		{
			using (Harness h = new Harness().Start())
			{
				TreeNode orders = h.Node("BDP Providers", "MySQL", "TestBdp", "Tables", "explorer_test.orders");
				h.Click(orders, "menuItemCopy");
				AnswerName("orders_copy", "OK");
				h.Click(orders, "menuItemPaste");
				// Pasting on the same connection under a new name copies all three orders.
				Assert.Equal(3L, Count(Harness.Database, "orders_copy"));
				h.Click(orders, "menuItemCopy");
				ArrayList messages = new ArrayList();
				AnswerName("1never", "OK");
				Harness.AnswerMessage(DialogResult.OK, messages, delegate
				{
					AnswerName("never", "Cancel");
					// Only reached when the Cancel did not end the paste quietly; a valid name then ends the prompt.
					Harness.AnswerMessage(DialogResult.OK, messages, delegate { AnswerName("never", "OK"); });
				});
				h.Click(orders, "menuItemPaste");
				// Only one message was recorded, so the Cancel ended the paste without a second
				// prompt.
				Assert.Equal(new object[] { BdpResources.GetString("Explorer.TableNameInvalid") }, messages.ToArray());
				// No table named never exists in any schema.
				Assert.Equal(0L, Convert.ToInt64(Harness.Scalar(Harness.Database, "SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_NAME = 'never'")));
			}
		}

		[Fact]
		public void CopyToATableThatExistsReportsItsErrorInTheTrace()
		{
			// No window is started; BdpCopyTable is driven directly.
			using (Harness h = new Harness())
			{
				BdpConnection connection = new BdpConnection("database=" + Harness.Database + ";" + Harness.Login);
				BdpCommand source = new BdpCommand();
				// With TableDirect, the command text is the name of the source table.
				source.CommandType = CommandType.TableDirect;
				source.CommandText = "customers";
				source.Connection = connection;
				BdpCopyTable copy = new BdpCopyTable();
				copy.SourceCommand = source;
				copy.Destination = connection;
				// Source and destination share one connection, and orders already exists there, so
				// the copy must fail.
				copy.DestinationTable = "orders";
				Exception error = Assert.Throws<BdpException>(delegate { copy.Copy(); });
				Assert.Contains("orders", error.Message);
				// The same message is kept in the fifth trace column, which the migration test
				// reads as the row's state.
				Assert.Equal(error.Message, copy.Trace.Rows[0][4]);
			}
		}

		static DataMigrateControl Migration(Harness h)
		{
			// The migration item on the BDP provider node opens a tab that holds a
			// DataMigrateControl.
			h.Click(h.Node("BDP Providers", "MySQL"), "miRootDataMigrate");
			return (DataMigrateControl)Harness.Find(h.Tabs.SelectedTab, typeof(DataMigrateControl));
		}

		static object Control(DataMigrateControl migration, string name)
		{
			// Reads a control held in a private field, by the field's name.
			return Harness.Field(migration, name);
		}

		[Fact]
		public void MigrationMovesTablesUploadsWithTraceSavesClearsAndCancels()
		{
			using (Harness h = new Harness().Start())
			{
				h.Tree.SelectedNode = h.Node("Dbx Providers", "MYSQL");
				// Migration is offered on the BDP provider only, not on the Dbx one.
				Assert.False(h.Enabled("miRootDataMigrate"));
				h.Tree.SelectedNode = h.Node("BDP Providers", "MySQL");
				Assert.True(h.Enabled("miRootDataMigrate"));
				DataMigrateControl migration = Migration(h);
				Assert.Equal(BdpResources.GetString("DataMigration.Caption"), h.Tabs.SelectedTab.Text);
				ComboBox destination = (ComboBox)Control(migration, "DestComboBox");
				ListBox sources = (ListBox)Control(migration, "SrcTableListBox");
				ListBox destinations = (ListBox)Control(migration, "DestTableListBox");
				// The destinations are the BDP connections in bdp.xml order.
				Assert.Equal(new object[] { "TestBdp", "CopyBdp" }, new ArrayList(destination.Items).ToArray());
				Assert.Equal(new object[] { "explorer_test.customers", "explorer_test.orders" }, new ArrayList(sources.Items).ToArray());
				destination.SelectedIndex = 1;
				// Picking CopyBdp, whose database is empty, leaves the destination list empty.
				Assert.Empty(destinations.Items);
				sources.SelectedIndex = 0;
				((Button)Control(migration, "ToDestButton")).PerformClick();
				Assert.Equal(new object[] { "explorer_test.customers" }, new ArrayList(destinations.Items).ToArray());
				// Moving the same table a second time brings up the TableInDestination message
				// with the table's name.
				ArrayList message = Harness.AnswerMessage(DialogResult.OK);
				((Button)Control(migration, "ToDestButton")).PerformClick();
				Assert.Equal(String.Format(BdpResources.GetString("DataMigration.TableInDestination"), "explorer_test.customers"), message[0]);

				// customers stays selected at index 0, so the upload copies both tables.
				sources.SetSelected(1, true);
				((Button)Control(migration, "UploadButton")).PerformClick();
				Assert.Equal(2L, Count(Harness.CopyDatabase, "customers"));
				Assert.Equal(3L, Count(Harness.CopyDatabase, "orders"));
				// The destination list is reread and shows the copied tables under explorer_copy.
				Assert.Equal(new object[] { "explorer_copy.customers", "explorer_copy.orders" }, new ArrayList(destinations.Items).ToArray());
				DataTable trace = ((DataSet)Control(migration, "dataMigrationResults1")).Tables[0];
				Assert.Equal(2, trace.Rows.Count);
				// Every trace value is a string: number, qualified source, unqualified
				// destination, row count and the Done text.
				Assert.Equal(new object[] { "2", "explorer_test.orders", "orders", "3", BdpResources.GetString("CopyTable.Done") }, trace.Rows[1].ItemArray);

				string file = h.File("trace.xml");
				// The save dialog is answered through its owner's file name box and save button.
				Harness.Answer("DialogForm", delegate(Form form)
				{
					object dialog = Harness.Field(form, "owner");
					((ComboBox)Harness.Field(dialog, "fileNameComboBox")).Text = file;
					((Button)Harness.Field(dialog, "openSaveButton")).PerformClick();
				});
				((MenuItem)Control(migration, "Savemenu")).PerformClick();
				Assert.Contains("<Source>explorer_test.orders</Source>", File.ReadAllText(file));

				((MenuItem)Control(migration, "ClearmenuItem")).PerformClick();
				// Clear empties the trace table that the tab shows.
				Assert.Empty(trace.Rows);
				// orders is dropped from the copy so it can be uploaded again, and ClearSelected
				// then leaves only orders selected.
				Harness.Sql(Harness.CopyDatabase, "DROP TABLE orders");
				sources.ClearSelected();
				sources.SetSelected(1, true);
				((Button)Control(migration, "UploadButton")).PerformClick();
				// Numbering starts again at 1 after a clear.
				Assert.Equal("1", trace.Rows[0][0]);

				((Button)Control(migration, "CancelButton")).PerformClick();
				// Cancel closes the migration tab.
				Assert.Empty(h.Tabs.TabPages);
			}
		}

		[Fact]
		public void TraceRowsAreAppendedWhenNewAndRefreshedInPlaceOtherwise()
		{
			using (Harness h = new Harness().Start())
			{
				DataMigrateControl migration = Migration(h);
				BdpCopyTable copy = new BdpCopyTable();
				// A fresh BdpCopyTable goes into the control's private CopyTable field, so the
				// test can fill its trace by hand.
				migration.GetType().GetField("CopyTable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(migration, copy);
				DataTable shown = ((DataSet)Control(migration, "dataMigrationResults1")).Tables[0];
				copy.Trace.Rows.Add("1", "a", "b", "0", "Copying");
				// With 0 passed and one trace row, that row is appended and the call returns 1.
				Assert.Equal(1, Harness.Call(migration, "CopyAndShowRow", 0));
				copy.Trace.Rows[0][3] = "5";
				// With 1 passed, the shown row is refreshed in place: its Rows value becomes 5 and
				// the count stays 1.
				Assert.Equal(1, Harness.Call(migration, "CopyAndShowRow", 1));
				Assert.Equal("5", shown.Rows[0][3]);
				copy.Trace.Rows.Add("2", "c", "d", "0", "Copying");
				// After a second trace row is added, passing 1 appends it and the call returns 2.
				Assert.Equal(2, Harness.Call(migration, "CopyAndShowRow", 1));
				Assert.Equal(new object[] { "2", "c" }, new object[] { shown.Rows[1][0], shown.Rows[1][1] });
			}
		}
	}
}
