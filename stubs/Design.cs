// Stand-in for the data-provider framework's Elrevia.Data.Design and Elrevia.VS.ControlDesigner namespaces:
// only what the explorer calls. The connection manager keeps its providers and connections in one XML file
// whose path is the registry value "Connection File" under HKCU\Software\Elrevia\BDS\5.0\Bdp.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Elrevia.Data.Common;
using Elrevia.Data.Provider;
using Elrevia.Data.Schema;
using Microsoft.Win32;

namespace Elrevia.VS.ControlDesigner
{
	public class DU
	{
		public static void SetPropertyValue(object target, string property, object value)
		{
			target.GetType().GetProperty(property).SetValue(target, value, null);
		}
	}
}

namespace Elrevia.Data.Design
{
	public class BdpConnectionStringCollection : IEnumerable
	{
		ArrayList items = new ArrayList();
		internal EventHandler Changed;

		public int Count
		{
			get { return items.Count; }
		}

		public BdpConnectionString this[int index]
		{
			get { return (BdpConnectionString)items[index]; }
			set
			{
				items[index] = value;
				OnChanged();
			}
		}

		public void Add(BdpConnectionString connectionString)
		{
			items.Add(connectionString);
			OnChanged();
		}

		public void RemoveAt(int index)
		{
			items.RemoveAt(index);
			OnChanged();
		}

		/// <summary>
		/// Ignores case; -1 when no connection has that name.
		/// </summary>
		public int IndexOfConnectionName(string name)
		{
			for (int i = 0; i < items.Count; i++)
				if (String.Compare(this[i].Name, name, true) == 0)
					return i;
			return -1;
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}

		void OnChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Keeps the providers and connections of its store file; every change is saved and raises ConnectionsChanged.
	/// </summary>
	public class BdpConnectionManager
	{
		const string StoreKey = @"Software\Elrevia\BDS\5.0\Bdp";
		static ArrayList providers = new ArrayList();
		static BdpConnectionStringCollection connectionStrings = new BdpConnectionStringCollection();
		static ISQLDataSource dataSource = new StoreDataSource();

		public static event CollectionChangeEventHandler ConnectionsChanged;

		public static ISQLDataSource DataSource
		{
			get { return dataSource; }
		}

		public static BdpConnectionStringCollection ConnectionStrings
		{
			get { return connectionStrings; }
		}

		static string StoreFile
		{
			get
			{
				RegistryKey key = Registry.CurrentUser.OpenSubKey(StoreKey);
				return key == null ? null : Convert.ToString(key.GetValue("Connection File"));
			}
		}

		/// <summary>
		/// Reads the store file named in the registry; with no file the store is empty.
		/// </summary>
		public static void Load()
		{
			providers.Clear();
			BdpConnectionStringCollection loaded = new BdpConnectionStringCollection();
			string file = StoreFile;
			if (file != null && System.IO.File.Exists(file))
			{
				XmlDocument document = new XmlDocument();
				document.Load(file);
				foreach (XmlElement element in document.DocumentElement.SelectNodes("Provider"))
					providers.Add(element.GetAttribute("Name"));
				foreach (XmlElement element in document.DocumentElement.SelectNodes("Connection"))
				{
					BdpConnectionString connection = new BdpConnectionString();
					connection.Name = element.GetAttribute("Name");
					connection.Provider = element.GetAttribute("Provider");
					connection.ConnectionString = element.GetAttribute("ConnectionString");
					connection.ConnectionOptions = element.GetAttribute("ConnectionOptions");
					loaded.Add(connection);
				}
			}
			loaded.Changed = delegate { Save(); };
			connectionStrings = loaded;
			RaiseChanged();
		}

		static void Save()
		{
			XmlDocument document = new XmlDocument();
			XmlElement root = (XmlElement)document.AppendChild(document.CreateElement("Connections"));
			foreach (string provider in providers)
				((XmlElement)root.AppendChild(document.CreateElement("Provider"))).SetAttribute("Name", provider);
			foreach (BdpConnectionString connection in connectionStrings)
			{
				XmlElement element = (XmlElement)root.AppendChild(document.CreateElement("Connection"));
				element.SetAttribute("Name", connection.Name);
				element.SetAttribute("Provider", connection.Provider);
				element.SetAttribute("ConnectionString", connection.ConnectionString);
				element.SetAttribute("ConnectionOptions", connection.ConnectionOptions);
			}
			document.Save(StoreFile);
			RaiseChanged();
		}

		static void RaiseChanged()
		{
			if (ConnectionsChanged != null)
				ConnectionsChanged(null, new CollectionChangeEventArgs(CollectionChangeAction.Refresh, null));
		}

		public static string[] GetProviderNames()
		{
			return (string[])providers.ToArray(typeof(string));
		}

		public static string[] GetConnectionNames(string providerName)
		{
			ArrayList names = new ArrayList();
			foreach (BdpConnectionString connection in connectionStrings)
				if (String.Compare(connection.Provider, providerName, true) == 0)
					names.Add(connection.Name);
			return (string[])names.ToArray(typeof(string));
		}

		public static BdpConnectionString GetConnectionString(string connectionName)
		{
			int index = connectionStrings.IndexOfConnectionName(connectionName);
			return index < 0 ? null : connectionStrings[index];
		}

		public static void DeleteConnection(string connectionName)
		{
			connectionStrings.RemoveAt(connectionStrings.IndexOfConnectionName(connectionName));
		}

		public static void RenameConnection(string oldName, string newName)
		{
			if (connectionStrings.IndexOfConnectionName(newName) >= 0)
				throw new Exception(BdpResources.GetString("Explorer.Control.DuplicateConnection"));
			BdpConnectionString connection = GetConnectionString(oldName);
			connection.Name = newName;
			Save();
		}

		public static void AssignConnectionProps(BdpConnection connection, string connectionName)
		{
			AssignConnectionProps(connection, GetConnectionString(connectionName));
		}

		public static void AssignConnectionProps(BdpConnection connection, BdpConnectionString connectionString)
		{
			connection.ConnectionString = connectionString.ConnectionString;
			connection.ConnectionOptions = connectionString.ConnectionOptions;
		}

		class StoreDataSource : ISQLDataSource
		{
			public string[] GetProviders()
			{
				return GetProviderNames();
			}

			public string[] GetConnections(string providerName)
			{
				return GetConnectionNames(providerName);
			}

			public string[] GetDbObjectTypes(string providerName)
			{
				return new string[] { "Tables", "Views", "Procedures", "Functions" };
			}
		}
	}

	/// <summary>
	/// Asks the name and provider of a new connection and adds it to the collection it is given.
	/// </summary>
	public class BdpAddConnectionForm : Form
	{
		BdpConnectionStringCollection collection;
		ComboBox providerBox = new ComboBox();
		TextBox nameBox = new TextBox();
		BdpConnectionString connectionString;

		public BdpAddConnectionForm(string[] providerNames, BdpConnectionStringCollection collection, string selectedProvider)
		{
			this.collection = collection;
			Text = BdpResources.GetString("AddConnection.Caption");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(320, 110);
			Label providerLabel = new Label();
			providerLabel.Text = BdpResources.GetString("AddConnection.Provider");
			providerLabel.SetBounds(10, 12, 120, 20);
			providerBox.DropDownStyle = ComboBoxStyle.DropDownList;
			providerBox.Items.AddRange(providerNames);
			providerBox.SelectedItem = selectedProvider;
			providerBox.SetBounds(130, 10, 180, 20);
			Label nameLabel = new Label();
			nameLabel.Text = BdpResources.GetString("AddConnection.Name");
			nameLabel.SetBounds(10, 42, 120, 20);
			nameBox.SetBounds(130, 40, 180, 20);
			Button ok = new Button();
			ok.Text = BdpResources.GetString("Dialog.OK");
			ok.SetBounds(150, 75, 75, 25);
			ok.Click += new EventHandler(OnOk);
			Button cancel = new Button();
			cancel.Text = BdpResources.GetString("Dialog.Cancel");
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(235, 75, 75, 25);
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] { providerLabel, providerBox, nameLabel, nameBox, ok, cancel });
		}

		public BdpConnectionString ConnectionString
		{
			get { return connectionString; }
		}

		void OnOk(object sender, EventArgs e)
		{
			string name = nameBox.Text.Trim();
			if (name == "" || providerBox.SelectedItem == null)
				return;
			if (collection.IndexOfConnectionName(name) >= 0)
			{
				MessageBox.Show(this, BdpResources.GetString("Explorer.Control.DuplicateConnection"), BdpResources.GetString("Explorer.Caption"));
				return;
			}
			connectionString = new BdpConnectionString();
			connectionString.Name = name;
			connectionString.Provider = providerBox.SelectedItem.ToString();
			collection.Add(connectionString);
			DialogResult = DialogResult.OK;
		}
	}
}
