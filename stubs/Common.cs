// Stand-in for the data-provider framework's Elrevia.Data.Common namespace: only what the explorer calls.
using System;
using System.Collections;
using System.ComponentModel;
using System.Resources;
using System.Text;

namespace Elrevia.Data.Common
{
	public enum BdpIsolation { ReadUncommitted, ReadCommitted, RepeatableRead, Serializable }

	public class BdpResources
	{
		static readonly ResourceManager manager = new ResourceManager("Elrevia.Data.Common.BdpResources", typeof(BdpResources).Assembly);

		public static string GetString(string name)
		{
			return manager.GetString(name);
		}
	}

	public class LocalizableCategoryAttribute : CategoryAttribute
	{
		public LocalizableCategoryAttribute(string category) : base(category) {}

		protected override string GetLocalizedString(string value)
		{
			return BdpResources.GetString(value);
		}
	}

	/// <summary>
	/// A named connection: its provider, the key=value; pairs of its connection string, and its options.
	/// </summary>
	public class BdpConnectionString
	{
		Hashtable properties = new Hashtable(StringComparer.OrdinalIgnoreCase);
		string name = "";
		string provider = "";
		string options = "";

		[Browsable(false)]
		public Hashtable PropertyDictionary
		{
			get { return properties; }
		}

		[LocalizableCategory("BDPCS.Connection")]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		[LocalizableCategory("BDPCS.ProviderSettings")]
		public string Provider
		{
			get { return provider; }
			set { provider = value; }
		}

		[LocalizableCategory("BDPCS.Connection")]
		public string ConnectionString
		{
			get
			{
				StringBuilder text = new StringBuilder();
				foreach (DictionaryEntry entry in properties)
					if (entry.Value != null)
						text.Append(entry.Key).Append('=').Append(entry.Value).Append(';');
				return text.ToString();
			}
			set
			{
				properties.Clear();
				foreach (string pair in (value ?? "").Split(';'))
				{
					int pos = pair.IndexOf('=');
					if (pos > 0)
						properties[pair.Substring(0, pos).Trim()] = pair.Substring(pos + 1);
				}
			}
		}

		[LocalizableCategory("BDPCS.Options")]
		public string ConnectionOptions
		{
			get { return options; }
			set { options = value; }
		}

		public void SetProvider(string providerName)
		{
			provider = providerName;
		}
	}
}
