/*
 * Event data carrying one writable flag, set at construction, saying whether a download succeeded.
 */
using System;

namespace libmpv.HttpWeb {
    public class DownloadFinishedEventArgs : EventArgs {

        public bool Succeeded { get; set; }

        public DownloadFinishedEventArgs(bool succeeded) {
            Succeeded = succeeded;
        }
	}
}
