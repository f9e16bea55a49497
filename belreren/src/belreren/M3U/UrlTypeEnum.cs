/*
 * Five content kinds, Live through Clipboard, with underlying values zero to four.
 */
namespace belreren.M3U
{
	public enum UrlTypeEnum
	{
		Live,
		Vod,
		Series,
		TvArchive,
		Clipboard
	}
}
