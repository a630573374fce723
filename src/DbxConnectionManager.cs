/*
 * Exposes dbExpress driver and connection settings over COM. The constructor reads the drivers and
 * connections file paths from the current user's registry under BaseKeyRoot, loads both into one
 * DriversCollection, and then caches the names of non-delegate drivers. Public methods answer
 * lookups and edits of named connections by delegating to that shared collection. Add and rename
 * reject a name already in use. SaveChanges writes the collection back through ReWriteIniFile.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Data;
using Elrevia.Data.Common;
using Elrevia.Data.Design;
using Elrevia.Data.Provider;
using Elrevia.VS.ControlDesigner;
using Microsoft.Win32;
using System.Data.SqlClient;	

namespace Elrevia.Data.Explorer
{
	/// <summary>
	/// Summary description for DbxConnectionManager.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("8DC23307-0E8F-33DD-B769-3F742112F8AB")]
	[ComVisible(true)]
	public class DbxConnectionManager
	{
		string _driversFileName;
		string _connectionsFileName;
		internal string BaseKeyRoot = @"SOFTWARE\ELREVIA\BDS\5.0\dbExpress";
		string[] providerNames;
        DriversCollection drivers;

		public DbxConnectionManager()
		{
			// Load drivers from driver file and connections from conn file
			drivers = new DriversCollection(DriversFileName);
            // LoadProviderNames must run after loading, because it sizes and fills its array from
            // the loaded driver counts.
            drivers.LoadIniFileSettings(DriversFileName);
            drivers.AddConnections(ConnectionsFileName);

			LoadProviderNames();
		}

		#region Protected Members
		protected string ConnectionsFileName
		{
			get
			{
				// If the registry key is missing, the field stays null, so the registry is queried
				// again on the next access.
				if (_connectionsFileName == null)
				{
					using (RegistryKey baseKey   = Registry.CurrentUser.OpenSubKey(BaseKeyRoot))
					if (baseKey != null)
						_connectionsFileName	 = Convert.ToString(baseKey.GetValue("Connection Registry File"));
				}
				return _connectionsFileName;
			}
		}

		protected string DriversFileName
		{
			get
			{
				if (_driversFileName == null)
				{
					using (RegistryKey baseKey   = Registry.CurrentUser.OpenSubKey(BaseKeyRoot))
					if (baseKey != null)
						_driversFileName	 = Convert.ToString(baseKey.GetValue("Driver Registry File"));
				}
				return _driversFileName;
			}
		}

		protected void LoadProviderNames()
		{
			// Count how many non-delegate drivers
			providerNames  = new string[drivers.DriverCount-drivers.DelegateCount];

			// j counts only the filled slots. For example, 5 drivers with 2 delegates give a
			// 3-slot array holding the three non-delegate names in driver order.
			int j = 0;
			for (int i=0; i<drivers.DriverCount; i++)	
			{
				DriverItem driverItem = drivers.GetDriverItem(i);
                if (!driverItem.DelegateDriver)
                    providerNames[j++] = driverItem.DriverName;
			}
		}

		#endregion Protected Members

		#region Public Member

		public string AssociatedBdpName(string driverName)
		{
			// Get non-driver from array
			DriverItem driverItem = drivers.GetNonDriverItem("BDP Providers");
			// Without a "BDP Providers" section the result is null; otherwise it is that section's
			// value keyed by the driver name.
			if (driverItem == null)
				return null;

			return driverItem.NameValues[driverName];
		}

		public string[] GetProviderNames()
		{
			// Returns the array built once in the constructor, so later driver changes do not show
			// up here.
			return providerNames;
		}

		public string[] GetDbObjectTypes(string driverName) 
		{
			string[] objectTypes  = new string[5];

			objectTypes[0]	= "Tables";
			objectTypes[1]	= "Views";
			objectTypes[2]	= "Procedures";
			objectTypes[3]	= "Columns";
			objectTypes[4]	= "Indices";

			return objectTypes;
		}

		public string[] GetConnectionNames(string driverName) 
		{
			// Names are fetched by index up to the driver's connection count, giving an empty
			// array when there are none.
			int numConns			= drivers.GetConnectionCount(driverName);
			string[] connNames  = new string[numConns];

			for (int i=0; i<numConns; i++)	
			{
				ConnectionItem connItem = drivers.GetConnection(driverName, i);
				connNames[i] = connItem.ConnectionName;
			}

			return connNames;
		}

		public string GetConnectionString(string connectionName)
		{
			ConnectionItem connItem = drivers.GetConnection(connectionName);
			if (connItem != null)
				return connItem.BdpConnectionString;
			else
				return null;
		}

		public ConnectionItem GetConnectionItem(string connectionName)
		{
			return drivers.GetConnection(connectionName);
		}

		public DriverItem GetDriverItem(string driverName)
		{
			return drivers.GetDriverItem(driverName);
		}

		public void AddConnection(string driverName, string connectionName)
		{
			// The lookup uses the connection name alone, so a name already used under any driver
			// is rejected. An unknown driver name is ignored without error.
			if (drivers.GetConnection(connectionName) != null)
				throw new Exception(BdpResources.GetString("Explorer.Control.DuplicateConnection"));

			DriverItem di = drivers.GetDriverItem(driverName);
			if (di != null)
				di.AddNewConnection(connectionName);
		}


		public DbxConnectionString GetBdpConnectionString(string connectionName)
		{
			return new DbxConnectionString(drivers, connectionName);
		}

		public void ReloadConnection(string connectionName)
		{
			// Reload connection into collection from file
			drivers.ReloadConnection(connectionName);
		}

		public void SaveChanges()
		{
			drivers.ReWriteIniFile();
		}

		public void RenameConnection(string oldName, string newName)
		{
			// The same name-only check stops a rename onto an existing connection of any driver.
			if (drivers.GetConnection(newName) != null)
				throw new Exception(BdpResources.GetString("Explorer.Control.DuplicateConnection"));

			drivers.RenameConnection(oldName, newName);
		}

		public void DeleteConnection(string connName)
		{
			drivers.DeleteConnection(connName);
		}


		public void AssignConnectionProps(BdpConnection conn, string connectionName)
		{
			ConnectionItem connItem = drivers.GetConnection(connectionName);
			DriverItem driverItem   = drivers.GetDriverItem(connItem.DriverName);

			if (conn != null)
			{
				BdpConnectionString bdpConnString = GetBdpConnectionString(connectionName);
                // Both values come from the parsed connection string and are set through DU by
                // property name.
                DU.SetPropertyValue(conn, "ConnectionOptions", bdpConnString.ConnectionOptions.ToString());
				DU.SetPropertyValue(conn, "ConnectionString", bdpConnString.ConnectionString.ToString());
			}
		}

		#endregion Public Member

	}
}
