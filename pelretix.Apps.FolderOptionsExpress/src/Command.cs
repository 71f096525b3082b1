/*
 * Adapts a pair of delegates to WPF's ICommand so view models can bind buttons to methods.
 */
using System;
using System.Windows.Input;

namespace pelretix.Apps.FolderOptionsExpress
{
	/// <summary>
	/// MVVM modelからViewの動作を制御するために使いますが，WPFのCommandクラスと同じではありません。
	/// </summary>
	class Command : System.Windows.Input.ICommand
	{
		// 処理本体
		private Action<object> _command;
		// Commandが実行できるかどうか
		private Func<object, bool> _canExecute;

		public Command(Action<object> command, Func<object, bool> canExecute)
		{
			if (command == null)
			{
				throw new ArgumentNullException();
			}
			_command = command;
			_canExecute = canExecute;
		}

		#region ICommand
		public void Execute(object parameter)
		{
			_command(parameter);
		}

		public bool CanExecute(object parameter)
		{
			// A null predicate means the command is always enabled.
			return (_canExecute == null || _canExecute(parameter));
		}

		public event EventHandler CanExecuteChanged
		{
			// Forwards to CommandManager.RequerySuggested, so WPF re-queries CanExecute on its own
			// after input and focus changes instead of the view model raising the event.
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}
		#endregion
	}
}
