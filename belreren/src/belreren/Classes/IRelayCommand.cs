/*
 * Extends ICommand with one parameterless NotifyCanExecuteChanged method for implementers.
 */
using System.Windows.Input;

namespace belreren.Classes
{
	public interface IRelayCommand : ICommand
	{
		void NotifyCanExecuteChanged();
	}
}
