using System;
using System.Collections;
using System.Collections.Specialized;

namespace Elrevia.Data.Explorer
{
	/// <summary>
	/// Class that represents a driver section.
	/// </summary>
	/// <remarks>
	/// An ini file consists of sections. A driver section
	/// specifies the name and path of the dbx lib. It also contains a list of
	/// connections that can be made using this driver. Both drivers and connections are
	/// objects specified by a section in the ini file. All the elements in the section
	/// are stored as name value pairs.
	/// </remarks>
	[System.Runtime.InteropServices.Guid("A3EC9E3B-244B-3E37-B441-06C3336D4D7D")]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class DriverItem : BaseItem
	{
		/// <summary>
		/// Name of the driver.
		/// </summary>
		private string sDriverName;

		/// <summary>
		/// List of all the connection items that publish this driver.
		/// </summary>
		private ArrayList connItemList;

		/// <summary>
		/// Default constructor for a driver item.
		/// </summary>
		/// <param name="source">
		/// List of Name Value pairs that are required to specify a driver.
		/// </param>
		/// <param name="driver">
		/// Name of the driver.
		/// </param>
		public DriverItem(NameValueCollection source, string driver) : base(source)
		{
			sDriverName = driver;
			connItemList = new ArrayList();
		}

		/// <summary>
		/// Method to add a connection item to this driver.
		/// </summary>
		/// <param name="connItem">
		/// Connection item that needs to be added.
		/// </param>
		/// <returns>
		/// The index in the list.
		/// </returns>
		public int AddConnection(ConnectionItem connItem)
		{
			return connItemList.Add(connItem);
		}

		/// <summary>
		/// Method to retrieve a connection index based on the index.
		/// </summary>
		/// <param name="index">
		/// The index of the connection in the list.
		/// </param>
		/// <returns>
		/// The connection.
		/// </returns>
		public ConnectionItem GetConnection(int index)
		{
			return connItemList[index] as ConnectionItem;
		}

		/// <summary>
		/// Method to get a connection based on the connection name.
		/// </summary>
		/// <param name="connName">
		/// Name of the connection.
		/// </param>
		/// <returns>
		/// The connection item.
		/// </returns>
		public ConnectionItem GetConnection(string connName)
		{	
			ConnectionItem connItem;
			for(int i = 0; i < connItemList.Count; i++)
			{
				connItem = connItemList[i] as ConnectionItem;
				// Matching ignores case. A stored connection with a null name throws here.
				if(connItem.ConnectionName.ToUpper().CompareTo(connName.ToUpper()) == 0)
					return 	connItem;
			}
			return null; 
		}

		/// <summary>
		/// Readonly property that returns the number of connections that  use this driver.
		/// </summary>
		public int ConnectionCount
		{get{return connItemList.Count;}}

		/// <summary>
		/// Readonly property to return the name of the driver.
		/// </summary>
		public string DriverName
		{get{return sDriverName;}}

		/// <summary>
		/// Readonly property that returns the name of the dbx dll.
		/// </summary>
		public string DbxDllName
		{
			get{return NameValues["LibraryName"];}
		}

		/// <summary>
		/// Readonly property that determines if the driver is a delegate driver.
		/// </summary>
		public Boolean DelegateDriver
		{
			// Only the text "true", in any case, counts; a missing key or any other value means
			// false.
			get{return (NameValues["DelegateDriver"] != null && NameValues["DelegateDriver"].ToString().ToLower() == "true");} 
		}

		/// <summary>
		/// Readonly property that returns the name of the vendor lib.
		/// </summary>
		public string VendorLib
		{
			get{return NameValues["VendorLib"];}
		}

		/// <summary>
		/// Readonly property that returns the entry point function name.
		/// </summary>
		public string EntryPoint
		{
			get{return NameValues["GetDriverFunc"];}
		}

		/// <summary>
		/// Readonly property that returns the err resource file name.
		/// </summary>
		public string ErrorResFile
		{
			get{return NameValues["ErrorResourceFile"];}
		}

		/// <summary>
		/// Method that adds a connection with user specified name.
		/// </summary>
		/// <param name="connectionName">
		/// User specified name of the connection to add.
		/// </param>
		public ConnectionItem AddNewConnection(string connectionName)
		{
			NameValueCollection collection = new NameValueCollection();

			// Every new connection records its owning driver under DriverName, which is the key
			// used to match it to a driver on reload.
			collection.Add("DriverName",DriverName);

			// Library entries belong to the driver, not to a connection, so they are not copied.
			// Each key is wrapped in asterisks before the search so that only whole names match.
			string excludeList = "*GetDriverFunc*LibraryName*VendorLib*".ToUpper();
			string nameValue;
			for(int nCount = 0; nCount < NameValues.Count; nCount++)
			{
				// Copied keys are stored upper-cased; lookups still work because the collection
				// ignores case.
				nameValue = NameValues.GetKey(nCount).ToUpper();

				if(excludeList.IndexOf("*" + nameValue + "*") < 0)
					collection.Add(nameValue, NameValues[nCount]);
			}
			
			ConnectionItem connItem = new ConnectionItem(collection, connectionName, DriverName);

			AddConnection(connItem);
			return connItem;
		}

		/// <summary>
		/// Remove the connection from the driver.
		/// </summary>
		/// <param name="connectionName">
		/// Name of the connection to remove.
		/// </param>
		public void RemoveConnection(string connectionName)
		{
			ConnectionItem connItem = GetConnection(connectionName);
			// If no connection has that name, the lookup returns null and the list is left
			// unchanged.
			connItemList.Remove(connItem);
		}
	}
}
