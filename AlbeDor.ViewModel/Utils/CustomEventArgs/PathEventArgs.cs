/*
 * Event data that carries a directory and a file name.
 */
using System;
using System.IO;

namespace AlbeDor.ViewModel.Utils.CustomEventArgs
{
    public class PathEventArgs : System.EventArgs
    {
        /// <summary>
        /// Argument order matters: the first argument becomes Directory and the second becomes
        /// FileName.
        /// </summary>
        public PathEventArgs(string path, string name)
        {
            Directory = path;
            FileName = name;
        }
        public string FileName { get; set; }
        public string Directory { get; set; }
    }
}
