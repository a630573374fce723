/*
 * Drives the explorer's tree the way a user would, against the database and connection files that
 * Harness builds. Nodes are found by their texts and expanded, and menu items are clicked. The
 * tests check the node texts that the BDP and Dbx roots show for connections, schema objects,
 * columns, indices and parameters, and the connection image as it opens and closes. Other tests
 * change the database or bdp.xml behind the tree, then check what a failed open, a refresh or a
 * reload shows.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Xunit;

namespace Elrevia.Data.Explorer.Tests
{
	public class BrowseTests
	{
		[Fact]
		public void BrowseBdpConnectionDownToColumnsIndicesAndParameters()
		{
			using (Harness h = new Harness().Start())
			{
				// Node expands the ancestors of TestBdp but not TestBdp itself, so nothing has
				// opened this connection yet; the close test below expects the same image 9 after
				// closing.
				TreeNode connection = h.Node("BDP Providers", "MySQL", "TestBdp");
				Assert.Equal(9, connection.ImageIndex);
				// A double left click near the tree's lower right corner is fed straight into the
				// tree's protected mouse handlers; the browsing that follows must still work.
				MouseEventArgs doubleClick = new MouseEventArgs(MouseButtons.Left, 2, h.Tree.Width - 5, h.Tree.Height - 5, 0);
				Harness.Call(h.Tree, "OnMouseDown", doubleClick);
				Harness.Call(h.Tree, "OnMouseUp", doubleClick);
				Assert.Equal(new[] { "Tables", "Views", "Procedures", "Functions" }, h.Children("BDP Providers", "MySQL", "TestBdp"));
				// BDP names come unquoted as schema.name, with customers before orders.
				Assert.Equal(new[] { "explorer_test.customers", "explorer_test.orders" }, h.Children("BDP Providers", "MySQL", "TestBdp", "Tables"));
				// Reading the tables opened the connection, which now shows image 0.
				Assert.Equal(0, connection.ImageIndex);
				// A table lists an Indices node first, then its columns in the order the CREATE
				// TABLE in Harness declares them.
				Assert.Equal(new[] { "Indices", "id", "customer_id", "amount" }, h.Children("BDP Providers", "MySQL", "TestBdp", "Tables", "explorer_test.orders"));
				Assert.Equal(new[] { "ix_orders_customer", "PRIMARY" }, h.Children("BDP Providers", "MySQL", "TestBdp", "Tables", "explorer_test.orders", "Indices"));
				// An index lists its columns in their order inside the index, as
				// ix_orders_customer declares them.
				Assert.Equal(new[] { "customer_id", "amount" }, h.Children("BDP Providers", "MySQL", "TestBdp", "Tables", "explorer_test.orders", "Indices", "ix_orders_customer"));
				// A view lists its columns directly, with no Indices node, and customer_names
				// selects only name.
				Assert.Equal(new[] { "name" }, h.Children("BDP Providers", "MySQL", "TestBdp", "Views", "explorer_test.customer_names"));
				Assert.Equal(new[] { "p_customer", "p_amount" }, h.Children("BDP Providers", "MySQL", "TestBdp", "Procedures", "explorer_test.add_order"));
				// A function's list starts with RETURN_VALUE for its result, followed by its one
				// parameter.
				Assert.Equal(new[] { "RETURN_VALUE", "p_customer" }, h.Children("BDP Providers", "MySQL", "TestBdp", "Functions", "explorer_test.customer_total"));
			}
		}

		[Fact]
		public void BrowseDbxConnectionShowsQuotedNamesAndTheirColumns()
		{
			using (Harness h = new Harness().Start())
			{
				// Dbx connection names are upper-cased and follow dbxconnections.ini; Orphan is
				// missing because its Oracle driver is not installed.
				Assert.Equal(new[] { "TESTDBX", "COPYDBX" }, h.Children("Dbx Providers", "MYSQL"));
				Assert.Equal(new[] { "Tables", "Views", "Procedures", "Functions" }, h.Children("Dbx Providers", "MYSQL", "TESTDBX"));
				// TestDbx sets QuoteObjects=True, so both parts of each name are in backquotes.
				Assert.Equal(new[] { "`explorer_test`.`customers`", "`explorer_test`.`orders`" }, h.Children("Dbx Providers", "MYSQL", "TESTDBX", "Tables"));
				// The quoted text still finds the table's columns.
				Assert.Equal(new[] { "Indices", "id", "name", "city" }, h.Children("Dbx Providers", "MYSQL", "TESTDBX", "Tables", "`explorer_test`.`customers`"));
				Assert.Equal(new[] { "id" }, h.Children("Dbx Providers", "MYSQL", "TESTDBX", "Tables", "`explorer_test`.`customers`", "Indices", "PRIMARY"));
			}
		}

		[Fact]
		public void FailedOpenShowsMessageKeepsNodeCollapsedAndRetries()
		{
			using (Harness h = new Harness().Start())
			{
				// The database is dropped before Tables is expanded, so reading it fails; Node
				// expands only the nodes above Tables.
				Harness.Sql("", "DROP DATABASE " + Harness.Database);
				TreeNode tables = h.Node("BDP Providers", "MySQL", "TestBdp", "Tables");
				// Expand blocks while the message box is open, so its answer is queued first.
				ArrayList message = Harness.AnswerMessage(DialogResult.OK);
				tables.Expand();
				Assert.Single(message);
				Assert.False(tables.IsExpanded);
				// The single placeholder child named tables stays, which keeps the node expandable
				// for another try.
				Assert.Equal(new[] { "tables" }, Harness.Texts(tables));
				Harness.Sql("", "CREATE DATABASE " + Harness.Database);
				// With the database back but empty, the retry expands and finds no tables.
				tables.Expand();
				Assert.True(tables.IsExpanded);
				Assert.Empty(tables.Nodes);
			}
		}

		[Fact]
		public void RefreshRereadsProviderConnectionTablesTableViewAndProcedure()
		{
			using (Harness h = new Harness().Start())
			{
				TreeNode provider = h.Node("BDP Providers", "MySQL");
				TreeNode tables = h.Node("BDP Providers", "MySQL", "TestBdp", "Tables");
				TreeNode orders = h.Node("BDP Providers", "MySQL", "TestBdp", "Tables", "explorer_test.orders");
				TreeNode view = h.Node("BDP Providers", "MySQL", "TestBdp", "Views", "explorer_test.customer_names");
				TreeNode procedure = h.Node("BDP Providers", "MySQL", "TestBdp", "Procedures", "explorer_test.add_order");
				// These changes are made after the nodes were read, so only an explicit refresh
				// can show them.
				Harness.Sql(Harness.Database, "CREATE TABLE notes (id INT)", "ALTER TABLE orders ADD COLUMN note VARCHAR(10)",
					"CREATE OR REPLACE VIEW customer_names AS SELECT name, city FROM customers",
					"DROP PROCEDURE add_order", "CREATE PROCEDURE add_order(IN p_customer INT) SELECT 1");
				h.Click(orders, "miTableRefresh");
				Assert.Equal(new[] { "Indices", "id", "customer_id", "amount", "note" }, Harness.Texts(orders));
				h.Click(view, "miViewRefresh");
				Assert.Equal(new[] { "name", "city" }, Harness.Texts(view));
				h.Click(procedure, "miProcedureRefresh");
				Assert.Equal(new[] { "p_customer" }, Harness.Texts(procedure));
				// menuItem2 on the Tables folder rereads it; notes falls in name order between
				// customers and orders.
				h.Click(tables, "menuItem2");
				Assert.Equal(new[] { "explorer_test.customers", "explorer_test.notes", "explorer_test.orders" }, Harness.Texts(tables));
				TreeNode connection = tables.Parent;
				h.Click(connection, "miConnectionRefresh");
				// Refreshing the connection puts the placeholder back under its Tables folder, so
				// the folder is read again on the next expand.
				Assert.Equal(new[] { "tables" }, Harness.Texts(connection.Nodes[0]));
				// After bdp.xml is replaced and the manager reloads, the provider lists only the
				// new connection once it is expanded again.
				System.IO.File.WriteAllText(h.File("bdp.xml"), "<Connections><Provider Name=\"MySQL\" />" + Harness.BdpConnection("OtherBdp", Harness.Database) + "</Connections>");
				Elrevia.Data.Design.BdpConnectionManager.Load();
				Assert.Equal(new[] { "OtherBdp" }, h.Children("BDP Providers", "MySQL"));
			}
		}

		[Fact]
		public void CloseConnectionClosesItAndExpandingReopens()
		{
			using (Harness h = new Harness().Start())
			{
				TreeNode connection = h.Node("BDP Providers", "MySQL", "TestBdp");
				h.Node("BDP Providers", "MySQL", "TestBdp", "Tables").Expand();
				Assert.Equal(0, connection.ImageIndex);
				// Closing sets the image back to 9 but keeps the four folders.
				h.Click(connection, "miConnectionClose");
				Assert.Equal(9, connection.ImageIndex);
				Assert.Equal(new[] { "Tables", "Views", "Procedures", "Functions" }, Harness.Texts(connection));
				h.Node("BDP Providers", "MySQL", "TestBdp", "Tables").Expand();
				Assert.Equal(0, connection.ImageIndex);
			}
		}
	}
}
