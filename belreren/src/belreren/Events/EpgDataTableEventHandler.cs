/*
 * Delegate signature for handlers taking a sender and EpgDataTableEventArgs.
 */
namespace belreren.Events
{
	public delegate void EpgDataTableEventHandler(object sender, EpgDataTableEventArgs e);
}
