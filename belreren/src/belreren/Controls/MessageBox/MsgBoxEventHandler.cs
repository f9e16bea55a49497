/*
 * Delegate signature for handlers taking a sender and MsgBoxEventArgs.
 */
namespace belreren.Controls.MessageBox
{
	public delegate void MsgBoxEventHandler(object sender, MsgBoxEventArgs e);
}
