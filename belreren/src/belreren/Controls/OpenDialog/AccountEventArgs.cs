/*
 * Wraps an Account in WPF routed event arguments, with a matching handler delegate, so a routed
 * event can carry an account to its listeners.
 */
using System.Windows;
using belreren.Classes;

namespace belreren.Controls.OpenDialog
{
    public class AccountEventArgs : RoutedEventArgs
    {
        public AccountEventArgs(RoutedEvent routedEvent, Account account) : base(routedEvent)
        {
            AccountResult = account;
        }

        /// <summary>
        /// Set only by the constructor, so handlers can read the account but not replace it.
        /// </summary>
        public Account AccountResult { get; private set; }
    }

    public delegate void AccountEventHandler(object sender, AccountEventArgs e);
}
