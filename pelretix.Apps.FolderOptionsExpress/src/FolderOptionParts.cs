/*
 * Models folder options as a tree of registry-backed settings. Each FolderOption names a registry
 * path, a value name and kind, and the values written for the checked and unchecked states.
 * Containers group child options, and choice options keep a list of items, each with its own
 * checked state and value. FolderOptionMenuItem attaches an option to a WinForms menu item and
 * links it to its parent menu so its siblings can be found.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;

namespace pelretix.Apps.FolderOptionsExpress
{
	class FolderOptionMenuItem : ToolStripMenuItem
	{
		/// <summary>
		/// データ
		/// </summary>
		public FolderOption Option { get; set; }

		/// <summary>
		/// 親メニュー
		/// </summary>
		public FolderOptionMenuItem ParentMenu { get; set; }

		/// <summary>
		/// 兄弟メニュー
		/// </summary>
		public List<FolderOptionMenuItem> Siblings
		{
			get
			{
				// Top-level items have no parent and return null rather than an empty list.
				if (this.ParentMenu == null)
				{
					return null;
				}

				var list = new List<FolderOptionMenuItem>();

				// Every item in the parent's drop-down must be a FolderOptionMenuItem or the cast
				// throws InvalidCastException; the item itself is skipped by reference.
				foreach (var item in this.ParentMenu.DropDown.Items)
				{
					var fmi = (FolderOptionMenuItem)item;
					if (fmi != this)
					{
						list.Add(fmi);
					}
				}

				return list;
			}
		}

	}

	class FolderOption
	{
		public FolderOption()
		{
			// Options start visible; subclass constructors run this one first.
			this.Visible = true;
		}

		/// <summary>
		/// テキスト
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// 表示/非表示
		/// </summary>
		public bool Visible { get; set; }

		public string RegistryPath { get; set; }

		public string RegistryName { get; set; }

		public RegistryValueKind RegistryKind { get; set; }

		public object DefaultValue { get; set; }

		/// <summary>
		/// 「はい」の場合の値
		/// </summary>
		public object CheckedValue { get; set; }

		/// <summary>
		/// 「いいえ」の場合の値
		/// </summary>
		public object UncheckedValue { get; set; }
	}

	class CheckedFolderOption : FolderOption
	{
		public CheckedFolderOption() { }

		/// <summary>
		/// レジストリと同期されたチェック状目
		/// </summary>
		public bool Checked { get; set; }

	}

	class SelectedFolderOption : FolderOption
	{
		public SelectedFolderOption()
		{
			this.Items = new List<SelectedFolderOptionItem>();
		}

		/// <summary>
		/// 選択アイテムリスト
		/// </summary>
		/// <remarks>
		/// 各アイテムは表示/非表示でVisibleプロパティが機能する
		/// さらに，チェック状態がCheckedプロパティになる
		/// </remarks>
		public List<SelectedFolderOptionItem> Items { get; private set; }

	}

	class SelectedFolderOptionItem : CheckedFolderOption
	{
		/// <summary>
		/// 現在選択値
		/// </summary>
		public object Value { get; set; }

	}

	class FolderOptionsContainer : FolderOption
	{
		public FolderOptionsContainer()
		{
			this.Items = new List<FolderOption>();
		}

		/// <summary>
		/// 子アイテムのリスト
		/// </summary>
		public List<FolderOption> Items { get; private set; }

	}
}
