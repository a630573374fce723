using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using MySqlConnector;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Elrevia.Data.Explorer.Tests
{
	/// <summary>
	/// A fresh test database, ini files and connection store in a temp folder, the registry pointed at them,
	/// and the program's main window on top of them.
	/// </summary>
	class Harness : IDisposable
	{
		public const string Database = "explorer_test";
		public const string CopyDatabase = "explorer_copy";
		public const string Login = "hostname=localhost;username=explorer;password=explorer;";
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "explorer-" + Guid.NewGuid().ToString("N"));
		static ArrayList timers = new ArrayList();
		public DataExplore Form;
		public DataExplorerControl Explorer;
		public TreeView Tree;

		public Harness() : this(true) {}

		public Harness(bool registerDbx)
		{
			Sql("", "DROP DATABASE IF EXISTS " + Database, "DROP DATABASE IF EXISTS " + CopyDatabase,
				"CREATE DATABASE " + Database, "CREATE DATABASE " + CopyDatabase);
			Sql(Database,
				"CREATE TABLE customers (id INT NOT NULL AUTO_INCREMENT PRIMARY KEY, name VARCHAR(50) NOT NULL, city VARCHAR(40) NULL)",
				"CREATE TABLE orders (id INT NOT NULL AUTO_INCREMENT PRIMARY KEY, customer_id INT NOT NULL, amount DECIMAL(10,2) NOT NULL, INDEX ix_orders_customer (customer_id, amount))",
				"INSERT INTO customers (name, city) VALUES ('Ada', 'London'), ('Linus', NULL)",
				"INSERT INTO orders (customer_id, amount) VALUES (1, 12.50), (1, 7.25), (2, 99.00)",
				"CREATE VIEW customer_names AS SELECT name FROM customers",
				"CREATE PROCEDURE add_order(IN p_customer INT, IN p_amount DECIMAL(10,2)) INSERT INTO orders (customer_id, amount) VALUES (p_customer, p_amount)",
				"CREATE FUNCTION customer_total(p_customer INT) RETURNS DECIMAL(12,2) READS SQL DATA RETURN (SELECT COALESCE(SUM(amount), 0) FROM orders WHERE customer_id = p_customer)");
			Directory.CreateDirectory(Folder);
			System.IO.File.WriteAllText(File("dbxdrivers.ini"), "[Installed Drivers]\nMySQL=1\nDbxTrace=1\n\n[BDP Providers]\nMySQL=MySQL\n\n" +
				"[MySQL]\nGetDriverFunc=getSQLDriverMYSQL\nLibraryName=dbxmys.dll\nVendorLib=libmysql.dll\nHostName=localhost\nDatabase=DBNAME\nUser_Name=user\nPassword=password\n\n" +
				"[DbxTrace]\nDelegateDriver=True\nGetDriverFunc=getSQLDriverTRACE\nLibraryName=dbxtrace.dll\nVendorLib=none\n\n[Oracle]\nVendorLib=oci.dll\n");
			System.IO.File.WriteAllText(File("dbxconnections.ini"), DbxConnection("TestDbx", Database, "True") + DbxConnection("CopyDbx", CopyDatabase, "False") +
				"[Orphan]\nDriverName=Oracle\nDatabase=x\n\n");
			System.IO.File.WriteAllText(File("bdp.xml"), "<Connections><Provider Name=\"MySQL\" />" + BdpConnection("TestBdp", Database) +
				BdpConnection("CopyBdp", CopyDatabase) + "</Connections>");
			RegistryKey dbx = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\ELREVIA\BDS\5.0\dbExpress");
			if (registerDbx)
			{
				dbx.SetValue("Driver Registry File", File("dbxdrivers.ini"));
				dbx.SetValue("Connection Registry File", File("dbxconnections.ini"));
			}
			else
			{
				dbx.DeleteValue("Driver Registry File", false);
				dbx.DeleteValue("Connection Registry File", false);
			}
			Registry.CurrentUser.CreateSubKey(@"Software\Elrevia\BDS\5.0\Bdp").SetValue("Connection File", File("bdp.xml"));
			Registry.CurrentUser.CreateSubKey(@"Software\Elrevia\BDS\5.0\ElreviaDataExplorer").DeleteValue("CustomAssembly", false);
		}

		public static string DbxConnection(string name, string database, string quote)
		{
			return "[" + name + "]\nDriverName=MySQL\nHostName=localhost\nDatabase=" + database +
				"\nUser_Name=explorer\nPassword=explorer\nLoginPrompt=False\nQuoteObjects=" + quote + "\n\n";
		}

		public static string BdpConnection(string name, string database)
		{
			return "<Connection Name=\"" + name + "\" Provider=\"MySQL\" ConnectionString=\"database=" + database + ";" + Login + "\" ConnectionOptions=\"\" />";
		}

		public string File(string name)
		{
			return Path.Combine(Folder, name);
		}

		/// <summary>
		/// Starts the main window as the program does.
		/// </summary>
		public Harness Start()
		{
			Form = new DataExplore();
			Form.Show();
			Application.DoEvents();
			Explorer = (DataExplorerControl)((SplitContainer)Form.Controls[0]).Panel1.Controls[0];
			Tree = (TreeView)Field(Explorer, "treeView");
			return this;
		}

		/// <summary>
		/// Closes the main window and starts it again on the same files.
		/// </summary>
		public Harness Restart()
		{
			Form.Close();
			Form.Dispose();
			return Start();
		}

		/// <summary>
		/// Clicks the button with that text on the form.
		/// </summary>
		public static void Press(Form form, string text)
		{
			foreach (Control control in form.Controls)
				if (control is Button && control.Text == text)
					((Button)control).PerformClick();
		}

		public TabControl Tabs
		{
			get { return Form.GetTabControl(); }
		}

		public static void Sql(string database, params string[] statements)
		{
			using (MySqlConnection connection = new MySqlConnection("Server=localhost;User ID=explorer;Password=explorer;Database=" + database))
			{
				connection.Open();
				foreach (string statement in statements)
					new MySqlCommand(statement, connection).ExecuteNonQuery();
			}
		}

		public static object Scalar(string database, string query)
		{
			using (MySqlConnection connection = new MySqlConnection("Server=localhost;User ID=explorer;Password=explorer;Database=" + database))
			{
				connection.Open();
				return new MySqlCommand(query, connection).ExecuteScalar();
			}
		}

		public static object Field(object target, string name)
		{
			for (Type type = target.GetType(); ; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
				if (field != null)
					return field.GetValue(target);
			}
		}

		public static object Call(object target, string name, params object[] args)
		{
			return target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(target, args);
		}

		/// <summary>
		/// The node at the path of texts from a root, expanding each node on the way as a user would.
		/// </summary>
		public TreeNode Node(params string[] path)
		{
			TreeNodeCollection nodes = Tree.Nodes;
			TreeNode node = null;
			foreach (string text in path)
			{
				if (node != null)
					node.Expand();
				node = null;
				foreach (TreeNode child in nodes)
					if (child.Text == text)
						node = child;
				if (node == null)
					throw new Exception("no node " + text + " in " + String.Join("/", path));
				nodes = node.Nodes;
			}
			return node;
		}

		/// <summary>
		/// The texts of the children of the node at the path, after expanding it.
		/// </summary>
		public string[] Children(params string[] path)
		{
			TreeNode node = Node(path);
			node.Expand();
			return Texts(node);
		}

		public static string[] Texts(TreeNode node)
		{
			ArrayList texts = new ArrayList();
			foreach (TreeNode child in node.Nodes)
				texts.Add(child.Text);
			return (string[])texts.ToArray(typeof(string));
		}

		/// <summary>
		/// Selects the node and clicks the named item of the explorer's menus.
		/// </summary>
		public void Click(TreeNode node, string menuItem)
		{
			Tree.SelectedNode = node;
			((MenuItem)Field(Explorer, menuItem)).PerformClick();
			Application.DoEvents();
		}

		public bool Enabled(string menuItem)
		{
			return ((MenuItem)Field(Explorer, menuItem)).Enabled;
		}

		/// <summary>
		/// Answers the next dialog of type T (by name, for the framework's message box) once it shows.
		/// </summary>
		public static void Answer(string typeName, Action<Form> answer)
		{
			Timer timer = new Timer();
			timers.Add(timer);
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form.GetType().Name == typeName && form.Visible)
					{
						timer.Stop();
						timer.Dispose();
						answer(form);
						return;
					}
				}
			};
			timer.Start();
		}

		/// <summary>
		/// Answers the next message box with the result and returns a list that then holds its text.
		/// </summary>
		public static ArrayList AnswerMessage(DialogResult result)
		{
			ArrayList texts = new ArrayList();
			AnswerMessage(result, texts, null);
			return texts;
		}

		/// <summary>
		/// Answers the next message box with the result, adds its text to texts, then runs next (when given).
		/// </summary>
		public static void AnswerMessage(DialogResult result, ArrayList texts, Action next)
		{
			Answer("MessageBoxForm", delegate(Form box)
			{
				texts.Add(Field(box, "msgbox_text"));
				box.DialogResult = result;
				if (next != null)
					next();
			});
		}

		public static Control Find(Control parent, Type type)
		{
			foreach (Control child in parent.Controls)
			{
				if (type.IsInstanceOfType(child))
					return child;
				Control found = Find(child, type);
				if (found != null)
					return found;
			}
			return null;
		}

		public void Dispose()
		{
			foreach (Timer timer in timers)
				timer.Dispose();
			timers.Clear();
			if (Form != null)
			{
				Form.Close();
				Form.Dispose();
			}
			Directory.Delete(Folder, true);
			Registry.CurrentUser.CreateSubKey(@"Software\Elrevia\BDS\5.0\ElreviaDataExplorer").DeleteValue("CustomAssembly", false);
		}
	}
}
