/*
 * Checks the ini-file classes behind the Dbx root, on files written by the test or by Harness. The
 * tests cover how sections and pairs are read, which sections count as drivers, and how
 * connections of uninstalled drivers drop out. They also check the options string built for a
 * connection, and how renaming, reloading and deleting rewrite or keep the connection file.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using Xunit;

namespace Elrevia.Data.Explorer.Tests
{
	/// <summary>
	/// The rules of the Dbx ini files that the explorer's Dbx root rests on.
	/// </summary>
	public class DbxTests
	{
		[Fact]
		public void IniReaderReadsUpperCasedSectionsAndPairsAndHandsTheHeaderOn()
		{
			using (Harness h = new Harness())
			{
				// Text before the first section is skipped, section names are trimmed and
				// upper-cased, and keys and values are trimmed. A line with an empty key or
				// without = is dropped, and a value keeps every = after the first.
				File.WriteAllText(h.File("x.ini"), "junk\n  [First] \n name = value \n=nameless\nno pair\n[Second]\nkey=a=b\n");
				ConnectionsCollection sections = new ConnectionsCollection();
				sections.LoadIniFileSettings(h.File("x.ini"));
				Assert.Equal(2, sections.Count());
				Assert.Equal("FIRST", sections.GetConnection(0).ConnectionName);
				Assert.Equal(new[] { "name" }, sections.GetConnection(0).NameValues.AllKeys);
				// Only name survives from the first section, and the lookup by NAME succeeds, so
				// keys match without regard to case.
				Assert.Equal("value", sections.GetConnection(0).NameValues["NAME"]);
				Assert.Equal("SECOND", sections.GetConnection(1).ConnectionName);
				Assert.Equal("a=b", sections.GetConnection(1).NameValues["key"]);
			}
		}

		[Fact]
		public void DriversCountOnlyAfterInstalledDriversAndDelegatesAreNoProviders()
		{
			using (Harness h = new Harness())
			{
				// Early comes before [Installed Drivers] and Unlisted is not in its list; Trace
				// sets DelegateDriver.
				File.WriteAllText(h.File("d.ini"), "[Early]\nVendorLib=e\n[Installed Drivers]\nEarly=1\nLate=1\nTrace=1\n[Late]\nVendorLib=l\n[Trace]\nDelegateDriver=TRUE\n[Unlisted]\nVendorLib=u\n");
				DriversCollection drivers = new DriversCollection(h.File("d.ini"));
				drivers.LoadIniFileSettings(h.File("d.ini"));
				Assert.Equal(2, drivers.DriverCount);
				Assert.Equal(1, drivers.DelegateCount);
				// Early is kept only as a non-driver item even though the list names it, and
				// lookups here ignore case.
				Assert.Null(drivers.GetDriverItem("early"));
				Assert.NotNull(drivers.GetNonDriverItem("early"));
				Assert.NotNull(drivers.GetDriverItem("late"));
				Assert.NotNull(drivers.GetNonDriverItem("UNLISTED"));
				// With Harness's own files, neither the delegate DbxTrace nor the uninstalled
				// Oracle gives a provider name.
				Assert.Equal(new[] { "MYSQL" }, new DbxConnectionManager().GetProviderNames());
			}
		}

		[Fact]
		public void ConnectionsOfDriversNotInstalledAreDroppedAndNamesIgnoreCase()
		{
			using (Harness h = new Harness())
			{
				DbxConnectionManager manager = new DbxConnectionManager();
				// Orphan's driver, Oracle, is not among the installed drivers, so the connection
				// is dropped.
				Assert.Null(manager.GetConnectionItem("Orphan"));
				// Lookups ignore case and return the upper-cased section name.
				Assert.Equal("TESTDBX", manager.GetConnectionItem("testDbx").ConnectionName);
				Assert.Equal("MYSQL", manager.GetDriverItem("mysql").DriverName);
				// A collection built without a file reports -1 connections.
				Assert.Equal(-1, new DriversCollection(null).GetConnectionCount("mysql"));
			}
		}

		[Fact]
		public void ConnectionOptionsStringOfDbxConnection()
		{
			using (Harness h = new Harness())
			{
				DbxConnectionString connection = new DbxConnectionManager().GetBdpConnectionString("TestDbx");
				// Built from the MySQL driver section and TestDbx: LibraryName becomes DbxLibrary
				// and GetDriverFunc becomes EntryPoint. Note the space before TRANSISOLATION.
				Assert.Equal("DriverName=MySQL;DbxLibrary=dbxmys.dll;VendorLib=libmysql.dll;EntryPoint=getSQLDriverMYSQL;CommitRetain=;LoginPrompt=False; TRANSISOLATION=;QuoteObjects=True;",
					connection.ConnectionOptions);
				connection.SQLDialect = 3;
				// SqlDialect is inserted before QuoteObjects, while ServerCharSet is placed after
				// it.
				Assert.EndsWith("; TRANSISOLATION=;SqlDialect=3;QuoteObjects=True;", connection.ConnectionOptions);
				connection.ServerCharSet = "utf8";
				Assert.EndsWith(";QuoteObjects=True;ServerCharSet=utf8;", connection.ConnectionOptions);
				connection.QuoteObjects = false;
				// Setting a property that is already present rewrites its value in place.
				Assert.EndsWith(";QuoteObjects=False;ServerCharSet=utf8;", connection.ConnectionOptions);
				connection.LoginPrompt = true;
				Assert.Contains(";LoginPrompt=True;", connection.ConnectionOptions);
				// A connection dropped for its uninstalled driver cannot give a connection string.
				Assert.Throws<Exception>(delegate { new DbxConnectionManager().GetBdpConnectionString("Orphan"); });
			}
		}

		[Fact]
		public void RewriteReplacesTheFileLeavingStrayNumberedFilesAlone()
		{
			using (Harness h = new Harness())
			{
				File.WriteAllText(h.File("dbxconnections.ini1"), "stray");
				DbxConnectionManager manager = new DbxConnectionManager();
				manager.RenameConnection("TestDbx", "Renamed");
				Assert.StartsWith("[Renamed]\n", File.ReadAllText(h.File("dbxconnections.ini")).Replace("\r\n", "\n"));
				Assert.Equal("stray", File.ReadAllText(h.File("dbxconnections.ini1")));
				// The folder holds the two ini files, bdp.xml and the stray file, so the rewrite
				// leaves no extra file behind.
				Assert.Equal(4, Directory.GetFiles(h.Folder).Length);
				// Names differ only in case, so renaming CopyDbx to renamed clashes with Renamed.
				Assert.Throws<Exception>(delegate { manager.RenameConnection("CopyDbx", "renamed"); });
			}
		}

		[Fact]
		public void ReloadOfANameNoLongerInTheFileLeavesMemoryAsItWas()
		{
			using (Harness h = new Harness())
			{
				DbxConnectionManager manager = new DbxConnectionManager();
				manager.AddConnection("MySQL", "Unsaved");
				// Unsaved is not in the file, so reloading it keeps the in-memory entry.
				manager.ReloadConnection("Unsaved");
				Assert.NotNull(manager.GetConnectionItem("Unsaved"));
				manager.GetBdpConnectionString("TestDbx").Database = "changed";
				// Reload matches the name without regard to case and restores the Database read
				// from the file.
				manager.ReloadConnection("testdbx");
				Assert.Equal(Harness.Database, manager.GetConnectionItem("TestDbx").Database);
			}
		}

		[Fact]
		public void DeletingTheLastConnectionsOfADriverKeepsTheDriver()
		{
			using (Harness h = new Harness())
			{
				DbxConnectionManager manager = new DbxConnectionManager();
				manager.DeleteConnection("TestDbx");
				manager.DeleteConnection("CopyDbx");
				Assert.Empty(manager.GetConnectionNames("MySQL"));
				// The driver stays a provider, now with no connections.
				Assert.Equal(new[] { "MYSQL" }, manager.GetProviderNames());
				Assert.Equal("", File.ReadAllText(h.File("dbxconnections.ini")));
				// A new manager that reads the emptied file finds no connections.
				Assert.Empty(new DbxConnectionManager().GetConnectionNames("MySQL"));
			}
		}
	}
}
