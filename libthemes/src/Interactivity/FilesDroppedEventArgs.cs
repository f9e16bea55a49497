using System;

namespace libthemes.Interactivity
{
	/// <summary>
	/// The paths of the files dropped on an element.
	/// </summary>
	public class FilesDroppedEventArgs : EventArgs
	{
		public FilesDroppedEventArgs(string[] files)
		{
			Files = files;
		}

		public string[] Files { get; }
	}
}
