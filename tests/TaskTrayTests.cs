/*
 * Drives the real TaskTray on an empty temporary HKCU and checks its context menu. TrayTestBase
 * sets the option selection and language, builds the tray, and reads its private fields by
 * reflection. The tests raise DropDownOpening to make a container read the registry, click items
 * to write values, and check the values written and each option's Checked state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using pelretix.Apps.FolderOptionsExpress;
using pelretix.Apps.FolderOptionsExpress.Properties;
using Xunit;

namespace pelretix.Tests
{
    /// <summary>
    /// Starts the tray as App.StartApplication does, on a temporary HKCU, and puts the saved
    /// option list back afterwards.
    /// </summary>
    public abstract class TrayTestBase : IDisposable
    {
        /// <summary>
        /// Captured when the test object is created, before any test changes the setting, so
        /// Dispose can restore it.
        /// </summary>
        readonly string _savedNames = Settings.Default.SelectedFolderOptionsNames;
        private protected TaskTray Tray;

        protected TrayTestBase()
        {
            TempRegistry.Use();
            // Removes all of HKCU\Software left by an earlier test, so every option starts unset;
            // false means an absent key is no error.
            Registry.CurrentUser.DeleteSubKeyTree("Software", false);
            Lang.Load();
            // The language is loaded and chosen before any tray exists, so the menu is built with
            // the configured texts.
            Lang.ChangeDisplayString(Settings.Default.Language);
        }

        public void Dispose()
        {
            // Tray stays null in a test that never calls StartTray.
            if (this.Tray != null)
            {
                this.Tray.Dispose();
            }
            // Settings.Default is shared by all tests, so the selection is put back after each
            // one.
            Settings.Default.SelectedFolderOptionsNames = _savedNames;
        }

        protected void StartTray(string selectedNames)
        {
            // The selection is set before the tray is built, so the new tray's menu reflects it.
            Settings.Default.SelectedFolderOptionsNames = selectedNames;
            this.Tray = new TaskTray();
        }

        protected T Field<T>(string name)
        {
            // Reads a private instance field of the tray by name; a wrong name makes GetField
            // return null and the call throw.
            return (T)typeof(TaskTray).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this.Tray);
        }
    }

    public class TaskTrayTests : TrayTestBase
    {
        const string Advanced = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced";
        const string Explorer = @"Software\Microsoft\Windows\CurrentVersion\Explorer";

        List<FolderOptionMenuItem> Containers()
        {
            // OfType keeps only the option containers and skips other entries of the context menu.
            return Field<NotifyIcon>("_notify").ContextMenuStrip.Items.OfType<FolderOptionMenuItem>().ToList();
        }

        static FolderOptionMenuItem Item(FolderOptionMenuItem parent, string name)
        {
            // Single fails the test when no item or more than one item has the name.
            return parent.DropDown.Items.Cast<FolderOptionMenuItem>().Single(i => i.Option.Name == name);
        }

        static IEnumerable<FolderOptionMenuItem> All(FolderOptionMenuItem parent)
        {
            // Depth-first: each item comes before its own drop-down items, at every level.
            return parent.DropDown.Items.Cast<FolderOptionMenuItem>().SelectMany(i => new[] { i }.Concat(All(i)));
        }

        /// <summary>
        /// Raises DropDownOpening, as showing the drop-down does.
        /// </summary>
        static void Open(FolderOptionMenuItem item)
        {
            // Calls the protected OnDropDownShow, which raises DropDownOpening with no window
            // shown.
            typeof(ToolStripDropDownItem).GetMethod("OnDropDownShow", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item, new object[] { EventArgs.Empty });
        }

        static bool Checked(FolderOptionMenuItem parent, string name)
        {
            // Casts to CheckedFolderOption, so this works only for on/off options and choice
            // items.
            return ((CheckedFolderOption)Item(parent, name).Option).Checked;
        }

        static void SetValue(string path, string name, int value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(path))
            {
                key.SetValue(name, value, RegistryValueKind.DWord);
            }
        }

        static object GetValue(string path, string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
            {
                // Returns null when the value is absent; an absent key makes OpenSubKey return
                // null and this call throw.
                return key.GetValue(name);
            }
        }

        [Fact]
        public void MenuHoldsTheConfiguredOptionsInTheCurrentLanguageAndHidesUnsavedOnes()
        {
            StartTray("Hidden;ShowDriveLettersFirst;ShowRecent;");

            List<FolderOptionMenuItem> containers = Containers();
            // The configured language is Japanese, so the three containers have Japanese names;
            // index 0 is files and folders, index 2 privacy.
            Assert.Equal(new[] { "ファイルとフォルダー", "ナビゲーション ウィンドウ", "プライバシー" }, containers.Select(c => c.Text));
            // Counts only the direct items of each container; unselected options are in the menu
            // too, which is how the total is twelve.
            Assert.Equal(12, containers.Sum(c => c.DropDown.Items.Count));
            foreach (FolderOptionMenuItem item in containers.SelectMany(All))
            {
                Assert.Equal(Lang.CurrentDisplayString.Items[item.Option.Name], item.Text);
            }
            // Choice items sit one level down, under their option's own item.
            Assert.Equal("すべて先に表示する", Item(Item(containers[0], "ShowDriveLettersFirst"), "ShowDriveLettersFirst_4").Text);
            Assert.True(Item(containers[0], "Hidden").Available);
            // HideFileExt is not in the selection, so its item exists but is not available.
            Assert.False(Item(containers[0], "HideFileExt").Available);
            Assert.True(Item(containers[2], "ShowRecent").Available);
            Assert.False(Item(containers[2], "ShowFrequent").Available);
        }

        [Fact]
        public void OpeningAContainerChecksEachOptionFromTheRegistryOrItsDefault()
        {
            // Hidden is set to 1 and HideFileExt to 0 before the tray starts; both must be read
            // back as they are.
            SetValue(Advanced, "Hidden", 1);
            SetValue(Advanced, "HideFileExt", 0);
            StartTray(Settings.Default.SelectedFolderOptionsNames);
            FolderOptionMenuItem files = Containers()[0];
            FolderOptionMenuItem driveLetters = Item(files, "ShowDriveLettersFirst");

            // Opening the container reads the registry for every option in it.
            Open(files);
            Assert.True(Checked(files, "Hidden"));
            Assert.False(Checked(files, "HideFileExt"));
            // Neither value exists, so each shows its default state, checked for one and unchecked
            // for the other.
            Assert.True(Checked(files, "HideDrivesWithNoMedia"));
            Assert.False(Checked(files, "ShowSuperHidden"));
            // The Explorer key is absent: the default choice.
            Assert.True(Checked(driveLetters, "ShowDriveLettersFirst_0"));
            Assert.False(Checked(driveLetters, "ShowDriveLettersFirst_2"));

            // The value is written after the first opening, so the second opening must read it
            // again and move the check.
            SetValue(Explorer, "ShowDriveLettersFirst", 2);
            Open(files);
            Assert.False(Checked(driveLetters, "ShowDriveLettersFirst_0"));
            Assert.True(Checked(driveLetters, "ShowDriveLettersFirst_2"));

            FolderOptionMenuItem privacy = Containers()[2];
            Open(privacy);
            // ShowRecent has no value, so its default decides it.
            Assert.True(Checked(privacy, "ShowRecent"));
        }

        [Fact]
        public void ClickingACheckedOptionWritesTheOtherValue()
        {
            StartTray(Settings.Default.SelectedFolderOptionsNames);
            FolderOptionMenuItem files = Containers()[0];
            Open(files);

            // Hidden starts unchecked, so the first click writes 1; the option is then checked and
            // the second click writes 2.
            Item(files, "Hidden").PerformClick();
            Assert.Equal(1, GetValue(Advanced, "Hidden"));

            Item(files, "Hidden").PerformClick();
            Assert.Equal(2, GetValue(Advanced, "Hidden"));
        }

        [Fact]
        public void ClickingAChoiceWritesItsValueAndClearsItsSiblings()
        {
            StartTray(Settings.Default.SelectedFolderOptionsNames);
            FolderOptionMenuItem files = Containers()[0];
            Open(files);
            FolderOptionMenuItem driveLetters = Item(files, "ShowDriveLettersFirst");

            Item(driveLetters, "ShowDriveLettersFirst_4").PerformClick();

            // The choice's value, 4, is written as a DWORD to the Explorer key.
            Assert.Equal(4, GetValue(Explorer, "ShowDriveLettersFirst"));
            // The fourth of the four choices is ShowDriveLettersFirst_4; only it stays checked.
            Assert.Equal(new[] { false, false, false, true }, driveLetters.DropDown.Items.Cast<FolderOptionMenuItem>().Select(i => ((SelectedFolderOptionItem)i.Option).Checked));
        }

        [Fact]
        public void ABinaryChoiceReadsItsDefaultUntilWrittenAndIsWrittenAsBytes()
        {
            StartTray(Settings.Default.SelectedFolderOptionsNames);
            // The default and the values are hex strings; Binary makes the option write them as
            // bytes.
            SelectedFolderOption mask = new SelectedFolderOption { Name = "Mask", RegistryPath = Explorer, RegistryName = "Mask", RegistryKind = RegistryValueKind.Binary, DefaultValue = "0400" };
            mask.Items.Add(new SelectedFolderOptionItem { Name = "Mask_1", Value = "0100" });
            mask.Items.Add(new SelectedFolderOptionItem { Name = "Mask_4", Value = "0400" });
            FolderOptionsContainer container = new FolderOptionsContainer { Name = "Binary" };
            container.Items.Add(mask);
            Field<List<FolderOptionsContainer>>("_options").Add(container);
            // InitializeOptionMenuItems rebuilds the menu items from the option list, so the added
            // container gets a menu item.
            typeof(TaskTray).GetMethod("InitializeOptionMenuItems", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this.Tray, null);
            // The new container was added last, so its menu item is the last one.
            FolderOptionMenuItem menu = Field<List<FolderOptionMenuItem>>("_optionMenuItems").Last();
            FolderOptionMenuItem choices = Item(menu, "Mask");

            // The key is absent, then the value.
            Open(menu);
            Assert.True(Checked(choices, "Mask_4"));
            // Writing Other creates the Explorer key without a Mask value, the second case of the
            // comment above.
            SetValue(Explorer, "Other", 1);
            Open(menu);
            Assert.True(Checked(choices, "Mask_4"));

            Item(choices, "Mask_1").PerformClick();
            // "0100" is read as hex pairs, 01 and 00, and written as the bytes 1 and 0.
            Assert.Equal(new byte[] { 1, 0 }, GetValue(Explorer, "Mask"));
            Open(menu);
            // The bytes just written are read back and matched against the choice values, so
            // Mask_1 is checked.
            Assert.True(Checked(choices, "Mask_1"));
            Assert.False(Checked(choices, "Mask_4"));
        }
    }
}
