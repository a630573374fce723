/*
 * Reads an ini file section by section and hands each section's name and pairs to the overridable
 * LoadItem hook. ConnectionsCollection overrides it to build one ConnectionItem per section. One
 * name/value collection is reused for every section, so each override must clear it after copying
 * what it needs.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Collections;

namespace Elrevia.Data.Explorer
{
	[System.Runtime.InteropServices.Guid("88396F1E-7CE5-32D8-842C-2887EB3B7D2E")]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class BaseCollection
	{
		public void LoadIniFileSettings(string iniFileName)
		{
			FileInfo file = new FileInfo(iniFileName);

			// A missing file is not an error: the method returns and no items are loaded.
			if (!file.Exists) return;

			StreamReader reader = 
				new StreamReader(file.FullName, System.Text.Encoding.Default);

			bool IsEof = false;
			System.Collections.Specialized.NameValueCollection values = 
				new NameValueCollection();

			string lastLine = null;

			while (!IsEof)
			{
				string section;
				// lastLine carries the header line that ended the previous section's data, so that
				// header is not lost.
				IniFileReader.ReadSectionName(reader, out section, lastLine, out IsEof);

				if (IsEof) break;
				IniFileReader.ReadSectionData(reader, ref lastLine, values, out IsEof);

				// Also runs for the last section when its data reached end of file.
				LoadItem(section, values);
			}

			reader.Close();
		}

		virtual protected void LoadItem(string section, System.Collections.Specialized.NameValueCollection nameValues)
		{
		}
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	[System.Runtime.InteropServices.Guid("8DC2CB05-127F-3BD6-BA82-BE02D1BC0597")]
	public class ConnectionsCollection : BaseCollection
	{
		public const string _DriverName = "DriverName";

		private ArrayList connectionItemArray;

		public ConnectionsCollection() : base() 
		{
			connectionItemArray = new ArrayList();
		}

		public int Count()
		{
			return connectionItemArray.Count;
		}

		public ConnectionItem GetConnection(int index)
		{
			return connectionItemArray[index] as ConnectionItem;
		}
		
		protected override void LoadItem(string section, System.Collections.Specialized.NameValueCollection nameValues)
		{
			connectionItemArray.Add(new ConnectionItem(
				nameValues, 
				section, 
				nameValues[_DriverName]));
			
			// ConnectionItem copies the pairs into its own collection, so clearing here only keeps
			// keys from leaking into the next section read into the shared collection.
			nameValues.Clear();
		}
			
		public ConnectionItem GetConnectionItem(int Index)
		{
			return connectionItemArray[Index] as ConnectionItem;
		}
	}

}
