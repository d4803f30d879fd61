/*
 * Event arguments holding a settable array of file names, kept as passed and not copied.
 */
using System;

namespace EasiCamera.UI.Exploer
{
    public class FilesInsertedEventArgs : EventArgs
    {
        public string[] FileNames { get; set; }

        public FilesInsertedEventArgs(string[] fileNames)
        {
            this.FileNames = fileNames;
        }
    }
}
