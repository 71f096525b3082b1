/*
 * Tests the static Lang loader against the shipped language files, and DisplayStringGroup against
 * language files written to a temporary folder. Lang keeps static state, so each Lang test calls
 * Lang.Load before it checks anything.
 */
using System;
using System.IO;
using System.Linq;
using mu.Libs.Language;
using pelretix.Apps.FolderOptionsExpress;
using Xunit;

namespace pelretix.Tests
{
    public class LangTests
    {
        [Fact]
        public void ChangeDisplayStringGivesTheLanguageAndTellsSubscribers()
        {
            Lang.Load();
            int raised = 0;
            // Counts the raises, so a change that fires the event twice or not at all fails the
            // count.
            EventHandler<EventArgs> handler = (sender, e) => raised++;
            Lang.DisplayStringChanged += handler;

            Lang.ChangeDisplayString("ja-JP");
            // Unsubscribes before asserting, so a failed assertion cannot leave the handler
            // attached to the static event for later tests.
            Lang.DisplayStringChanged -= handler;

            Assert.Equal(1, raised);
            Assert.Equal("ja-JP", Lang.CurrentDisplayString.Locale);
            Assert.Equal("終了", Lang.CurrentDisplayString.Items["TrayMenu_Exit"]);
        }

        [Fact]
        public void EveryShippedLanguageHasATextForEveryKey()
        {
            Lang.Load();

            // Sorts the locales, so this checks exactly which languages ship and not the order the
            // files were found in.
            Assert.Equal(new[] { "en-US", "ja-JP" }, Lang.DisplayStringList.Select(d => d.Locale).OrderBy(l => l));
            foreach (DisplayString ds in Lang.DisplayStringList)
            {
                // LoadDisplayStringFromFile stores "" for any resource key a file lacks, so an
                // empty value here means a shipped file is missing a key.
                Assert.DoesNotContain(ds.Items, i => i.Value == "");
            }
        }
    }

    public class DisplayStringGroupTests : IDisposable
    {
        /// <summary>
        /// Language files load only when their root id equals this value; any other id makes the
        /// group skip the file.
        /// </summary>
        const string GroupId = "2E995669-C7C8-454F-B8C3-F9489024DE0D";
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder, deleted in
        /// Dispose.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "pelretix-languages-" + Guid.NewGuid().ToString("N"));

        public DisplayStringGroupTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        string WriteLanguage(string id, string locale, string items)
        {
            string path = Path.Combine(_dir, locale + ".xml");
            // The name attribute is the locale followed by " name", which lets a test check that
            // Name is read from the file; items is raw XML put inside the root element.
            File.WriteAllText(path, "<DisplayString id=\"" + id + "\" locale=\"" + locale + "\" name=\"" + locale + " name\">" + items + "</DisplayString>");
            return path;
        }

        static DisplayStringGroup NewGroup()
        {
            DisplayStringGroup group = new DisplayStringGroup(GroupId);
            // GetCallingAssembly resolves to this test assembly, so the key resource has to be
            // embedded here under this name.
            group.LoadDisplayStringFromEmbeddedResource("mu.Apps.FolderOptionsExpress.Languages.default.xml");
            return group;
        }

        [Fact]
        public void ItemsHoldEveryKeyOfTheResourceAndNoOther()
        {
            DisplayStringGroup group = NewGroup();
            // OK is a resource key and NotAKey is not, so one file exercises a present key,
            // missing keys and an extra key at once.
            group.LoadDisplayStringFromFile(WriteLanguage(GroupId, "fr-FR", "<Item key=\"OK\">D'accord</Item><Item key=\"NotAKey\">x</Item>"));

            DisplayString ds = group.GetDisplayString("fr-FR");
            Assert.Equal("fr-FR name", ds.Name);
            Assert.Equal("D'accord", ds.Items["OK"]);
            // Cancel and TrayMenu_Exit are resource keys the file has no Item for, so both get "".
            Assert.Equal("", ds.Items["Cancel"]);
            Assert.Equal("", ds.Items["TrayMenu_Exit"]);
            Assert.False(ds.Items.ContainsKey("NotAKey"));
        }

        [Fact]
        public void OtherGroupsAreNotLoadedAndAnUnknownLocaleGetsTheFirst()
        {
            DisplayStringGroup group = NewGroup();
            group.LoadDisplayStringFromFile(WriteLanguage(GroupId, "en-GB", ""));
            // This file's id differs from GroupId, so it is dropped and the list holds only the
            // en-GB and it-IT files, in that order.
            group.LoadDisplayStringFromFile(WriteLanguage("00000000-0000-0000-0000-000000000000", "de-DE", ""));
            group.LoadDisplayStringFromFile(WriteLanguage(GroupId, "it-IT", ""));

            DisplayString[] list = group.DisplayStringList;
            Assert.Equal(new[] { "en-GB", "it-IT" }, list.Select(d => d.Locale));
            Assert.Same(list[1], group.GetDisplayString("it-IT"));
            // No file has the locale "", so the first loaded language is returned.
            Assert.Same(list[0], group.GetDisplayString(""));
            // de-DE was never loaded, because its id is another group's, so it also falls back to
            // the first language.
            Assert.Same(list[0], group.GetDisplayString("de-DE"));
        }
    }
}
