/*
 * Code-behind for the About window: it binds to a new AboutViewModel and closes as soon as the
 * window is deactivated.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace pelretix.Apps.FolderOptionsExpress
{
	/// <summary>
	/// AboutView.xaml の相互作用ロジック
	/// </summary>
	public partial class AboutView : Window
	{
		public AboutView()
		{
			this.InitializeComponent();

			this.DataContext = new AboutViewModel();
		}

		void Window_Deactivate(object sender, EventArgs e)
		{
			this.Close();
		}

		void Window_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Hides instead of closing, so the window object remains.
			this.Hide();
		}
	}
}
