using System;
using System.Collections.Specialized;
using Elrevia.Data.Common;

namespace Elrevia.Data.Explorer
{
	/// <summary>
	/// Represents a connection specifies in an ini file.
	/// </summary>
	/// <remarks>
	/// This class derrives from the BaseItem class. It contains the name value pairs that correspond to a
	/// single connection entry. A connection is an entry with the user name, password and database name to
	/// allow connecting to a db. It also contains several other parameters that serve the puspose of connecting
	/// to a server. Examples are - "User_Name", "Password", "DataBase", "SQLDialect" etc.
	/// </remarks>
	[System.Runtime.InteropServices.Guid("F35170C8-E1FB-3069-90FD-5C5EB6490080")]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class ConnectionItem : BaseItem
	{
		/// <summary>
		/// Name of the driver that publishes this connection.
		/// </summary>
		private string sDriverName;

		/// <summary>
		/// The Connection Name.
		/// </summary>
		private string sConnectionName;

		/// <summary>
		/// Constructor to construct a connection item from a list name value pairs.
		/// </summary>
		/// <param name="source">
		/// List of name value pair objects needed for a connection.
		/// </param>
		/// <param name="connName">
		/// Name of the connection.
		/// </param>
		/// <param name="driver">
		/// Name of the driver that publishes this connection.
		/// </param>
		public ConnectionItem(NameValueCollection source, string connName, string driver) : base(source)
		{
			sDriverName = driver;
			sConnectionName = connName;
		}

		/// <summary>
		/// Readonly property to retrieve the driver name.
		/// </summary>
		public string DriverName
		{get{return sDriverName;}}

		/// <summary>
		/// Property that retrieves or sets the connection name.
		/// </summary>
		public string ConnectionName
		{
			get{return sConnectionName;}
			set{sConnectionName = value;}
		}

		/// <summary>
		/// Readonly property that returns the database name.
		/// </summary>
		public string Database
		{
			get{return NameValues["Database"];}
		}

		/// <summary>
		/// Readonly property that returns host name.
		/// </summary>
		public string HostName
		{
			get{return NameValues["HostName"];}
		}

		/// <summary>
		/// Readonly property that returns the user name.
		/// </summary>
		public string UserName
		{
			get{return NameValues["User_Name"];}
		}

		/// <summary>
		/// Readonly property that returns the password.
		/// </summary>
		public string Password
		{
			get{return NameValues["Password"];}
		}

		/// <summary>
		/// Readonly property that returns the err resource file name name.
		/// </summary>
		public string ErrorResFile
		{
			get{return NameValues["ErrorResourceFile"];}
		}

		/// <summary>
		/// Construct a name value pair string.
		/// </summary>
		/// <param name="key">
		/// Key to construct.
		/// </param>
		/// <param name="val">
		/// Value to set.
		/// </param>
		/// <returns>
		/// Key=Value;
		/// </returns>
		private string MakeString(string key, string val)
		{
			// Null and empty values yield an empty string, so unset settings leave no "key=;"
			// entry.
			if(val != null && val != "")
				return key + "=" + val + ";";

			return "";
		}

		/// <summary>
		/// BDP style string from connection name value pairs.
		/// </summary>
		public string BdpConnectionString
		{
			get
			{
				string userName;
				if(UserName != null && UserName != "")
					userName = "username=" + UserName + ";";
				else
					userName = "";
				
				// Empty or missing values are dropped by MakeString, so only set keys appear. The
				// user key is written as "username", not the ini key "User_Name".
				return "Assembly=Elrevia.Data.Explorer.dbx, Version=3.0.0.0, Culture=neutral, PublicKeyToken=91d62ebb5b0d1b1b,vendorclient=bdpdbx25.dll;" +
					MakeString("Database".ToLower(), Database) +
					MakeString("HostName".ToLower(), HostName) +
					userName +
					MakeString("Password".ToLower(), Password);
			}
		}

		public string Assembly
		{
			get
			{
				return "Elrevia.Data.Explorer.dbx, Version=3.0.0.0, Culture=neutral, PublicKeyToken=91d62ebb5b0d1b1b,vendorclient=bdpdbx25.dll";
			}
		}

		/// <summary>
		/// Write the connection item to the ini file.
		/// </summary>
		public void WriteSection(System.IO.StreamWriter sw)
		{
			// Writes one ini section: a bracketed name, each pair as key=value in collection
			// order, then a blank line that separates sections.
			sw.WriteLine("[" + sConnectionName + "]");
			for(int i = 0; i <NameValues.Count; i++)
				sw.WriteLine(NameValues.GetKey(i) + "=" + NameValues[i]);
			sw.WriteLine("");
		}
	}
}
