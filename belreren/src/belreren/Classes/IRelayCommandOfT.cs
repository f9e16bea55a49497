/*
 * Adds typed CanExecute and Execute overloads; T is contravariant (in).
 */
using System.Windows.Input;

namespace belreren.Classes
{
	public interface IRelayCommand<in T> : IRelayCommand, ICommand
	{
		bool CanExecute(T parameter);

		void Execute(T parameter);
	}
}
