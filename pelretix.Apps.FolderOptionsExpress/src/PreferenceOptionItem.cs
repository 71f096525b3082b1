/*
 * Represents one row in the preferences lists: Name is the option key that matches
 * FolderOption.Name, and Text is its translated label.
 */
using System.ComponentModel;

namespace pelretix.Apps.FolderOptionsExpress
{
	class PreferenceOptionItem : INotifyPropertyChanged
	{
		private string _text;
		private string _name;


		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				// Setting an equal string raises no PropertyChanged; only real changes notify
				// bindings.
				if (_text != value)
				{
					_text = value;
					OnPropertyChanged("Text");
				}
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				if (_name != value)
				{
					_name = value;
					OnPropertyChanged("Name");
				}
			}
		}



		// property change notification
		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, e);
			}
		}

		/// <summary>
		/// Builds new event args on each call; with no subscribers nothing is allocated.
		/// </summary>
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
