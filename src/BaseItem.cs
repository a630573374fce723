using System;

using System.Collections.Specialized;

namespace Elrevia.Data.Explorer
{
	/// <summary>
	/// Base class for Connections and Drivers.
	/// </summary>
	/// <remarks>
	/// This is the base class for all the settings read from an ini file required by an application. The actual
	/// elements are stored in name value pairs. All other objects related to data explorer ultimately are derrived
	/// from this class(Driver and Connection objects mainly). This would be a good place to add some more elements
	/// in case you need to do so.
	/// </remarks>
	[System.Runtime.InteropServices.Guid("C8279C82-A7A5-3A4A-91E4-BAAAF78B56E6")]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class BaseItem
	{
		/// <summary>
		/// A collection of name value pairs specifying the connection.
		/// </summary>
		private System.Collections.Specialized.NameValueCollection propertiesValues;

		/// <summary>
		/// Default constructor, does that's it.
		/// </summary>
		/// <param name="source">
		/// Object that contains the name value pair.
		/// </param>
		public BaseItem(System.Collections.Specialized.NameValueCollection source)
		{
			// The source pairs are copied, so later edits to this item's collection do not change
			// the caller's collection.
			propertiesValues = new NameValueCollection(source);
		}

		/// <summary>
		/// Readonly property to get the name value pairs.
		/// </summary>
		public System.Collections.Specialized.NameValueCollection NameValues 
		{ 
			get 
			{
				return propertiesValues;
			}
		}

		/// <summary>
		/// Returns the SQL dialec that needs to be used for the connection.
		/// </summary>
		public string SQLDialect
		{
			get
			{
				// NameValueCollection keys are case-insensitive by default, so any casing of
				// SQLDIALECT in the file matches.
				return propertiesValues["SQLDIALECT"];
			}
		}
	}
}
