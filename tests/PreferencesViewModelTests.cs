/*
 * Checks the preferences view model on the option list of a running tray. The model splits the
 * options into added and removed ones by the saved selection, moves the selected option with its
 * commands, and maps the locale to an index in the language list.
 */
using System.Collections.Generic;
using System.Linq;
using pelretix.Apps.FolderOptionsExpress;
using pelretix.Apps.FolderOptionsExpress.Properties;
using Xunit;

namespace pelretix.Tests
{
    /// <summary>
    /// The preferences, filled as TaskTray.MenuItemPref_Click fills them, from the tray's own
    /// configuration.
    /// </summary>
    public class PreferencesViewModelTests : TrayTestBase
    {
        private PreferencesViewModel NewViewModel(string selectedNames)
        {
            StartTray(selectedNames);
            PreferencesViewModel viewModel = new PreferencesViewModel();
            // Hands the model the tray's own private option list, read by reflection, so both see
            // the same option objects.
            viewModel.FolderOptionsContainers = Field<List<FolderOptionsContainer>>("_options");
            viewModel.Locale = Settings.Default.Language;
            return viewModel;
        }

        [Fact]
        public void OptionsSplitByVisibleAndTheSelectedOneMoves()
        {
            // Names are separated and ended by ";", and this order is the order AddedOptions must
            // keep.
            PreferencesViewModel viewModel = NewViewModel("Hidden;ShowRecent;");

            Assert.Equal(new[] { "Hidden", "ShowRecent" }, viewModel.AddedOptions.Select(o => o.Name));
            // Two added plus ten removed makes the twelve options that the default selection shows
            // all at once.
            Assert.Equal(10, viewModel.RemovedOptions.Count);
            Assert.Equal(Lang.CurrentDisplayString.Items["ShowRecent"], viewModel.AddedOptions[1].Text);
            // With nothing selected on either side, neither command can run.
            Assert.False(viewModel.AddCommand.CanExecute(null));
            Assert.False(viewModel.RemoveCommand.CanExecute(null));

            viewModel.SelectedRemovedOption = viewModel.RemovedOptions.Single(o => o.Name == "TypeAhead");
            Assert.True(viewModel.AddCommand.CanExecute(null));
            // Adding moves TypeAhead out of RemovedOptions and onto the end of AddedOptions.
            viewModel.AddCommand.Execute(null);
            viewModel.SelectedAddedOption = viewModel.AddedOptions.Single(o => o.Name == "Hidden");
            Assert.True(viewModel.RemoveCommand.CanExecute(null));
            viewModel.RemoveCommand.Execute(null);

            // Hidden is gone and TypeAhead is appended after ShowRecent, each name still followed
            // by ";".
            Assert.Equal("ShowRecent;TypeAhead;", viewModel.AddedFolderOptionsNames);
            Assert.Contains(viewModel.RemovedOptions, o => o.Name == "Hidden");
            Assert.DoesNotContain(viewModel.RemovedOptions, o => o.Name == "TypeAhead");
        }

        [Fact]
        public void LocaleAndItsIndexFollowTheShippedLanguages()
        {
            PreferencesViewModel viewModel = NewViewModel(Settings.Default.SelectedFolderOptionsNames);
            List<string> locales = Lang.DisplayStringList.Select(d => d.Locale).ToList();

            Assert.Equal(12, viewModel.AddedOptions.Count);
            // The configured language is ja-JP, and the index is its position in
            // Lang.DisplayStringList, whatever order the files loaded in.
            Assert.Equal(locales.IndexOf("ja-JP"), viewModel.LocaleNameIndex);
            Assert.Equal("日本語", viewModel.LocaleNameList[viewModel.LocaleNameIndex]);

            // Setting the index writes the locale of that language back to Locale.
            viewModel.LocaleNameIndex = locales.IndexOf("en-US");
            Assert.Equal("en-US", viewModel.Locale);
        }
    }
}
