using System.ComponentModel;

namespace pelretix.Apps.FolderOptionsExpress
{
	class AboutViewModel : INotifyPropertyChanged
	{
		public string VersionString
		{
			get
			{
				return string.Format("ver.{0}", App.VersionString);
			}
		}

		// property change notification
		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises PropertyChanged only when a handler is attached; the version value is read-only,
		/// so nothing in this class calls it.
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
