/*
 * Shows a Windows notification-area icon whose context menu turns Explorer folder options on and
 * off by writing values under HKEY_CURRENT_USER. At start it loads an embedded XML configuration,
 * keeping only the blocks for the current OS version, into containers of "checked" options (two
 * values) and "selected" options (a choice of items); the saved option names decide which ones are
 * visible. The menu tree then gets one FolderOptionMenuItem per container, option and item, each
 * linked to its model object. Check marks are reread from the registry each time a drop-down
 * opens, and a click writes the new value and then tells the shell to refresh. The Preferences
 * dialog works on the same option objects and saves visibility, language and logon settings.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.IO;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using pelretix.Libs.WinApi;
using pelretix.Apps.FolderOptionsExpress.Properties;

namespace pelretix.Apps.FolderOptionsExpress
{
    /// <summary>
    /// Owns the tray icon, the option model built from configuration and the menu items that point
    /// into that model. Everything is built in the constructor, so the icon is on screen as soon as
    /// an instance exists.
    /// </summary>
    internal class TaskTray : IDisposable
    {
        /// <summary>
        /// Created in Initialize and removed in Dispose; SetMenuText uses its ContextMenuStrip as
        /// the owner of the option items, so the menu must be assigned to it first.
        /// </summary>
        private NotifyIcon _notify = null;

        private ToolStripMenuItem _menuItemExit = null;
        private ToolStripMenuItem _menuItemPref = null;
        private ToolStripMenuItem _menuItemHelp = null;
        private ToolStripMenuItem _menuItemAbout = null;

        /// <summary>
        /// Containers kept in the order their names first appear in the configuration; the
        /// Preferences view model receives this same list, so changes made there reach these
        /// objects.
        /// </summary>
        private List<FolderOptionsContainer> _options = new List<FolderOptionsContainer>();
        /// <summary>
        /// One top-level menu item per container, in the same order as _options; these are inserted
        /// between separators in the tray menu.
        /// </summary>
        private List<FolderOptionMenuItem> _optionMenuItems = new List<FolderOptionMenuItem>();

        /// <summary>
        /// Shown on every container menu item.
        /// </summary>
        private Image _folderOptionsContainerImage = null;
        /// <summary>
        /// Shown on every selected-option menu item that opens a list of choices.
        /// </summary>
        private Image _selectedFolderOptionImage = null;

        /// <summary>
        /// Used for checked options, chosen by the Checked state read in the drop-down handler.
        /// </summary>
        private Image _checkedImage = null;
        private Image _uncheckedImage = null;
        /// <summary>
        /// Used for the items of selected options, which behave like radio buttons.
        /// </summary>
        private Image _radioOn = null;
        private Image _radioOff = null;

        public TaskTray()
        {
            // Order is fixed inside Initialize: images, then configuration, then icon, then menu.
            Initialize();
        }

        #region Dispose
        public void Dispose()
        {
            // Hides the tray icon by disposing it; a null check covers an instance whose
            // Initialize threw before the icon was created.
            if (_notify != null)
            {
                _notify.Dispose();
            }
        }
        #endregion

        #region Initialize
        private void Initialize()
        {
            // Load embedded images.
            _folderOptionsContainerImage = LoadEmbeddedImage("FolderOptionsContainer.png");
            // The images must be loaded before InitializeTrayMenu, because the option menu items
            // copy them when they are created.
            _selectedFolderOptionImage = LoadEmbeddedImage("SelectedFolderOption.png");

            _checkedImage = LoadEmbeddedImage("Checked.png");
            _uncheckedImage = LoadEmbeddedImage("Unchecked.png");
            _radioOn = LoadEmbeddedImage("RadioOn.png");
            _radioOff = LoadEmbeddedImage("RadioOff.png");

            // Must run before InitializeTrayMenu, which builds its items from _options.
            InitializeFolderOptionsConfig();

            // Create tasktray icon.
            _notify = new NotifyIcon();
            // Double-clicking the icon opens the same Preferences dialog as the menu item.
            _notify.DoubleClick += Notify_DoubleClick;
            _notify.Icon = LoadEmbeddedIcon("TrayIcon.png");
            _notify.Visible = true;
            
            // Runs after _notify exists, because it assigns the context menu to it.
            InitializeTrayMenu();
        }

        /// <summary>
        /// Fills _options from the embedded XML, which has FolderOptions blocks that hold
        /// containers, which hold Option elements. Each Option becomes a CheckedFolderOption or a
        /// SelectedFolderOption with its registry path, name, kind and default value. Visibility
        /// comes from the saved list of option names.
        /// </summary>
        private void InitializeFolderOptionsConfig()
        {
            // The default list ends with ';', so Split leaves an empty last entry; that entry
            // matches only an option whose name is empty.
            string[] addedFolderOptionNames = Settings.Default.SelectedFolderOptionsNames.Split(';');

            // Load FolderOptions configuration from embedded file.
            using (StreamReader file = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("pelretix.Apps.FolderOptionsExpress.FolderOptionsConfiguration.xml"), Encoding.UTF8))
            {
                XElement xElem = XElement.Load(file);
                // The element names must match the embedded resource exactly as spelled here.
                XElement xFolderOptions = xElem.Element("pelretix.Apps.FolderOptionsExpress").Element("FolderOptionsConfiguraions");
                foreach (XElement xFolderOption in xFolderOptions.Elements("FolderOptions"))
                {
                    // Check the OS version.
                    string osVersion = xFolderOption.Attribute("version").Value;
                    // An empty version attribute applies the block to every OS. Otherwise it is a
                    // ';' list: a block marked "6.1;6.2" is used only when App.OSVersion equals
                    // one of the entries exactly.
                    if (!String.IsNullOrEmpty(osVersion))
                    {
                        if (osVersion.Split(';').Where(p => p == App.OSVersion).Count() == 0)
                        {
                            continue;
                        }
                    }

                    // Load items in each container from configuration.
                    foreach (XElement xContainer in xFolderOption.Elements("FolderOptionsContainer"))
                    {
                        // Get the container or new container.
                        FolderOptionsContainer container = _options.Where(p => p.Name == xContainer.Attribute("name").Value).FirstOrDefault();
                        if (container == null)
                        {
                            container = new FolderOptionsContainer();
                            container.Name = xContainer.Attribute("name").Value;

                            _options.Add(container);
                        }

                        // Load option in each container from configuration.
                        foreach (XElement xOption in xContainer.Elements("Option"))
                        {
                            string name = xOption.Attribute("name").Value;
                            // An option is visible only when its name appears in the saved list;
                            // the comparison is exact and case-sensitive.
                            bool visible = addedFolderOptionNames.Where(p => xOption.Attribute("name").Value == p).Count() > 0;
                            string type = xOption.Attribute("type").Value;

                            // An option whose type is neither "Checked" nor "Selected" is skipped
                            // and gets no menu item.
                            switch (type)
                            {
                                case "Checked":
                                    // Generate the checked option.
                                    CheckedFolderOption checkedOption = new CheckedFolderOption();
                                    checkedOption.Name = name;
                                    checkedOption.Visible = visible;
                                    checkedOption.RegistryPath = xOption.Attribute("registryPath").Value;
                                    checkedOption.RegistryName = xOption.Attribute("registryName").Value;
                                    // The attribute text must be a RegistryValueKind name, for
                                    // example "DWord" or "Binary"; Enum.Parse throws on any other
                                    // name.
                                    checkedOption.RegistryKind = (RegistryValueKind)Enum.Parse(typeof(RegistryValueKind), xOption.Attribute("registryKind").Value);
                                    checkedOption.DefaultValue = xOption.Attribute("default").Value;
                                    // Both values stay as strings. The click handler writes them
                                    // unchanged, and the drop-down handler turns them into UInt32
                                    // for comparison, so they must be decimal text such as "1" and
                                    // "0".
                                    checkedOption.CheckedValue = xOption.Attribute("checkedValue").Value;
                                    checkedOption.UncheckedValue = xOption.Attribute("uncheckedValue").Value;

                                    container.Items.Add(checkedOption);
                                    break;

                                case "Selected":
                                    // Generate the selected option.
                                    SelectedFolderOption selectedOption = new SelectedFolderOption();
                                    selectedOption.Name = name;
                                    selectedOption.Visible = visible;
                                    selectedOption.RegistryPath = xOption.Attribute("registryPath").Value;
                                    selectedOption.RegistryName = xOption.Attribute("registryName").Value;
                                    selectedOption.RegistryKind = (RegistryValueKind)Enum.Parse(typeof(RegistryValueKind), xOption.Attribute("registryKind").Value);
                                    selectedOption.DefaultValue = xOption.Attribute("default").Value;

                                    // Generate the selected option item.
                                    foreach (XElement xOptionItem in xOption.Elements("Item"))
                                    {
                                        SelectedFolderOptionItem selectedOptionItem = new SelectedFolderOptionItem();
                                        selectedOptionItem.Name = xOptionItem.Attribute("name").Value;
                                        selectedOptionItem.Value = xOptionItem.Attribute("value").Value;

                                        selectedOption.Items.Add(selectedOptionItem);
                                    }

                                    container.Items.Add(selectedOption);
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the context menu as About, Help, separator, Preferences, separator, the option
        /// containers, separator, Exit, and then swaps the English placeholder texts for the
        /// current language.
        /// </summary>
        private void InitializeTrayMenu()
        {
            // Create option menu from container.
            InitializeOptionMenuItems();

            // Create tasktray menu.
            ContextMenuStrip menu = new ContextMenuStrip();

            _menuItemExit = new ToolStripMenuItem();
            _menuItemExit.Click += MenuItemExit_Click;
            _menuItemExit.Text = "Exit";

            _menuItemPref = new ToolStripMenuItem();
            _menuItemPref.Click += MenuItemPref_Click;
            _menuItemPref.Text = "Preferences...";
            Font font = _menuItemPref.Font;
            // Until a font is set the item reads the shared default toolstrip font, so it is kept.
            _menuItemPref.Font = new Font(font, font.Style | FontStyle.Bold);

            _menuItemPref.Image = LoadEmbeddedImage("Settings.png");

            _menuItemHelp = new ToolStripMenuItem();
            _menuItemHelp.Click += MenuItemHelp_Click;
            _menuItemHelp.Text = "Online help";

            _menuItemAbout = new ToolStripMenuItem();
            _menuItemAbout.Click += MenuItemAbout_Click;
            _menuItemAbout.Text = "About 'FolderOptions Express' ...";

            menu.Items.Add(_menuItemAbout);
            menu.Items.Add(_menuItemHelp);
            // Adding the text "-" creates a separator instead of a clickable item.
            menu.Items.Add("-");
            menu.Items.Add(_menuItemPref);
            menu.Items.Add("-");
            foreach (ToolStripMenuItem menuItem in _optionMenuItems)
            {
                menu.Items.Add(menuItem);
            }
            menu.Items.Add("-");
            menu.Items.Add(_menuItemExit);

            _notify.ContextMenuStrip = menu;
            // Tooltip shown when the pointer rests on the tray icon.
            _notify.Text = "FolderOptions Express";
            
            // Set text by current language.
            SetMenuText();
        }

        /// <summary>
        /// Builds a three-level tree: container item, then an option item (a toggle, or a submenu
        /// for a selected option), then one radio item for each choice. Each node keeps its model
        /// object in Option and, where a click needs it, its parent in ParentMenu.
        /// </summary>
        private void InitializeOptionMenuItems()
        {
            foreach (FolderOptionsContainer option in _options)
            {
                FolderOptionMenuItem menuItem = new FolderOptionMenuItem();
                menuItem.Option = option;
                menuItem.Text = option.Name;
                menuItem.Image = _folderOptionsContainerImage;
                // Uses the container's own Visible value; an option's Visible is applied
                // separately to its item.
                menuItem.Visible = option.Visible;
                // Each level gets its own drop-down so that DropDownOpening can refresh the marks
                // just before it is shown.
                menuItem.DropDown = new ContextMenuStrip();
                menuItem.DropDownOpening += FolderOptionMenuItem_DropDownOpening;

                // Create menu-items by options.
                foreach (FolderOption folderOption in option.Items)
                {
                    Type type = folderOption.GetType();
                    if (type == typeof(CheckedFolderOption))
                    {
                        // Checked option.
                        CheckedFolderOption checkedOption = folderOption as CheckedFolderOption;

                        FolderOptionMenuItem subMenuItem = new FolderOptionMenuItem();
                        subMenuItem.Option = checkedOption;
                        // The click handler reads the registry data from Option, so ParentMenu is
                        // only informational for checked options.
                        subMenuItem.ParentMenu = menuItem;
                        subMenuItem.Text = checkedOption.Name;
                        subMenuItem.Visible = checkedOption.Visible;
                        subMenuItem.Click += MenuItemCheckedOption_Click;

                        menuItem.DropDown.Items.Add(subMenuItem);
                    }
                    else if (type == typeof(SelectedFolderOption))
                    {
                        // Selected option.
                        SelectedFolderOption selectedOption = folderOption as SelectedFolderOption;

                        FolderOptionMenuItem subMenuItem = new FolderOptionMenuItem();
                        subMenuItem.Option = selectedOption;
                        subMenuItem.Text = selectedOption.Name;
                        subMenuItem.Visible = selectedOption.Visible;
                        subMenuItem.DropDown = new ContextMenuStrip();
                        // Also hooked to the shared handler, but that handler only acts on checked
                        // and selected options. The radio marks are set when the parent container
                        // opens.
                        subMenuItem.DropDownOpening += FolderOptionMenuItem_DropDownOpening;
                        subMenuItem.Image = _selectedFolderOptionImage;

                        // Create menu-items by selectable options.
                        foreach (SelectedFolderOptionItem selectedOptionItem in selectedOption.Items)
                        {
                            FolderOptionMenuItem selectedMenuItem = new FolderOptionMenuItem();
                            selectedMenuItem.Option = selectedOptionItem;
                            // MenuItemSelectedOption_Click writes to the registry through
                            // ParentMenu.Option, because the path, name and kind belong to the
                            // selected option and not to the item.
                            selectedMenuItem.ParentMenu = subMenuItem;
                            selectedMenuItem.Text = selectedOptionItem.Name;
                            selectedMenuItem.Visible = selectedOptionItem.Visible;
                            selectedMenuItem.Click += MenuItemSelectedOption_Click;

                            subMenuItem.DropDown.Items.Add(selectedMenuItem);
                        }

                        // Ignore option without selectable items.
                        if (subMenuItem.DropDown.Items.Count > 0)
                        {
                            menuItem.DropDown.Items.Add(subMenuItem);
                        }
                    }
                }

                // A container with no usable children is disabled; for example, one whose only
                // option is a Selected type with no Item elements ends up empty.
                menuItem.Enabled = menuItem.DropDown.Items.Count > 0;
                _optionMenuItems.Add(menuItem);
            }
        }

        /// <summary>
        /// Reads HKCU in read-only mode each time a drop-down opens, so the marks follow changes
        /// made outside this program. Opened on a container, it refreshes the checked toggles and
        /// the radio items of each selected option. Opened on a selected option, its children carry
        /// SelectedFolderOptionItem, which matches neither branch, so nothing changes.
        /// </summary>
        private void FolderOptionMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            FolderOptionMenuItem menuItem = sender as FolderOptionMenuItem;
            foreach (FolderOptionMenuItem subMenuItem in menuItem.DropDown.Items)
            {
                // Update the check mark of options by current registy value.
                Type type = subMenuItem.Option.GetType();
                if (type == typeof(CheckedFolderOption))
                {
                    CheckedFolderOption checkedOption = subMenuItem.Option as CheckedFolderOption;
                    // The comparison is numeric: CheckedValue "1" matches a stored DWORD of 1.
                    UInt32 checkedValue = Convert.ToUInt32(checkedOption.CheckedValue);

                    RegistryKey key = Registry.CurrentUser.OpenSubKey(checkedOption.RegistryPath, false);
                    if (key != null)
                    {
                        // A missing value falls back to the configured default string, so the same
                        // conversion covers both cases.
                        UInt32 currentValue = Convert.ToUInt32(key.GetValue(checkedOption.RegistryName, checkedOption.DefaultValue));
                        // The result is cached on the option, and the click handler toggles from
                        // this cached state.
                        checkedOption.Checked = currentValue == checkedValue;
                        key.Close();
                    }
                    else
                    {
                        UInt32 defaultValue = Convert.ToUInt32(checkedOption.DefaultValue);
                        checkedOption.Checked = defaultValue == checkedValue;
                    }
                    subMenuItem.Image = checkedOption.Checked ? _checkedImage : _uncheckedImage;
                    // Visibility is applied again on each opening, so choices made in Preferences
                    // show up the next time the menu opens.
                    subMenuItem.Visible = checkedOption.Visible;
                }
                else if (type == typeof(SelectedFolderOption))
                {
                    // For selected folderoption.
                    foreach (FolderOptionMenuItem selectedMenuItem in subMenuItem.DropDown.Items)
                    {
                        SelectedFolderOptionItem selectedOptionItem = selectedMenuItem.Option as SelectedFolderOptionItem;

                        // Only Binary and DWord are handled; for any other kind the item's Checked
                        // state stays as it was.
                        switch (subMenuItem.Option.RegistryKind)
                        {
                            case RegistryValueKind.Binary:
                                {
                                    // Case of binary.
                                    BitArray itemValue = new BitArray(HexStringToBytes(selectedOptionItem.Value.ToString()));

                                    RegistryKey key = Registry.CurrentUser.OpenSubKey(subMenuItem.Option.RegistryPath, false);
                                    // As in the DWord branch, a missing key or value reads as the
                                    // configured default. The key is closed before the comparison.
                                    byte[] defaultValue = HexStringToBytes(subMenuItem.Option.DefaultValue.ToString());
                                    object currentValue = defaultValue;
                                    if (key != null)
                                    {
                                        currentValue = key.GetValue(subMenuItem.Option.RegistryName, defaultValue);
                                        key.Close();
                                    }
                                    // BitArray.And requires both arrays to be the same length, so
                                    // an item's hex value must have as many bytes as the stored
                                    // value.
                                    BitArray registoryValue = new BitArray((byte[])currentValue);
                                    BitArray maskedValue = new BitArray(itemValue).And(registoryValue);
                                    // Treats the item value as a bit mask and checks it when every
                                    // one of its bits is set in the registry value. Example: item
                                    // "0400" gives {0x04,0x00}. Stored {0x24,0x00} ANDs to
                                    // {0x04,0x00}, equal to the item, so it is checked; stored
                                    // {0x20,0x00} gives {0x00,0x00}, so it is not.
                                    selectedOptionItem.Checked = maskedValue.Cast<bool>().SequenceEqual(itemValue.Cast<bool>());
                                    break;
                                }

                            case RegistryValueKind.DWord:
                                {
                                    // Case of dword
                                    UInt32 defaultValue = Convert.ToUInt32(subMenuItem.Option.DefaultValue);
                                    UInt32 itemValue = Convert.ToUInt32(selectedOptionItem.Value);

                                    RegistryKey key = Registry.CurrentUser.OpenSubKey(subMenuItem.Option.RegistryPath, false);
                                    if (key != null)
                                    {
                                        // Exact equality, so for one stored value only the items
                                        // carrying that exact value are checked.
                                        UInt32 currentValue = Convert.ToUInt32(key.GetValue(subMenuItem.Option.RegistryName, subMenuItem.Option.DefaultValue));
                                        selectedOptionItem.Checked = currentValue == itemValue;
                                        key.Close();
                                    }
                                    else
                                    {
                                        selectedOptionItem.Checked = defaultValue == itemValue;
                                    }
                                    break;
                                }
                        }
                        // Radio images follow the Checked states computed above.
                        selectedMenuItem.Image = selectedOptionItem.Checked ? _radioOn : _radioOff;
                    }
                    // Visibility of the option submenu is reapplied from the model, as for checked
                    // options.
                    subMenuItem.Visible = subMenuItem.Option.Visible;
                }
            }
        }
        #endregion

        #region NotifyIcon_Event
        /// <summary>
        /// Tack-tray was double clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event ardguments.</param>
        private void Notify_DoubleClick(object sender, EventArgs e)
        {
            // Reuses the Preferences handler, so its single-window check also applies to
            // double-clicks.
            MenuItemPref_Click(sender, e);
        }

        /// <summary>
        /// Exit menu-item was clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event ardguments.</param>
        private void MenuItemExit_Click(object sender, EventArgs e)
        {
            // Ends the WPF application that hosts this WinForms tray icon.
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Preferences menu-item was clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event ardguments.</param>
        private void MenuItemPref_Click(object sender, EventArgs e)
        {
            // Allows only one Preferences window: if one is open it is brought forward, otherwise
            // a new modal dialog is shown.
            PreferencesView view = System.Windows.Application.Current.Windows.OfType<PreferencesView>().FirstOrDefault();
            if (view == null)
            {
                view = new PreferencesView();
                PreferencesViewModel viewModel = (PreferencesViewModel)view.DataContext;
                // The view model gets the live list, not a copy, so the options the dialog shows
                // are the same objects the menu uses.
                viewModel.FolderOptionsContainers = _options;
                viewModel.RunOnLogon = App.RunOnLogon;
                viewModel.Locale = Settings.Default.Language;

                // Settings change only when the dialog returns true; cancelling or closing it
                // leaves everything unchanged.
                if (view.ShowDialog() == true)
                {
                    // Every option's visibility is recomputed from the returned ';' list: an
                    // option named in the list is shown, and any option not named is hidden.
                    string[] addedFolderOptionNames = viewModel.AddedFolderOptionsNames.Split(';');
                    foreach (FolderOptionsContainer container in _options)
                    {
                        foreach (FolderOption option in container.Items)
                        {
                            if (addedFolderOptionNames.Where(p => option.Name == p).Count() > 0)
                            {
                                option.Visible = true;
                            }
                            else
                            {
                                option.Visible = false;
                            }
                        }
                    }
                    App.RunOnLogon = viewModel.RunOnLogon;
                    Settings.Default.SelectedFolderOptionsNames = viewModel.AddedFolderOptionsNames;
                    Settings.Default.Language = viewModel.Locale;
                    // Writes the user-scoped Language and option-name values to the user's
                    // settings so they apply at the next start.
                    Settings.Default.Save();

                    Lang.ChangeDisplayString(viewModel.Locale);
                    // Switches the language first, because SetMenuText reads from the current
                    // display strings.
                    SetMenuText();
                }
            }
            else
            {
                view.Activate();
            }
        }

        /// <summary>
        /// Help menu-item was clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event ardguments.</param>
        private void MenuItemHelp_Click(object sender, EventArgs e)
        {
            // Passes the configured address to the shell, which opens it with the default handler
            // for that kind of address.
            Process.Start(Settings.Default.HelpUrl);
        }

        /// <summary>
        /// About menu-item was clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event ardguments.</param>
        private void MenuItemAbout_Click(object sender, EventArgs e)
        {
            // Unlike Preferences, About is shown without blocking, so the tray menu stays usable
            // while it is open.
            AboutView view = System.Windows.Application.Current.Windows.OfType<AboutView>().FirstOrDefault();
            if (view == null)
            {
                view = new AboutView();
                view.Show();
            }
            else
            {
                view.Activate();
            }
        }

        /// <summary>
        /// Checked option-item was clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event ardguments.</param>
        private void MenuItemCheckedOption_Click(object sender, EventArgs e)
        {
            // Toggles the cached state, which DropDownOpening set from the registry when the
            // container was opened.
            CheckedFolderOption option = (sender as FolderOptionMenuItem).Option as CheckedFolderOption;
            option.Checked = !option.Checked;
            
            // Opens the key for writing and creates it, with read-write access, when it does not
            // exist yet.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(option.RegistryPath, true);
            if (key == null)
            {
                key = Registry.CurrentUser.CreateSubKey(option.RegistryPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }
            // Writes the string from the configuration with the configured kind, so the string
            // must convert to that kind; for example "1" with DWord.
            key.SetValue(option.RegistryName, option.Checked ? option.CheckedValue : option.UncheckedValue, option.RegistryKind);
            key.Close();

            // Without this notification, Explorer windows that are already open keep showing the
            // old setting.
            RefreshWindowsExplorer();
        }

        /// <summary>
        /// Selected option-item was clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event ardguments.</param>
        private void MenuItemSelectedOption_Click(object sender, EventArgs e)
        {
            FolderOptionMenuItem menuItem = sender as FolderOptionMenuItem;
            SelectedFolderOptionItem option = menuItem.Option as SelectedFolderOptionItem;
            // Radio behaviour: the clicked item is marked, and each item in menuItem.Siblings is
            // cleared.
            option.Checked = true;

            foreach (FolderOptionMenuItem sibling in menuItem.Siblings)
            {
                (sibling.Option as SelectedFolderOptionItem).Checked = false;
            }

            // ParentMenu is the selected-option menu item; its Option carries the registry path,
            // name and kind shared by all of its items.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(menuItem.ParentMenu.Option.RegistryPath, true);
            if (key == null)
            {
                key = Registry.CurrentUser.CreateSubKey(menuItem.ParentMenu.Option.RegistryPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }
            // The value goes under the parent menu's option, which holds the registry path, name
            // and kind for all of its items; a binary item's hex string is written as its bytes.
            object value = menuItem.ParentMenu.Option.RegistryKind == RegistryValueKind.Binary ? HexStringToBytes(option.Value.ToString()) : option.Value;
            key.SetValue(menuItem.ParentMenu.Option.RegistryName, value, menuItem.ParentMenu.Option.RegistryKind);
            key.Close();

            // Same refresh as for checked options, so open Explorer windows pick up the change.
            RefreshWindowsExplorer();
        }
        #endregion

        #region Helper
        /// <summary>
        /// Load embedded icon by name.
        /// </summary>
        /// <param name="name">The file name of image resouece.</param>
        /// <returns>Icon instance.</returns>
        private Icon LoadEmbeddedIcon(string name)
        {
            // Resource names are a fixed namespace prefix plus the file name, for example
            // "TrayIcon.png"; the PNG is turned into an icon handle through a Bitmap.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("pelretix.Apps.FolderOptionsExpress.Embedded_Images." + name))
            {
                Bitmap bitmap = (Bitmap)Bitmap.FromStream(stream);
                Icon icon = Icon.FromHandle(bitmap.GetHicon());
                // The icon is built from the HICON returned by GetHicon, so the bitmap can be
                // disposed once the handle exists.
                bitmap.Dispose();

                return icon;
            }
        }

        /// <summary>
        /// Load embedded image by name.
        /// </summary>
        /// <param name="name">The file name of image resouece.</param>
        /// <returns>Image instance.</returns>
        private Image LoadEmbeddedImage(string name)
        {
            // GDI+ images need their stream open for their lifetime, so the stream is left open
            // for the returned image.
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("pelretix.Apps.FolderOptionsExpress.Embedded_Images." + name);
            // The same resource prefix as LoadEmbeddedIcon is used; a name such as "Checked.png"
            // selects the file.
            return Image.FromStream(stream);
        }

        /// <summary>
        /// Reset menu-text by current language.
        /// </summary>
        private void SetMenuText()
        {
            // The four fixed items take their text from the current display strings under fixed
            // keys; the English texts set in InitializeTrayMenu only fill the gap until this runs.
            _menuItemExit.Text = Lang.CurrentDisplayString.Items["TrayMenu_Exit"];
            _menuItemPref.Text = Lang.CurrentDisplayString.Items["TrayMenu_Pref"];
            _menuItemHelp.Text = Lang.CurrentDisplayString.Items["TrayMenu_Help"];
            _menuItemAbout.Text = Lang.CurrentDisplayString.Items["TrayMenu_About"];

            // Wraps the top-level option items in a collection owned by the tray menu, so the
            // recursive walk can start from them.
            SetOptionMenuText(new ToolStripItemCollection(_notify.ContextMenuStrip, _optionMenuItems.ToArray()));
        }

        /// <summary>
        /// Rescurcive set the option-menu-text by current language.
        /// </summary>
        /// <param name="menuItems">Top level menu-items.</param>
        private void SetOptionMenuText(ToolStripItemCollection menuItems)
        {
            // Walks containers, options and items alike; each text is looked up under the option's
            // configured Name.
            foreach (FolderOptionMenuItem menuItem in menuItems)
            {
                string displayString = Lang.CurrentDisplayString.Items.Where(p => p.Key == menuItem.Option.Name).Select(p => p.Value).FirstOrDefault();
                // When the language has no entry, or an empty one, for a name, the item keeps its
                // current text, which starts as the name from the configuration.
                if (! String.IsNullOrEmpty(displayString))
                {
                    menuItem.Text = displayString;
                }

                if (menuItem.DropDown != null)
                {
                    // Recursion goes down to the radio items; a leaf item has no entries in its
                    // drop-down, so the walk ends there.
                    SetOptionMenuText(menuItem.DropDown.Items);
                }
            }
        }

        /// <summary>
        /// Refresh windows explorer after changed option.
        /// </summary>
        private void RefreshWindowsExplorer()
        {
            UIntPtr lresult = UIntPtr.Zero;
            // Broadcasts a setting-change message and waits at most 1000 ms per window;
            // SMTO_ABORTIFHUNG returns at once for windows that are not responding, so a hung
            // window cannot stall the tray thread.
            User32.SendMessageTimeout((IntPtr)0xFFFF, User32.WM_SETTINGCHANGE, (UIntPtr)0xA204, 0, User32.SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, 1000u, ref lresult);
            // Asks the shell to process pending notifications, then announces an association
            // change and a general change so that Explorer redraws its views.
            Shell32.SHChangeNotify(Shell32.HChangeNotifyEventID.SHCNE_ALLEVENTS, Shell32.HChangeNotifyFlags.SHCNF_FLUSH, IntPtr.Zero, IntPtr.Zero);
            Shell32.SHChangeNotify(Shell32.HChangeNotifyEventID.SHCNE_ASSOCCHANGED, Shell32.HChangeNotifyFlags.SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
            Shell32.SHChangeNotify(Shell32.HChangeNotifyEventID.SHCNE_ALLEVENTS, Shell32.HChangeNotifyFlags.SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Convert hex-string to byte array.
        /// </summary> 
        /// <param name="hex">The hex-string.</param>
        /// <returns>Array of byte</returns>
        private byte[] HexStringToBytes(string hex)
        {
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < hex.Length; i += 2)
            {
                bytes.Add((byte)Convert.ToInt32(hex.Substring(i, 2), 16));
            }
            return bytes.ToArray();
        }
        #endregion
    }
}
