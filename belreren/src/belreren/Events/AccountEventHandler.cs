/*
 * Delegate signature for handlers taking a sender and AccountEventArgs.
 */
namespace belreren.Events
{
	public delegate void AccountEventHandler(object sender, AccountEventArgs e);
}
