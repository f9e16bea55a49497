/*
 * Carries an account, plus an optional framework element defaulting to null, as read-only data for
 * an event.
 */
using System;
using System.Windows;
using belreren.Classes;

namespace belreren.Events
{
    public class AccountEventArgs : EventArgs
    {
        public AccountEventArgs(Account account, FrameworkElement element = null)
        {
            Account = account;
            Element = element;
        }

        public Account Account { get; private set; }

        public FrameworkElement Element { get; private set; }
    }
}
