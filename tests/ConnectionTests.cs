using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Elrevia.Data.Common;
using Elrevia.Data.Design;
using Elrevia.Data.Provider;
using Xunit;

namespace Elrevia.Data.Explorer.Tests
{
	public class ConnectionTests
	{
		/// <summary>
		/// The answer is queued before the click because the add form is modal, and the click only
		/// returns once the form closes.
		/// </summary>
		static void AddConnection(Harness h, TreeNode provider, string name)
		{
			Harness.Answer("BdpAddConnectionForm", delegate(Form form)
			{
				Harness.Find(form, typeof(TextBox)).Text = name;
				Harness.Press(form, "OK");
			});
			h.Click(provider, "miRootAddNewConnection");
		}

		static void Rename(Harness h, TreeNode connection, string name)
		{
			Harness.Answer("RenameConnectionDlg", delegate(Form form)
			{
				Harness.Find(form, typeof(TextBox)).Text = name;
				Harness.Press(form, "OK");
			});
			h.Click(connection, "miConnectionRename");
		}

		/// <summary>
		/// Sets one property on the object shown in the property grid, then closes the dialog with
		/// the named button.
		/// </summary>
		static void Modify(Harness h, TreeNode connection, string property, object value, string button)
		{
			Harness.Answer("EditConnectionDlg", delegate(Form form)
			{
				object edited = ((PropertyGrid)Harness.Find(form, typeof(PropertyGrid))).SelectedObject;
				edited.GetType().GetProperty(property).SetValue(edited, value, null);
				Harness.Press(form, button);
			});
			h.Click(connection, "miConnectionModify");
		}

		[Fact]
		public void AddDbxConnectionWritesIniAndRefusesDuplicate()
		{
			using (Harness h = new Harness().Start())
			{
				TreeNode provider = h.Node("Dbx Providers", "MYSQL");
				AddConnection(h, provider, "NewDbx");
				Assert.Equal(new[] { "TESTDBX", "COPYDBX", "NewDbx" }, Harness.Texts(provider));
				string ini = File.ReadAllText(h.File("dbxconnections.ini"));
				// The file's line endings are normalised to CRLF first, so the match holds
				// whichever endings the writer used. The new entry takes its defaults from the
				// driver section.
				Assert.Contains("[NewDbx]\r\nDriverName=MYSQL\r\nHOSTNAME=localhost\r\nDATABASE=DBNAME", ini.Replace("\r\n", "\n").Replace("\n", "\r\n"));
				// The driver's LibraryName is not carried into the new entry.
				Assert.DoesNotContain("LIBRARYNAME", ini.ToUpper());
				ArrayList message = Harness.AnswerMessage(DialogResult.OK);
				// The duplicate check ignores case, so testdbx collides with TESTDBX.
				AddConnection(h, provider, "testdbx");
				Assert.Equal(new object[] { BdpResources.GetString("Explorer.Control.DuplicateConnection") }, message.ToArray());
				// Read back after a restart, Dbx names are upper-cased, so NewDbx comes back as
				// NEWDBX.
				Assert.Equal(new[] { "TESTDBX", "COPYDBX", "NEWDBX" }, h.Restart().Children("Dbx Providers", "MYSQL"));
			}
		}

		[Fact]
		public void AddBdpConnectionAppearsUnderItsProviderAndInTheStore()
		{
			using (Harness h = new Harness().Start())
			{
				AddConnection(h, h.Node("BDP Providers", "MySQL"), "NewBdp");
				ArrayList message = new ArrayList();
				Harness.AnswerMessage(DialogResult.OK, message, delegate
				{
					// Cancel closes the add form if it shows again after the duplicate message, so
					// the rejected name is never stored.
					Harness.Answer("BdpAddConnectionForm", delegate(Form form) { Harness.Press(form, "Cancel"); });
				});
				AddConnection(h, h.Node("BDP Providers", "MySQL"), "newbdp");
				Assert.Equal(new object[] { BdpResources.GetString("Explorer.Control.DuplicateConnection") }, message.ToArray());
				Assert.Equal(new[] { "TestBdp", "CopyBdp", "NewBdp" }, Harness.Texts(h.Node("BDP Providers", "MySQL")));
				Assert.Contains("Name=\"NewBdp\" Provider=\"MySQL\"", File.ReadAllText(h.File("bdp.xml")));
				// BDP names keep their case, unlike Dbx names, but the duplicate check ignores
				// case here too.
				Assert.DoesNotContain("newbdp", File.ReadAllText(h.File("bdp.xml")));
				Assert.Equal(new[] { "TestBdp", "CopyBdp", "NewBdp" }, h.Restart().Children("BDP Providers", "MySQL"));
			}
		}

		[Fact]
		public void ModifyDbxConnectionRewritesIniAndReconnects()
		{
			using (Harness h = new Harness().Start())
			{
				Harness.Sql(Harness.CopyDatabase, "CREATE TABLE copied (id INT)");
				TreeNode connection = h.Node("Dbx Providers", "MYSQL", "TESTDBX");
				// Listing the tables opens the connection, so there is a live connection for the
				// modify to close.
				h.Children("Dbx Providers", "MYSQL", "TESTDBX", "Tables");
				BdpConnection old = (BdpConnection)Harness.Field(connection.Tag, "connection");
				Modify(h, connection, "Database", Harness.CopyDatabase, "OK");
				Assert.Equal(ConnectionState.Closed, old.State);
				Assert.Contains("Database=" + Harness.CopyDatabase, File.ReadAllText(h.File("dbxconnections.ini")));
				// Only the three files Harness wrote remain, so the rewrite leaves no temporary or
				// backup file behind.
				Assert.Equal(3, Directory.GetFiles(h.Folder).Length);
				Assert.Equal(new[] { "`explorer_copy`.`copied`" }, h.Children("Dbx Providers", "MYSQL", "TESTDBX", "Tables"));
			}
		}

		[Fact]
		public void CancelOnModifyDbxReloadsTheEntryFromTheFile()
		{
			using (Harness h = new Harness().Start())
			{
				Modify(h, h.Node("Dbx Providers", "MYSQL", "TESTDBX"), "Database", "elsewhere", "Cancel");
				// Cancel rereads the entry from the file, which discards the value set in the
				// grid.
				Assert.Equal(Harness.Database, ((DbxConnectionManager)Harness.Field(h.Explorer, "mgr")).GetConnectionItem("TESTDBX").Database);
				Assert.DoesNotContain("elsewhere", File.ReadAllText(h.File("dbxconnections.ini")));
			}
		}

		[Fact]
		public void ModifyBdpConnectionStoresTheEditedCopyAndShowsItsName()
		{
			using (Harness h = new Harness().Start())
			{
				TreeNode connection = h.Node("BDP Providers", "MySQL", "TestBdp");
				Modify(h, connection, "Name", "EditedBdp", "OK");
				Assert.Equal("EditedBdp", connection.Text);
				Assert.Contains("Name=\"EditedBdp\"", File.ReadAllText(h.File("bdp.xml")));
				Assert.Equal(new[] { "explorer_test.customers", "explorer_test.orders" }, h.Children("BDP Providers", "MySQL", "EditedBdp", "Tables"));
				Modify(h, connection, "Name", "Unsaved", "Cancel");
				// -1 shows that Cancel stored nothing under the edited name.
				Assert.Equal(-1, BdpConnectionManager.ConnectionStrings.IndexOfConnectionName("Unsaved"));
			}
		}

		[Fact]
		public void RenameDbxAndBdpConnectionsAndRefuseUsedNames()
		{
			using (Harness h = new Harness().Start())
			{
				Rename(h, h.Node("Dbx Providers", "MYSQL", "TESTDBX"), "MainDbx");
				Rename(h, h.Node("BDP Providers", "MySQL", "TestBdp"), "MainBdp");
				Assert.Contains("[MainDbx]", File.ReadAllText(h.File("dbxconnections.ini")));
				Assert.Contains("Name=\"MainBdp\"", File.ReadAllText(h.File("bdp.xml")));
				ArrayList dbxMessage = Harness.AnswerMessage(DialogResult.OK);
				Rename(h, h.Node("Dbx Providers", "MYSQL", "COPYDBX"), "maindbx");
				ArrayList bdpMessage = Harness.AnswerMessage(DialogResult.OK);
				// The new name is MainBdp, in exactly the case already in use, so BDP refuses a
				// same-case clash.
				Rename(h, h.Node("BDP Providers", "MySQL", "CopyBdp"), "CopyBdp".Replace("Copy", "Main"));
				Assert.Single(dbxMessage);
				Assert.Single(bdpMessage);
				// Each refused rename leaves both trees as they were.
				Assert.Equal(new[] { "MainDbx", "COPYDBX" }, Harness.Texts(h.Node("Dbx Providers", "MYSQL")));
				Assert.Equal(new[] { "MainBdp", "CopyBdp" }, Harness.Texts(h.Node("BDP Providers", "MySQL")));
				// After a restart, the Dbx name written as MainDbx reads back upper-cased, while
				// the BDP name keeps its case.
				Assert.Equal(new[] { "MAINDBX", "COPYDBX" }, h.Restart().Children("Dbx Providers", "MYSQL"));
				Assert.Equal(new[] { "MainBdp", "CopyBdp" }, h.Children("BDP Providers", "MySQL"));
			}
		}

		[Fact]
		public void DeleteAfterConfirmationOnlyForDbxAndBdp()
		{
			using (Harness h = new Harness().Start())
			{
				// Each answer is queued just before the click whose confirmation it answers. No
				// leaves TESTDBX in place.
				Harness.AnswerMessage(DialogResult.No);
				h.Click(h.Node("Dbx Providers", "MYSQL", "TESTDBX"), "miConnectionDelete");
				Harness.AnswerMessage(DialogResult.Yes);
				h.Click(h.Node("Dbx Providers", "MYSQL", "COPYDBX"), "miConnectionDelete");
				Harness.AnswerMessage(DialogResult.Yes);
				h.Click(h.Node("BDP Providers", "MySQL", "TestBdp"), "miConnectionDelete");
				Assert.Equal(new[] { "TESTDBX" }, Harness.Texts(h.Node("Dbx Providers", "MYSQL")));
				Assert.Equal(new[] { "CopyBdp" }, Harness.Texts(h.Node("BDP Providers", "MySQL")));
				Assert.DoesNotContain("CopyDbx", File.ReadAllText(h.File("dbxconnections.ini")));
				Assert.Equal(new[] { "TESTDBX" }, h.Restart().Children("Dbx Providers", "MYSQL"));
				Assert.Equal(new[] { "CopyBdp" }, h.Children("BDP Providers", "MySQL"));
			}
		}
	}
}
