/*
 * Backs the preferences dialog. Assigning FolderOptionsContainers splits every option into a shown
 * list and a hidden list by its Visible flag. The Add and Remove commands move the selected row
 * between the lists, and AddedFolderOptionsNames turns the shown list back into a name string. The
 * misc tab binds RunOnLogon and the language selection, where Locale maps a locale key to and from
 * LocaleNameIndex in Lang.DisplayStringList. Every label is fetched from the current display
 * strings when read, and OKCommand sets the dialog result and closes the window passed as its
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows;
using System.ComponentModel;

namespace pelretix.Apps.FolderOptionsExpress
{
	class PreferencesViewModel : INotifyPropertyChanged
	{
		// フィールド
		private PreferenceOptionItem _selectedRemovedOption;
		private PreferenceOptionItem _selectedAddedOption;
		/// <summary>
		/// Both lists exist from construction, so the FolderOptionsContainers setter can clear them
		/// before any other assignment.
		/// </summary>
		private ObservableCollection<PreferenceOptionItem> _removedOptions = new ObservableCollection<PreferenceOptionItem>();
		private ObservableCollection<PreferenceOptionItem> _addedOptions = new ObservableCollection<PreferenceOptionItem>();
		private bool _runOnLogon;
		private int _localeNameIndex;


		/// <summary>
		/// Command rejects null handlers; WPF polls each CanExecute method through CommandManager.
		/// </summary>
		public PreferencesViewModel()
		{
			// コマンド定義（メニュー表示前にデリゲートのインスタンスを作ることで、高速に表示できるはず）
			this.OKCommand = new Command(this.OKCommand_Execute, this.OKCommand_CanExecute);
			this.AddCommand = new Command(this.AddCommand_Execute, this.AddCommand_CanExecute);
			this.RemoveCommand = new Command(this.RemoveCommand_Execute, this.RemoveCommand_CanExecute);
		}


		public ObservableCollection<PreferenceOptionItem> RemovedOptions
		{
			get
			{
				return _removedOptions;
			}
			set
			{
				if (_removedOptions != value)
				{
					_removedOptions = value;
					OnPropertyChanged("RemovedOptions");
				}
			}
		}

		public ObservableCollection<PreferenceOptionItem> AddedOptions
		{
			get
			{
				return _addedOptions;
			}
			set
			{
				if (_addedOptions != value)
				{
					_addedOptions = value;
					OnPropertyChanged("AddedOptions");
				}
			}
		}

		public PreferenceOptionItem SelectedRemovedOption
		{
			get
			{
				return _selectedRemovedOption;
			}
			set
			{
				if (_selectedRemovedOption != value)
				{
					_selectedRemovedOption = value;
					OnPropertyChanged("SelectedRemovedOption");
				}
			}
		}

		public PreferenceOptionItem SelectedAddedOption
		{
			get
			{
				return _selectedAddedOption;
			}
			set
			{
				if (_selectedAddedOption != value)
				{
					_selectedAddedOption = value;
					OnPropertyChanged("SelectedAddedOption");
				}
			}
		}


		public List<FolderOptionsContainer> FolderOptionsContainers
		{
			set
			{
				// Earlier contents are discarded, so assigning twice rebuilds both lists from
				// scratch rather than appending.
				this.RemovedOptions.Clear();
				this.AddedOptions.Clear();

				// Only each container's direct Items are listed; a nested container appears as one
				// row and its children are not visited.
				foreach (var container in value)
				{
					// 全アイテムから
					foreach (var item in container.Items)
					{
						string tag = item.Name;
						// The option's Name doubles as the display-string key, so translations
						// must use the same names.
						string text = Lang.CurrentDisplayString.Items[tag];

						var optItem = new PreferenceOptionItem();
						optItem.Name = tag;
						optItem.Text = text;

						// A visible option goes to AddedOptions (shown) and a hidden one to
						// RemovedOptions, both in container order.
						if (item.Visible)
						{
							this.AddedOptions.Add(optItem);
						}
						else
						{
							this.RemovedOptions.Add(optItem);
						}
					}
				}
			}
		}

		public string AddedFolderOptionsNames
		{
			get
			{
				// Appends each name plus a semicolon: names A and B give "A;B;", with a trailing
				// separator, and an empty list gives an empty string.
				return this.AddedOptions.Aggregate("", (s, i) => s += (i.Name + ";"));
			}
		}


		/// <summary>
		/// スタートアップ登録
		/// </summary>
		public bool RunOnLogon
		{
			get
			{
				// Holds the checkbox state only; this class reads and writes no registry.
				return _runOnLogon;
			}
			set
			{
				if (_runOnLogon != value)
				{
					_runOnLogon = value;
					OnPropertyChanged("RunOnLogon");
				}
			}
		}


		/// <summary>
		/// 表示言語名
		/// </summary>
		public ObservableCollection<string> LocaleNameList
		{
			get
			{
				// A new collection is built on each read, in the same order Locale uses, so
				// LocaleNameIndex points at the matching entry.
				return new ObservableCollection<string>(Lang.DisplayStringList.Select(i => i.Name));
			}
		}

		/// <summary>
		/// 表示言語名リストインデックス
		/// </summary>
		public int LocaleNameIndex
		{
			set
			{
				if (_localeNameIndex != value)
				{
					_localeNameIndex = value;
					OnPropertyChanged("LocaleNameIndex");
				}
			}
			get
			{
				return _localeNameIndex;
			}
		}

		// 表示言語キー
		public string Locale
		{
			set
			{
				// IndexOf gives -1 for an unknown locale; the notification goes out for
				// LocaleNameIndex, not for Locale.
				LocaleNameIndex = Lang.DisplayStringList.Select(i => i.Locale).ToList().IndexOf(value);
			}
			get
			{
				// Requires LocaleNameIndex to be within the list; at -1 or past the end, the array
				// access throws IndexOutOfRangeException.
				return Lang.DisplayStringList.Select(i => i.Locale).ToArray()[_localeNameIndex];
			}
		}

		public string TitleString
		{
			get
			{
				// Each label getter looks up a fixed key in whichever display strings are current
				// at the moment of reading.
				return Lang.CurrentDisplayString.Items["TrayMenu_Pref_Title"];
			}
		}

		public string TabSelectItemString
		{
			get
			{
				return Lang.CurrentDisplayString.Items["TrayMenu_Pref_Tab_SelectItem"];
			}
		}

		public string TabMiscString
		{
			get
			{
				return Lang.CurrentDisplayString.Items["TrayMenu_Pref_Tab_Misc"];
			}
		}

		public string HiddenItemsString
		{
			get
			{
				return Lang.CurrentDisplayString.Items["TrayMenu_Pref_HiddenItems"];
			}
		}

		public string ShowedItemsString
		{
			get
			{
				return Lang.CurrentDisplayString.Items["TrayMenu_Pref_ShowedItems"];
			}
		}

		public string AddButtonString
		{
			get
			{
				return Lang.CurrentDisplayString.Items["TrayMenu_Pref_Add"];
			}
		}

		public string RemoveButtonString
		{
			get
			{
				return Lang.CurrentDisplayString.Items["TrayMenu_Pref_Remove"];
			}
		}

		public string GroupBoxStartupString
		{
			get
			{
				return Lang.CurrentDisplayString.Items["TrayMenu_Pref_GroupBox_Startup"];
			}
		}

		public string GroupBoxLanguageString
		{
			get
			{
				return Lang.CurrentDisplayString.Items["TrayMenu_Pref_GroupBox_Language"];
			}
		}

		public string StartLogonString
		{
			get
			{
				return Lang.CurrentDisplayString.Items["TrayMenu_Pref_StartLogon"];
			}
		}

		public string DisplayLanguageString
		{
			get
			{
				return Lang.CurrentDisplayString.Items["TrayMenu_Pref_DisplayLanguage"];
			}
		}

		public string OKString
		{
			get
			{
				return Lang.CurrentDisplayString.Items["OK"];
			}
		}

		public string CancelString
		{
			get
			{
				return Lang.CurrentDisplayString.Items["Cancel"];
			}
		}

		#region Commands

		/// <summary>
		/// AddCommand
		/// </summary>
		public ICommand AddCommand { get; private set; }

		/// <summary>
		/// AddCommand execute method.
		/// </summary>
		public void AddCommand_Execute(object parameter)
		{
			// 選択アイテム移動
			var item = this.SelectedRemovedOption;
			// Moves the selected row; Remove matches by reference because PreferenceOptionItem
			// does not override Equals, and WPF runs this only after AddCommand_CanExecute found a
			// selection.
			this.AddedOptions.Add(item);
			this.RemovedOptions.Remove(item);
		}

		/// <summary>
		/// AddCommand CanExecute method.
		/// </summary>
		public bool AddCommand_CanExecute(object parameter)
		{
			return this.SelectedRemovedOption != null;
		}

		/// <summary>
		/// RemoveCommand
		/// </summary>
		public ICommand RemoveCommand { get; private set; }

		/// <summary>
		/// RemoveCommand execute method.
		/// </summary>
		public void RemoveCommand_Execute(object parameter)
		{
			// 選択アイテム移動
			var item = this.SelectedAddedOption;
			// Mirror of AddCommand_Execute, moving the shown row back to the hidden list.
			this.RemovedOptions.Add(item);
			this.AddedOptions.Remove(item);
		}

		/// <summary>
		/// RemoveCommand CanExecute method.
		/// </summary>
		public bool RemoveCommand_CanExecute(object parameter)
		{
			return this.SelectedAddedOption != null;
		}

		/// <summary>
		/// OKCommand
		/// </summary>
		public ICommand OKCommand { get; private set; }

		/// <summary>
		/// OKCommand execute method.
		/// </summary>
		public void OKCommand_Execute(object parameter)
		{
			// ダイアログ閉じる。
			(parameter as PreferencesView).DialogResult = true;
			(parameter as PreferencesView).Close();
		}

		/// <summary>
		/// OKCommand CanExecute method.
		/// </summary>
		public bool OKCommand_CanExecute(object parameter)
		{
			// OK is always enabled. The bound parameter must be the PreferencesView, since the
			// execute method casts it with as and sets DialogResult, which closes a modal window
			// and makes ShowDialog return true.
			return true;
		}
		#endregion


		// property change notification
		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Notifies bindings only when a handler is attached; each property setter above calls the
		/// string overload after storing a changed value.
		/// </summary>
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, e);
			}
		}

		protected void OnPropertyChanged(string name)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}
		#endregion
	}
}
