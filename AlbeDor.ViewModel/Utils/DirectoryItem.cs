/*
 * File system item for a folder. Size and LastModified are never assigned, so they stay 0 and the
 * default DateTime, and their text forms are always empty.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace AlbeDor.ViewModel.Utils
{
    public class DirectoryItem : FileSystemItem
    {
        /// <summary>
        /// Starts empty; child folders must be added by the code that builds the tree.
        /// </summary>
        public List<DirectoryItem> Children { get; set; } = new List<DirectoryItem>();

        public DirectoryItem(string name, string fullName, ImageSource icon) : base(name, fullName, icon)
        {
        }

        public override bool IsDirectory
        {
            get => true;
        }

        public override string Type
        {
            get
            {
                // A fixed label, unlike FileItem, which derives its type from the extension.
                return "File folder";
            }
        }

        public override long Size { get; }

        public override string SizeTxt
        {
            get => string.Empty;
        }

        public override System.DateTime LastModified { get; }

        public override string LastModifiedTxt
        {
            get => string.Empty;
        }
    }
}
