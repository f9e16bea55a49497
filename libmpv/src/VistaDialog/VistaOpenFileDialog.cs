/*
 * Wraps WPF's OpenFileDialog: each ShowDialog call copies the settings into a new dialog, cleaning
 * the filter first, and writes the chosen path back into FileName only after a confirmed choice.
 */
using System.Collections.Generic;
using System.Windows;
using Microsoft.Win32;

namespace libmpv.VistaDialog
{
    /// <summary>
    /// The system's open-file dialog. The filter is taken as "name|patterns" pairs; an unpaired
    /// last part is left out instead of failing.
    /// </summary>
    public class VistaOpenFileDialog
    {
        public bool Multiselect { get; set; }
        public string Title { get; set; }
        public bool RestoreDirectory { get; set; }
        public string Filter { get; set; }
        public string FileName { get; set; }

        public bool? ShowDialog(Window owner)
        {
            var dialog = new OpenFileDialog
            {
                Multiselect = Multiselect,
                Title = Title,
                RestoreDirectory = RestoreDirectory,
                Filter = PairedFilter(Filter),
                FileName = FileName ?? string.Empty
            };
            // A null owner shows the dialog with no owner window; a cancel leaves FileName as it
            // was.
            var result = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
            if (result == true)
            {
                FileName = dialog.FileName;
            }
            return result;
        }

        private static string PairedFilter(string filter)
        {
            var parts = (filter ?? string.Empty).Split('|');
            var pairs = new List<string>();
            // Only whole pairs are kept: "Videos|*.mp4|All" splits into three parts, the loop
            // stops after i = 0 and gives "Videos|*.mp4"; a null filter gives one empty part and
            // so an empty filter.
            for (var i = 0; i + 1 < parts.Length; i += 2)
            {
                pairs.Add(parts[i] + "|" + parts[i + 1]);
            }
            return string.Join("|", pairs);
        }
    }
}
