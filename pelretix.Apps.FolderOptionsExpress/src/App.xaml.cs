/*
 * Runs the application lifetime. Startup takes a named system mutex so only one instance keeps
 * running, loads the display languages, and creates the TaskTray according to the command line.
 * Exit disposes the tray and releases the mutex. Static helpers expose the assembly version, the
 * OS version, and a per-user logon-start flag stored as a value under the Windows Run registry
 * key.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.Windows;
using System.Reflection;
using mu.Libs.Language;
using System.Threading;

namespace pelretix.Apps.FolderOptionsExpress
{
	/// <summary>
	/// App.xaml の相互作用ロジック
	/// </summary>
	public partial class App : Application
	{
		TaskTray _tt;
		Mutex _mutex;
		const string _RunRegistryName = "Lanvotro FolderOptions Express";


		private void Application_Startup(object sender, StartupEventArgs e)
		{
			try
			{
				// 多重起動防止
				this._mutex = new Mutex(false, "09AD0567-296F-4910-9525-ACA825301943");
				// WaitOne(0) returns at once, and false means another process owns the mutex;
				// closing the handle and nulling the field keeps Application_Exit from releasing a
				// mutex this instance never owned.
				if (!this._mutex.WaitOne(0, false))
				{
					this._mutex.Close();
					this._mutex = null;
					this.Shutdown();
				}
				else
				{
					this.StartApplication();
				}
			}
			catch (Exception ex)
			{
				// Any startup failure, including language loading, is shown as the full exception
				// text before shutting down.
				MessageBox.Show(ex.ToString());
				Shutdown();
			}
		}

		private void Application_Exit(object sender, ExitEventArgs e)
		{
			if (this._tt != null)
			{
				this._tt.Dispose();
			}

			if (this._mutex != null)
			{
				this._mutex.ReleaseMutex();
			}
		}

		void StartApplication()
		{
			// 多言語対応
			Lang.Load();
			Lang.ChangeDisplayString(FolderOptionsExpress.Properties.Settings.Default.Language);


			string[] args = Environment.GetCommandLineArgs();
			// args[0] is the executable path, so Length 2 means exactly one argument; "/TRAY" also
			// matches after ToLower, and no argument or more than one starts the tray as well.
			if (args.Length == 2)
			{
				// 引数付きの場合はさらに分岐
				var command = args[1].ToLower();

				if (command == "/tray")
				{
					// 常駐
					this._tt = new TaskTray();
				}
				else
				{
					// 想定外の引数なので終了
					this.Shutdown();
				}
			}
			else
			{
				// 引数なしは常駐
				this._tt = new TaskTray();
			}
		}

		public static string VersionString
		{
			get
			{
				var ver = Assembly.GetExecutingAssembly().GetName().Version;
				return string.Format("{0}.{1}.{2}", ver.Major, ver.Minor, ver.Build);
			}
		}

		// レジストリが読めないのは例外あり（権限）
		public static bool RunOnLogon
		{
			get
			{
				try
				{
					using (var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", false))
					{
						// True when the Run key holds a value with this name; any exception, such
						// as a missing key or denied access, reports false.
						return
							key.GetValueNames()
							.Where(v => v == _RunRegistryName)
							.FirstOrDefault() != null;
					}
				}
				catch
				{
					return false;
				}
			}
			set
			{
				using (var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
				{
					if (value == true)
					{
						// The stored command line appends /tray, which StartApplication accepts;
						// the setter has no catch, so registry errors reach the caller.
						key.SetValue(_RunRegistryName, System.Windows.Forms.Application.ExecutablePath + " /tray", RegistryValueKind.String);
					}
					else
					{
						key.DeleteValue(_RunRegistryName, false);
					}
				}
			}
		}

		public static string OSVersion
		{
			get
			{
				return string.Format("{0}.{1}", Environment.OSVersion.Version.Major, Environment.OSVersion.Version.Minor);
			}
		}
	}

}
