/*
 * Event data carrying one writable integer percentage, set at construction; no range is enforced.
 */
using System;

namespace libmpv.HttpWeb {
	public class DownloadProgressEventArgs : EventArgs {

        public int Percentage { get; set; }

        public DownloadProgressEventArgs(int percentage) {
            Percentage = percentage;
        }
	}
}
