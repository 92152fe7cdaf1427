/*
 * File system item for a file. The constructor reads the extension, length and last write time
 * from disk once and caches both the values and their display text.
 */
using AlbeDor.UI.Strings;
using System;
using System.Windows.Media;

namespace AlbeDor.ViewModel.Utils
{
    public class FileItem : FileSystemItem
    {
        string _type;

        public FileItem(string name, string fullName, ImageSource icon) : base(name, fullName, icon)
        {
            // "b.ies" gives ".ies file"; a name with no extension gives " file".
            _type = System.IO.Path.GetExtension(fullName) + " file";
            // FileInfo.Length throws FileNotFoundException when the file does not exist, so the
            // path must name an existing file.
            var fileInfo = new System.IO.FileInfo(fullName);
            SetLastModified(fileInfo.LastWriteTime);
            SetSize(fileInfo.Length);

        }

        /// <summary>
        /// Always reports true; the setter discards any assigned value.
        /// </summary>
        public override bool IsContentLoaded { get => true; internal set { } }

        public override bool IsDirectory
        {
            get => false;
        }

        public override string Type
        {
            get
            {
                return _type;
            }
        }

        string _sizetxt;
        public override long Size
        {
            get => _size;
        }
        long _size;

        public override string SizeTxt
        {
            get => _sizetxt;
        }

        DateTime _date;
        public override DateTime LastModified
        {
            get => _date;
        }

        string _datetxt;
        public override string LastModifiedTxt
        {
            get => _datetxt;
        }

        public void SetSize(long value)
        {
            _size = value;
            _sizetxt = GetSize(value);
        }

        public void SetLastModified(DateTime value)
        {
            _date = value;
            _datetxt = value.ToString(System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Uses binary units, and the shifts drop the fraction: 1,572,864 bytes gives 1 MB, and
        /// anything under 1024 bytes is the bare number with no unit.
        /// </summary>
        private static string GetSize(long length)
        {
            var lengthDual = length.ToString();
            if (length >= 1 << 30)
            {
                return $"{length >> 30} {Resources.GB}";
            }
            if (length >= 1 << 20)
            {
                return $"{length >> 20} {Resources.MB}";
            }
            if (length >= 1 << 10)
            {
                return $"{length >> 10} {Resources.KB}";
            }
            return lengthDual;
        }
    }
}
