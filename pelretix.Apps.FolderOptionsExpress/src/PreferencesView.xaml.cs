/*
 * Code-behind that gives each new preferences window its own PreferencesViewModel as binding
 * source.
 */
using System.Windows;
using System.Windows.Controls;

namespace pelretix.Apps.FolderOptionsExpress
{
	/// <summary>
	/// Preferences.xaml の相互作用ロジック
	/// </summary>
	public partial class PreferencesView : Window
	{
		public PreferencesView()
		{
			this.InitializeComponent();
			this.DataContext = new PreferencesViewModel();
		}
	}
}
