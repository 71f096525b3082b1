/*
 * Holds the process-wide display-string set. Load builds a group from an embedded default file
 * plus every .xml file in a Languages folder beside the executable. ChangeDisplayString switches
 * the current language and notifies subscribers. Load must run before any other member, since each
 * one dereferences the static instance that Load creates.
 */
using System;
using mu.Libs.Language;
using System.IO;
using System.Reflection;

namespace pelretix.Apps.FolderOptionsExpress
{
	class Lang
	{
		private DisplayStringGroup _dsGroup;
		private DisplayString _ds;


		private static Lang _Lang;

		private Lang() { }

		public static void Load()
		{
			DisplayStringGroup dsGroup = new DisplayStringGroup("2E995669-C7C8-454F-B8C3-F9489024DE0D");
			//キーだけがリソース埋め込みから
			dsGroup.LoadDisplayStringFromEmbeddedResource("mu.Apps.FolderOptionsExpress.Languages.default.xml");
			//外部ファイルから

			string path = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Languages");
			// Only the top folder is searched; a missing folder makes GetFiles throw before the
			// instance is assigned.
			var files = Directory.GetFiles(path, "*.xml", SearchOption.TopDirectoryOnly);
			foreach (var f in files)
			{
				dsGroup.LoadDisplayStringFromFile(f);
			}

			// 設定しないと探すときに例外発生
			_Lang = new Lang();
			_Lang._ds = dsGroup.GetDisplayString("");
			_Lang._dsGroup = dsGroup;
		}

		public static event EventHandler<EventArgs> DisplayStringChanged
		{
			add
			{
				_Lang._displayStringChanged += value;
			}
			remove
			{
				_Lang._displayStringChanged -= value;
			}
		}
		private event EventHandler<EventArgs> _displayStringChanged;

		public static DisplayString CurrentDisplayString
		{
			get
			{
				return _Lang._ds;
			}
		}

		public static DisplayString[] DisplayStringList
		{
			get
			{
				return _Lang._dsGroup.DisplayStringList;
			}
		}

		public static void ChangeDisplayString(string locale)
		{
			_Lang._ds = _Lang._dsGroup.GetDisplayString(locale);

			// 言語切り替え通知
			if (_Lang._displayStringChanged != null)
			{
				// Handlers receive a null sender and null arguments, and are called on every
				// switch, even to the same locale.
				_Lang._displayStringChanged(null, null);
			}
		}
	}
}
