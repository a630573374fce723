/*
 * Holds the driver sections of a drivers ini file and attaches the connections from a separate
 * connections ini file to them. LoadIniFileSettings fills the lists: sections named as keys in the
 * INSTALLED DRIVERS section become drivers, and all others, that section included, go to a second
 * list. AddConnections reads the connections file and remembers its path, which ReloadConnection
 * and the rename, delete and rewrite methods reuse, so it must run before them. ReWriteIniFile
 * saves every connection through a temporary file and a backup so a failed move can be undone.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;

namespace Elrevia.Data.Explorer
{
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	[System.Runtime.InteropServices.Guid("17E5275F-1671-3269-96F2-50B15FE47F6D")]
	public class DriversCollection : BaseCollection
	{
		/// <summary>
		/// The leading space is part of the key; DbxConnectionString reads and writes the
		/// transaction isolation value with it.
		/// </summary>
		public const string _TransIsolation = " TRANSISOLATION";

		private string driverIniFile;
		private string connectionIniFile;

		private ArrayList driverItemList;
		private ArrayList nonDriversIniList;

		public DriversCollection(string iniFile) : base() 
		{
			driverItemList = new ArrayList();
			nonDriversIniList = new ArrayList();
			driverIniFile = iniFile;
		}

		public int DriverCount
		{
			get
			{
				return driverItemList.Count;
			}
		}

		public int DelegateCount
		{
			get
			{
				// Counts drivers whose DelegateDriver pair is "true", ignoring case.
				int nDelegates = 0;
				for(int i = 0; i < driverItemList.Count; i++)
				{
					DriverItem aItem = driverItemList[i] as DriverItem;

					if(aItem.DelegateDriver)
						nDelegates++;
				}
				return nDelegates;
			}
		}

		public int NonDriverCount
		{
			get
			{
				return nonDriversIniList.Count;
			}
		}

		protected override void LoadItem(string section, System.Collections.Specialized.NameValueCollection nameValues)
		{
			// The installed check needs INSTALLED DRIVERS already loaded, so a driver section that
			// comes before it in the file lands in the non-driver list.
			DriverItem testItem = new DriverItem(nameValues, section);
			
			if(IsDriverInstalled(testItem.DriverName))
				driverItemList.Add(new DriverItem(nameValues, section));
			else
				nonDriversIniList.Add(testItem);
			
			// Each DriverItem copies the pairs, so clearing only prepares the shared collection
			// for the next section.
			nameValues.Clear();
		}
			
		public DriverItem GetDriverItem(int Index)
		{
			return driverItemList[Index] as DriverItem;
		}
		
		public DriverItem GetDriverItem(string driver)
		{	
			DriverItem driverItem;
			for(int i = 0; i < driverItemList.Count; i++)
			{
				driverItem = driverItemList[i] as DriverItem;
				// Names match ignoring case; null means no installed driver has that name.
				int result = driverItem.DriverName.ToUpper().CompareTo(driver.ToUpper());
				if(result == 0)
					return 	driverItem;
			}
			return null; 
		}

		public DriverItem GetNonDriverItem(int Index)
		{
			return nonDriversIniList[Index] as DriverItem;
		}
		
		public DriverItem GetNonDriverItem(string setting)
		{	
			DriverItem driverItem;
			for(int i = 0; i < nonDriversIniList.Count; i++)
			{
				driverItem = nonDriversIniList[i] as DriverItem;

				int result = driverItem.DriverName.ToUpper().CompareTo(setting.ToUpper());
				if(result == 0)
					return 	driverItem;
			}
			return null; 
		}

		protected bool IsDriverInstalled(string section)
		{
			DriverItem installedDrivers = GetNonDriverItem("INSTALLED DRIVERS");

			if(installedDrivers != null)
			{
				for(int nCount = 0; nCount < installedDrivers.NameValues.Count; nCount++)
				{
					// A driver counts as installed when its section name equals, ignoring case,
					// any key of the INSTALLED DRIVERS section; the values are not checked.
					if(installedDrivers.NameValues.GetKey(nCount).ToUpper().CompareTo(section.ToUpper()) == 0)
						return true;
				}
			}

			return false;
		}

		protected bool IsDriverInstalled(int index)
		{
			DriverItem driver = GetDriverItem(index);
			return IsDriverInstalled(driver.DriverName);
		}

		public int GetConnectionCount(string driverName)
		{
			DriverItem driver = this.GetDriverItem(driverName);
			if(driver != null)
			{
				return driver.ConnectionCount;
			}
			// -1 means no installed driver has that name, which differs from a driver with 0
			// connections.
			return -1;
		}
		
		public int GetConnectionCount(int iDriver)
		{
			if(iDriver < driverItemList.Count)
			{
				return ((DriverItem)driverItemList[iDriver]).ConnectionCount;
			}
			return -1;
		}

		public ConnectionItem GetConnection(string driverName, int index)
		{
			DriverItem driver = this.GetDriverItem(driverName);
			if(driver != null)
			{
				return driver.GetConnection(index);
			}
			return null;
		}
		
		public ConnectionItem GetConnection(int iDriver, int index)
		{
			if(iDriver < driverItemList.Count)
			{
				return ((DriverItem)driverItemList[iDriver]).GetConnection(index);
			}
			return null;
		}
		
		public ConnectionItem GetConnection(string connName)
		{
			ConnectionItem connItem;

			// Returns the first match in driver order, ignoring case, so the same name under two
			// drivers resolves to the earlier driver.
			for(int i = 0; i < driverItemList.Count; i++)
			{
				DriverItem driverItem = GetDriverItem(i);
				
				connItem = driverItem.GetConnection(connName);
				if(connItem != null)
					return connItem;
			}
			return null;
		}

		public void AddConnections(string connIniFile)
		{
			connectionIniFile = connIniFile;

			ConnectionsCollection connCollection = new ConnectionsCollection();

			connCollection.LoadIniFileSettings(connIniFile);

			for(int i = 0; i < connCollection.Count(); i++)
			{
				ConnectionItem connItem = connCollection.GetConnection(i);
				for(int j = 0;  j < driverItemList.Count; j++)
				{
					DriverItem driverItem = GetDriverItem(j);
					
					// A connection goes to the first driver with the same name, ignoring case; a
					// connection naming no installed driver is not kept.
					if(driverItem.DriverName.ToUpper().CompareTo(connItem.DriverName.ToUpper()) == 0)
					{
						driverItem.AddConnection(connItem);
						break;
					}
				}
			}
		}

		/// <summary>
		/// This method re-read the connection string from ini file and update the information in driver list.
		/// </summary>
		/// <param name="connectionName">
		/// Name of the connection to reload.
		/// </param>
		public void ReloadConnection(string connectionName)
		{
			// Rereads the whole connections file but replaces only the named connection, removing
			// it from the driver named in the file before adding the fresh copy; if the file lacks
			// that name, nothing changes.
			ConnectionsCollection connCollection = new ConnectionsCollection();

			connCollection.LoadIniFileSettings(connectionIniFile);

			for(int i = 0; i < connCollection.Count(); i++)
			{
				ConnectionItem connItem = connCollection.GetConnection(i);

				if(connItem.ConnectionName.ToUpper() == connectionName.ToUpper())
				{
					RemoveConnection(connItem.DriverName, connectionName);

					DriverItem aItem = GetDriverItem(connItem.DriverName);
					if (aItem != null)
						aItem.AddConnection(connItem);

					return;
				}
			}
		}

		public ConnectionItem AddNewConnection(string driverName, string connectionName)
		{
			DriverItem driver = GetDriverItem(driverName);

			if(driver != null)
				return driver.AddNewConnection(connectionName);

			return null;
		}
		
		public void RemoveConnection(string driverName, string connectionName)
		{
			DriverItem driver = GetDriverItem(driverName);

			if(driver != null)
				driver.RemoveConnection(connectionName);
		}

		protected string UniqueFileName(string baseFile)
		{
			// Appends 1, 2, and so on to the connections file path until a free name is found;
			// with conn.ini and conn.ini1 present, the result is conn.ini2.
			string tempFile = baseFile;
			short i = 1;
			while(File.Exists(tempFile))
			{
				tempFile = connectionIniFile + Convert.ToString(i);
				++i;
			}
			return tempFile;
		}

		protected string WriteConnectionsFile()
		{
			// Writes under a fresh name so the original stays in place until the swap;
			// FileShare.None keeps the file from being opened elsewhere while it is written.
			string file = UniqueFileName(connectionIniFile);
			
			FileStream fs = new FileStream(file, FileMode.Create, FileAccess.ReadWrite, FileShare.None); 

			StreamWriter sw;
			sw = new StreamWriter(fs, System.Text.Encoding.Default);

			try
			{
				// Drivers and their connections are written in list order, each connection as a
				// bracketed section; non-driver sections are not written.
				for(int i = 0; i < driverItemList.Count; i++)
				{
					int connCount = GetConnectionCount(i);
					for(int j = 0; j < connCount; j++)
					{
						GetConnection(i,j).WriteSection(sw);
					}
				}
			}

			finally
			{
				sw.Flush();
				sw.Close();
			}

			return file;
		}

		private void MoveFile(string source, string target)
		{
			// Copies with overwrite and then deletes, so an existing target is replaced; resetting
			// the attributes clears a read-only flag on the copy.
			File.Copy(source, target, true);
			File.Delete(source);
			File.SetAttributes(target, FileAttributes.Normal);
		}

		public void ReWriteIniFile()
		{
			string file = WriteConnectionsFile();

			// Taken after the new file exists, so it gets the next suffix: with only conn.ini
			// present, the new file is conn.ini1 and the backup conn.ini2.
			string backup = UniqueFileName(connectionIniFile);

			try
			{
				MoveFile(connectionIniFile, backup);
			}
			catch(Exception exc)
			{
				// If the original cannot be moved aside, the new file is discarded and the
				// original stays as it was.
				File.Delete(file);
				throw exc;
			}

			try
			{
				MoveFile(file, connectionIniFile);
				File.Delete(backup);
			}
			catch (Exception exc)
			{
				// If installing the new file fails, the backup is moved back to the original path.
				if (File.Exists(backup))
					MoveFile(backup, connectionIniFile);

				throw exc;
			}
		}
		public void RenameConnection(string oldConnName, string newConnName)
		{
			ConnectionItem connItem = GetConnection(oldConnName);
			// Renames in memory first; the new name reaches disk only through the rewrite.
			connItem.ConnectionName = newConnName;
			ReWriteIniFile();
		}

		public void DeleteConnection(string connectionName)
		{
			ConnectionItem connItem = GetConnection(connectionName);
			// Removes the connection from its driver's list; the rewrite then leaves its section
			// out of the file.
			RemoveConnection(connItem.DriverName, connectionName);
			ReWriteIniFile();
		}
	}
	}
