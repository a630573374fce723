/*
 * Tests the explorer host in two ways. The first test points a CustomAssembly registry value at
 * this assembly and checks that the BDP root lists CustomSource's providers. The second drives
 * DbxDataSource and its DbxConnectionManager directly, then checks the connection node's context
 * menu and the SQL window titles. Both tests run inside a Harness that is disposed at the end.
 */
using System;
using System.Windows.Forms;
using Elrevia.Data.Provider;
using Elrevia.Data.Schema;
using Microsoft.Win32;
using Xunit;

namespace Elrevia.Data.Explorer.Tests
{
	/// <summary>
	/// The data source that the CustomAssembly registry value names in the custom source test.
	/// </summary>
	public class CustomSource : ISQLDataSource
	{
		public string[] GetProviders() { return new[] { "Custom One", "Custom Two" }; }
		public string[] GetConnections(string providerName) { return new string[0]; }
		public string[] GetDbObjectTypes(string providerName) { return new[] { "Tables" }; }
	}

	public class HostTests
	{
		[Fact]
		public void CustomAssemblyInTheRegistrySuppliesTheBdpRoot()
		{
			using (Harness h = new Harness())
			{
				// The value is written before h.Start(), so the tree built on start already
				// reflects it; the first root's children must equal the two names from
				// CustomSource.GetProviders.
				Registry.CurrentUser.CreateSubKey(@"Software\Elrevia\BDS\5.0\ElreviaDataExplorer").SetValue("CustomAssembly", typeof(CustomSource).Assembly.Location);
				h.Start();
				Assert.Equal(new[] { "Custom One", "Custom Two" }, Harness.Texts(h.Tree.Nodes[0]));
			}
		}

		[Fact]
		public void PublicCallsOfTheHost()
		{
			using (Harness h = new Harness().Start())
			{
				ISQLDataSource dbx = new DbxDataSource();
				Assert.Equal(new[] { "MYSQL" }, dbx.GetProviders());
				// Provider and connection names are passed in different letter case than they are
				// listed, so these lookups must ignore case; an unknown connection name gives
				// null.
				Assert.Equal(new[] { "TESTDBX", "COPYDBX" }, dbx.GetConnections("mysql"));
				Assert.Equal(new[] { "Tables", "Views", "Procedures", "Columns", "Indices" }, dbx.GetDbObjectTypes("MYSQL"));

				DbxConnectionManager manager = ((DbxDataSource)dbx).Manager;
				Assert.Equal("MySQL", manager.AssociatedBdpName("MYSQL"));
				Assert.Contains("database=explorer_test;", manager.GetConnectionString("testdbx"));
				Assert.Null(manager.GetConnectionString("Orphan"));
				BdpConnection connection = new BdpConnection();
				manager.AssignConnectionProps(connection, "TESTDBX");
				Assert.Equal("True", BdpMetaDataHelper.GetValueForKey(connection.ConnectionOptions, "QuoteObjects"));
				connection.Open();
				connection.Close();

				TreeNode node = h.Node("BDP Providers", "MySQL", "TestBdp");
				h.Tree.SelectedNode = node;
				// A connection node maps to cmConnection, while the Views folder under it gets no
				// menu at all.
				Assert.Same(Harness.Field(h.Explorer, "cmConnection"), h.Explorer.currentTreeViewContextMenu());
				h.Tree.SelectedNode = h.Node("BDP Providers", "MySQL", "TestBdp", "Views");
				Assert.Null(h.Explorer.currentTreeViewContextMenu());
				// Once Tables is expanded, UpdateContextMenu must re-enable miConnectionClose,
				// even though it was disabled by hand just before.
				h.Node("BDP Providers", "MySQL", "TestBdp", "Tables").Expand();
				h.Tree.SelectedNode = node;
				((MenuItem)Harness.Field(h.Explorer, "miConnectionClose")).Enabled = false;
				h.Explorer.UpdateContextMenu();
				Assert.True(h.Enabled("miConnectionClose"));

				// Four windows are opened with resets between them; only the last title is
				// checked, and it must read Query3.
				h.Explorer.ResetSQLWCount(true);
				h.Click(node, "miConnectionSQLWindow");
				h.Explorer.ResetSQLWCount(false);
				h.Click(node, "miConnectionSQLWindow");
				h.Click(node, "miConnectionSQLWindow");
				h.Explorer.ResetSQLWCount(false);
				h.Click(node, "miConnectionSQLWindow");
				Assert.Equal("Query3: TestBdp", h.Tabs.SelectedTab.Text);
			}
		}
	}
}
