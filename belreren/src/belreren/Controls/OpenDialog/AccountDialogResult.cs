/*
 * Pairs an account-dialog button outcome with an account, and can duplicate that pairing.
 */
using belreren.Classes;

namespace belreren.Controls.OpenDialog
{
    public class AccountDialogResult
    {
        public AccountDialogResult(AccountButtonResult result, Account account)
        {
            this.Result = result;
            this.Account = account;
        }

        /// <summary>
        /// Fixed at construction, unlike Account, which can be reassigned later.
        /// </summary>
        public AccountButtonResult Result { get; }
        public Account Account { get; set; }

        /// <summary>
        /// Setting Account on the copy leaves this instance's Account unchanged.
        /// </summary>
        public AccountDialogResult Clone()
        {
            return new AccountDialogResult(Result, Account);
        }
    }

    public enum AccountButtonResult
    {
        Yes,
        No,
        Cancel
    }
}
