/*
 * Implements the ISQLDataSource queries by forwarding each to the one DbxConnectionManager created
 * with this instance; Manager exposes that same manager.
 */
using System;

namespace Elrevia.Data.Explorer
{
	[System.Runtime.InteropServices.Guid("384577E2-457E-3F09-BAED-5947E898EF38")]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class DbxDataSource : Elrevia.Data.Schema.ISQLDataSource
	{
		DbxConnectionManager mgr;

		public DbxDataSource ()
		{
			mgr = new DbxConnectionManager ();
		}

		/// <summary>
		/// Explicit implementation, so these three methods are reachable only through an
		/// ISQLDataSource reference.
		/// </summary>
		string [] Elrevia.Data.Schema.ISQLDataSource.GetProviders()
		{
			return mgr.GetProviderNames();
		}

		string [] Elrevia.Data.Schema.ISQLDataSource.GetConnections(string providerName)
		{
			return mgr.GetConnectionNames(providerName);
		}

		string [] Elrevia.Data.Schema.ISQLDataSource.GetDbObjectTypes(string providerName)
		{
			return mgr.GetDbObjectTypes(providerName);
		}

		public DbxConnectionManager Manager { get { return mgr; } }
	}
}
