using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace mu.Libs.Language
{
	/// <summary>
	/// The texts of one language, each under its key.
	/// </summary>
	public class DisplayString
	{
		public DisplayString()
		{
			this.Items = new Dictionary<string, string>();
		}

		/// <summary>
		/// The language's own name, as the language list shows it.
		/// </summary>
		public string Name { get; set; }

		public string Locale { get; set; }

		public Dictionary<string, string> Items { get; private set; }
	}

	/// <summary>
	/// The languages of one program. The embedded resource gives the keys; each language file,
	/// a DisplayString root element whose id is the group's, gives a locale, a name and the texts
	/// of its Item elements.
	/// </summary>
	public class DisplayStringGroup
	{
		private string _id;
		private List<string> _keys = new List<string>();
		private List<DisplayString> _displayStrings = new List<DisplayString>();

		public DisplayStringGroup(string id)
		{
			this._id = id;
		}

		/// <summary>
		/// The loaded languages, in load order.
		/// </summary>
		public DisplayString[] DisplayStringList
		{
			get
			{
				return this._displayStrings.ToArray();
			}
		}

		/// <summary>
		/// Reads the keys from a resource embedded in the calling assembly.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadDisplayStringFromEmbeddedResource(string name)
		{
			using (Stream stream = Assembly.GetCallingAssembly().GetManifestResourceStream(name))
			{
				this._keys.AddRange(XElement.Load(stream).Elements("Item").Select(i => (string)i.Attribute("key")));
			}
		}

		/// <summary>
		/// Adds the language of a file, unless its id is another group's. Every key gets a text,
		/// "" where the file has none, and keys the resource lacks are left out.
		/// </summary>
		public void LoadDisplayStringFromFile(string path)
		{
			XElement xRoot = XElement.Load(path);
			if ((string)xRoot.Attribute("id") != this._id)
			{
				return;
			}

			DisplayString ds = new DisplayString();
			ds.Locale = (string)xRoot.Attribute("locale");
			ds.Name = (string)xRoot.Attribute("name");
			foreach (string key in this._keys)
			{
				ds.Items[key] = xRoot.Elements("Item").Where(i => (string)i.Attribute("key") == key).Select(i => i.Value).FirstOrDefault() ?? "";
			}

			this._displayStrings.Add(ds);
		}

		/// <summary>
		/// The language of the locale, or the first loaded one when no file has it.
		/// </summary>
		public DisplayString GetDisplayString(string locale)
		{
			return this._displayStrings.Where(d => d.Locale == locale).FirstOrDefault() ?? this._displayStrings.FirstOrDefault();
		}
	}
}
