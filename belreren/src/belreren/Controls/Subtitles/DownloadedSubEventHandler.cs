/*
 * Delegate signature for handlers taking a sender and DownloadedSubEventArgs.
 */
namespace belreren.Controls.Subtitles
{
	public delegate void DownloadedSubEventHandler(object sender, DownloadedSubEventArgs e);
}
