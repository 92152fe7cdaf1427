/*
 * Takes a file path, derives the displayed file name from it and loads the image from disk inside
 * the constructor, so a missing or unreadable file surfaces as an exception from construction.
 */
using System.IO;
using System.Windows.Media.Imaging;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.Render
{
    public class ImageItemVM : Notifier
    {
        private string _filePath;
        private string _fileName;
        private BitmapImage _image;

        public ImageItemVM(string item)
        {
            FilePath = item;
            FileName = Path.GetFileName(FilePath);
            LoadImage(FilePath);
        }
        
        public BitmapImage Image
        {
            get
            {
                return _image;
            }
            set
            {
                _image = value;
                NotifyPropertyChanged(nameof(Image));
            }
        }
        

        public string FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                if (_filePath == value) return;
                _filePath = value;
                NotifyPropertyChanged(nameof(FilePath));
            }
        }

        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                if (_fileName == value) return;
                _fileName = value;
                NotifyPropertyChanged(nameof(FileName));
            }
        }

        private void LoadImage(string filePath)
        {
            // A null or empty path leaves Image null and opens no file.
            if(string.IsNullOrEmpty(filePath)) return;

            var bitmap = new BitmapImage();

            using (var stream = File.OpenRead(filePath))
            {
                bitmap.BeginInit();
                // OnLoad decodes the whole image during EndInit, which lets the stream be disposed
                // when the using block ends without losing the pixels.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
                // Freezing makes the bitmap read-only, so it can be used from threads other than
                // the one that created it.
                bitmap.Freeze();
                Image = bitmap;
            }
        }
    }
}
