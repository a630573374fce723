/*
 * Exposes one named connection from a DriversCollection as a connection-string object with
 * property-grid attributes. The constructor finds the ConnectionItem and its DriverItem, copies
 * login and database values into the inherited property dictionary, and builds the options string
 * with GetConnectionOptions. Each setter writes the new value back into the connection's
 * name/value pairs, which DriversCollection writes to the ini file on a rewrite. It then refreshes
 * the dictionary entry, the options string, or both, depending on where that key is used.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Drawing.Design;

using Elrevia.Data.Common;
using System.Reflection;

namespace Elrevia.Data.Explorer
{
	[System.Runtime.InteropServices.Guid("56079121-383F-3744-9C21-3B70322518D2")]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class DbxConnectionString : BdpConnectionString
	{
		/// <summary>
		/// Keys used in a connection section's pairs; SPrepareSQL and SDecimalSeparator also appear
		/// as option names in the options string.
		/// </summary>
		protected const string SDecimalSeparator = "Decimal Separator";
		protected const string SDbxUserName = "User_Name";
		protected const string SHostName = "HostName";
		protected const string SRoleName = "";
		protected const string SSQLDialect = "SQLDialect";
		protected const string SServerCharSet = "ServerCharSet";
		protected const string SWaitOnLocks = "WaitOnLocks";
		protected const string SCommitRetain = "CommitRetain";
		protected const string SPrepareSQL = "Prepare SQL";

		protected const string SDbxProvider = "dbExpress";		
		protected const string VendorClientName = "";
		protected const string DefDatabase = "";
		protected const string DefUserName = "user_name";
		protected const string DefPassword = "password";
		protected const string DefRoleName = "";
		

		protected const int DefSQLDialect = 3;

		protected DriverItem driverItem;
		protected ConnectionItem connectionItem;

		private void Init()
		{
			// Called only by the parameterless constructor, which leaves connectionItem and
			// driverItem unset.
			base.SetProvider(SDbxProvider);
		}

		public DbxConnectionString() : base()
		{
			Init();
		}
		
		public DbxConnectionString(DriversCollection drivers, string ConnectionName) : base()
		{
			// Searches the connections of every installed driver, ignoring case, and takes the
			// first match; no match throws with the localized not-found message.
			this.connectionItem = drivers.GetConnection(ConnectionName);
			if(this.connectionItem != null)
			{
				// Looks up the driver by the connection's own DriverName pair, also ignoring case.
				this.driverItem = drivers.GetDriverItem(connectionItem.DriverName);
			}
			else 
				throw new Exception(string.Format(BdpResources.GetString("Explorer.ConnectionNotFound"),ConnectionName));
	
			// These four entries are always written, even as null when the section lacks the key;
			// HostName below is added only when it is not empty.
			base.PropertyDictionary["Assembly"] = connectionItem.Assembly;
			base.PropertyDictionary["UserName"] = connectionItem.UserName;
			base.PropertyDictionary["Password"] = connectionItem.Password;
			base.PropertyDictionary["Database"] = connectionItem.Database;

			if (connectionItem.HostName != null && connectionItem.HostName != "")
			{
				base.PropertyDictionary[DbxConnectionString.SHostName] = connectionItem.HostName;
			}

			// Runs last because it reads both connectionItem and driverItem.
			this.ConnectionOptions = GetConnectionOptions();		
		}

		protected string GetConnectionOptions()
		{
			string strcnOpts;

			// The first seven options are always emitted, with an empty value when the key is
			// missing, e.g. a section without CommitRetain gives "CommitRetain=;". VendorLib must
			// exist in the driver section; its semicolons become commas so they do not split the
			// options, so "a.dll;b.dll" becomes "VendorLib=a.dll,b.dll". TRANSISOLATION keeps the
			// same leading space as the DriversCollection._TransIsolation key its value comes
			// from.
			strcnOpts = "DriverName=" + 
						connectionItem.DriverName +
						";DbxLibrary=" + 
						driverItem.DbxDllName + 
						";VendorLib=" + 
						driverItem.VendorLib.Replace(';', ',') + 
						";EntryPoint=" + 
						driverItem.EntryPoint + 
						";CommitRetain=" + 
						connectionItem.NameValues[SCommitRetain] + 
						";LoginPrompt=" + 
						connectionItem.NameValues["LoginPrompt"] +
						"; TRANSISOLATION=" +
						connectionItem.NameValues[DriversCollection._TransIsolation] +
						";";
			// The remaining options are appended only when set; a SQLDialect of "3" adds
			// "SqlDialect=3;".
			if(connectionItem.SQLDialect != null && connectionItem.SQLDialect != "")
				strcnOpts += "SqlDialect=" + connectionItem.SQLDialect + ";";

			if(connectionItem.NameValues[DbxConnectionString.SPrepareSQL] != null && connectionItem.NameValues[DbxConnectionString.SPrepareSQL] != "")
				strcnOpts += "Prepare SQL=" + connectionItem.NameValues[DbxConnectionString.SPrepareSQL] + ";";
							
			if(connectionItem.NameValues["QuoteObjects"] != null && connectionItem.NameValues["QuoteObjects"] != "")
				strcnOpts += "QuoteObjects=" + connectionItem.NameValues["QuoteObjects"] + ";";

			if(connectionItem.NameValues[SServerCharSet] != null && connectionItem.NameValues[SServerCharSet] != "")
				strcnOpts += "ServerCharSet=" + connectionItem.NameValues[SServerCharSet] + ";";

			if(connectionItem.NameValues[SDecimalSeparator] != null && connectionItem.NameValues[SDecimalSeparator] != "")
				strcnOpts += "Decimal Separator=" + connectionItem.NameValues[SDecimalSeparator];

			return strcnOpts;
		}

		/// <summary>
		/// These fixed values are hidden from the property grid and have no setter, so tracing and
		/// pooling always read as off or zero here.
		/// </summary>
		[Browsable(false)]
		public bool Tracing
		{
			get
			{
				return false;
			}
		}

		[Browsable(false)]
		public bool Pooling
		{
			get
			{
				return false;
			}
		}

		[Browsable(false)]
		public int MinPoolSize
		{
			get
			{
				return 0;
			}
		}
		
		[Browsable(false)]
		public int MaxPoolSize
		{
			get
			{
				return 0;
			}
		}
		[Browsable(false)]
		public int ConnectionLifetime
		{
			get
			{
				return 0;
			}
		}
		[Browsable(false)]
		public bool GrowOnDemand
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Read-only in the grid; reports the connection's DriverName pair.
		/// </summary>
		[LocalizableCategoryAttribute("BDPCS.ProviderSettings"),ReadOnly(true)]
		public string Provider
		{
			get 
			{
				return connectionItem.DriverName;
			}
		}

		[LocalizableCategoryAttribute("BDPCS.ProviderSettings"), ReadOnly(true)]
		public string VendorClient
		{
			get
			{
				// Returns VendorLib unchanged, with its semicolons, unlike the options string.
				return driverItem.VendorLib;
			}
		}

		[LocalizableCategoryAttribute("BDPCS.Options")]
		public bool QuoteObjects
		{
			get
			{
				// A missing or empty key reads as false; other text goes through
				// Convert.ToBoolean, which accepts "True" or "False" in any case and throws
				// FormatException for anything else.
				string retval = connectionItem.NameValues["QuoteObjects"];
				return (retval != null && retval != "") ? Convert.ToBoolean(retval) : false;
			}
			set
			{
				string retval = connectionItem.NameValues["QuoteObjects"];
				// Adds the key when missing; otherwise the indexer replaces the value, since Add
				// on an existing key would append a second value to it. The value is stored as
				// "True" or "False".
				if( retval == null )
				{
					connectionItem.NameValues.Add("QuoteObjects", Convert.ToString( value ) );
				}
				else
					connectionItem.NameValues["QuoteObjects"] = Convert.ToString( value );

				// Rebuilt so the new QuoteObjects option is part of the options string.
				base.ConnectionOptions = GetConnectionOptions();
			}
		}

		[LocalizableCategoryAttribute("BDPCS.Options")]
		public bool LoginPrompt
		{
			get
			{
				string retval = connectionItem.NameValues["LoginPrompt"];
				return (retval != null && retval != "") ? Convert.ToBoolean(retval) : false;
			}
			set
			{
				string retval = connectionItem.NameValues["LoginPrompt"];
				if( retval == null )
				{
					connectionItem.NameValues.Add("LoginPrompt", Convert.ToString( value ) );
				}
				else
					connectionItem.NameValues["LoginPrompt"] = Convert.ToString( value );

				base.ConnectionOptions = GetConnectionOptions();
			}
		}

		[LocalizableCategoryAttribute("BDPCS.Connection")]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		public string Database
		{
			get
			{
				return connectionItem.Database;
			}
			set
			{
				string  ret = connectionItem.NameValues["Database"];
				if(ret == null) 
				{
					connectionItem.NameValues.Add("Database", value);
				}
				else
					connectionItem.NameValues["Database"] = value;
				
				// Database is not part of the options string, so only the dictionary entry is
				// refreshed.
				base.PropertyDictionary["Database"] = value;
			}
		}

		[LocalizableCategoryAttribute("BDPCS.Options")]
		public string DecimalSeparator
		{
			get
			{
				return connectionItem.NameValues[SDecimalSeparator];
			}
			set
			{
				string  ret = connectionItem.NameValues[SDecimalSeparator];
				if(ret == null) 
				{
					connectionItem.NameValues.Add(SDecimalSeparator, value);
				}
				else
					connectionItem.NameValues[SDecimalSeparator] = value;
				
				// The separator is both a dictionary entry and an option, so both are refreshed.
				base.PropertyDictionary[SDecimalSeparator] = value;
				base.ConnectionOptions = GetConnectionOptions();
			}
		}
	
		[LocalizableCategoryAttribute("BDPCS.Connection")]
		public string HostName
		{
			get
			{
				// An empty host is reported as null, the same as a missing key.
				if (connectionItem.HostName == null || connectionItem.HostName == "")
					return null;

				return connectionItem.HostName;
			}
			set
			{
				string ret = connectionItem.NameValues[DbxConnectionString.SHostName];
				if(ret == null) 
				{
					connectionItem.NameValues.Add(SHostName, value);
				}
				else
					connectionItem.NameValues[SHostName] = value;
				
				// The host is not part of the options string, so only the dictionary entry is
				// refreshed.
				base.PropertyDictionary[DbxConnectionString.SHostName] = value;
			}
		}

		[LocalizableCategoryAttribute("BDPCS.Options")]
		public string RoleName
		{
			get{return connectionItem.NameValues[SRoleName];}
			// Only the stored pair changes; this key does not appear in GetConnectionOptions or
			// the dictionary, so nothing else is refreshed.
			set
			{
				string ret = connectionItem.NameValues[SRoleName];
				if(ret == null) 
				{
					connectionItem.NameValues.Add(SRoleName, value);
				}
				else
					connectionItem.NameValues[SRoleName] = value;
			}
		}

		[LocalizableCategoryAttribute("BDPCS.Options")]
		public string ServerCharSet
		{
			get
			{
				return connectionItem.NameValues[SServerCharSet];
			}
			set
			{
				string ret = connectionItem.NameValues[SServerCharSet];
				if(ret == null) 
				{
					connectionItem.NameValues.Add(SServerCharSet, value);
				}
				else
					connectionItem.NameValues[SServerCharSet] = value;

				base.ConnectionOptions = GetConnectionOptions();
			}
		}

		[LocalizableCategoryAttribute("BDPCS.Options")]
		public int SQLDialect
		{
			get
			{
				string ret = connectionItem.NameValues[SSQLDialect];
				// A missing or empty key gives 0; otherwise the text is parsed, so "3" gives 3 and
				// non-numeric text throws FormatException.
				if (ret == null || ret == "")
					return 0;

				return Convert.ToInt32(ret);
			}
			set
			{
				string ret = connectionItem.NameValues[SSQLDialect];
				if(ret == null) 
				{
					// Stored as decimal text, which GetConnectionOptions then copies into the
					// SqlDialect option.
					connectionItem.NameValues.Add(SSQLDialect, value.ToString());
				}
				else
					connectionItem.NameValues[SSQLDialect] = value.ToString();
				
				base.ConnectionOptions = GetConnectionOptions();				
			}
		}

		[LocalizableCategoryAttribute("BDPCS.Options")]
		public bool PrepareSQL
		{
			get
			{
				// A missing key reads as false, since Convert.ToBoolean returns false for a null
				// string.
				return Convert.ToBoolean(connectionItem.NameValues[SPrepareSQL]);
			}
			set
			{
				string ret = connectionItem.NameValues[SPrepareSQL];
				if(ret == null) 
				{
					connectionItem.NameValues.Add(SPrepareSQL, value.ToString());
				}
				else
					connectionItem.NameValues[SPrepareSQL] = value.ToString();
				
				base.ConnectionOptions = GetConnectionOptions();
			}
		}

		[LocalizableCategoryAttribute("BDPCS.Options")]
		public bool WaitOnLocks
		{
			get
			{
				return Convert.ToBoolean(connectionItem.NameValues[SWaitOnLocks]);
			}
			// Like RoleName, only the stored pair changes; WaitOnLocks is not an option in
			// GetConnectionOptions.
			set
			{
				string ret = connectionItem.NameValues[SWaitOnLocks];
				if(ret == null) 
				{
					connectionItem.NameValues.Add(SWaitOnLocks, value.ToString());
				}
				else
					connectionItem.NameValues[SWaitOnLocks] = value.ToString();
			}
		}

		[LocalizableCategoryAttribute("BDPCS.Options")]
		public bool CommitRetain
		{
			get
			{
				return Convert.ToBoolean(connectionItem.NameValues[SCommitRetain]);
			}
			set
			{
				string ret = connectionItem.NameValues[SCommitRetain];
				if(ret == null) 
				{
					connectionItem.NameValues.Add(SCommitRetain, value.ToString());
				}
				else
					connectionItem.NameValues[SCommitRetain] = value.ToString();
				
				base.ConnectionOptions = GetConnectionOptions();
			}
		}

		[LocalizableCategoryAttribute("BDPCS.ProviderSettings")]
		[ReadOnly(true)]
		public string Assembly
		{
			get
			{
				return connectionItem.Assembly;
			}
		}

		[LocalizableCategoryAttribute("BDPCS.Connection"), ReadOnly(true)]
		public string Name
		{
			get
			{	
				// Reflects the current ConnectionName, which DriversCollection.RenameConnection
				// can change on the same item.
				return connectionItem.ConnectionName;
			}
		}
		
		[LocalizableCategoryAttribute("BDPCS.Connection")]
		public string UserName
		{
			get
			{
				return connectionItem.UserName;
			}
			set
			{
				// The section stores the user under User_Name, while the property dictionary uses
				// the key UserName, as in the constructor.
				string ret = connectionItem.NameValues[SDbxUserName];
			
				if(ret == null) 
				{
					connectionItem.NameValues.Add(SDbxUserName, value);
				}
				else
					connectionItem.NameValues[SDbxUserName] = value;

				base.PropertyDictionary["UserName"] = value;	
			}
		}

		[LocalizableCategoryAttribute("BDPCS.Connection")]
		public string UserPassword
		{
			get
			{
				return connectionItem.Password;
			}
			set
			{
				string ret = connectionItem.NameValues["Password"];
				if(ret == null) 
				{
					connectionItem.NameValues.Add("Password", value);
				}
				else
					connectionItem.NameValues["Password"] = value;

				// The section key is Password, the same name the dictionary uses.
				base.PropertyDictionary["Password"] = value;
			}
		}

		[DefaultValue(BdpIsolation.ReadCommitted)]
		[LocalizableCategoryAttribute("BDPCS.Options")]
		public BdpIsolation TransactionIsolation
		{
			get
			{
				// The key carries a leading space. A missing or empty value gives ReadCommitted,
				// matching the DefaultValue attribute; otherwise Enum.Parse ignores case, so
				// "readcommitted" also parses, and an unknown name throws ArgumentException.
				string ret = connectionItem.NameValues[DriversCollection._TransIsolation];
				if(ret == null || ret == string.Empty)
					return BdpIsolation.ReadCommitted;
				
				return (BdpIsolation)Enum.Parse(typeof(BdpIsolation), ret, true);
			}
			set
			{
				// Stores the enum member name, e.g. ReadCommitted, which the getter parses back.
				string ret = connectionItem.NameValues[DriversCollection._TransIsolation];
				if(ret == null)
					connectionItem.NameValues.Add(DriversCollection._TransIsolation, value.ToString());
				else
					connectionItem.NameValues[DriversCollection._TransIsolation] = value.ToString();

				base.ConnectionOptions = GetConnectionOptions();
			}
		}

	}
}
