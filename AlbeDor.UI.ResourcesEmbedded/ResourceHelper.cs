/*
 * Finds resources embedded in the executing assembly by a path-like file name and opens them as
 * streams, WinForms cursors or frozen WPF bitmaps; a helper also reads a whole stream into a byte
 * array. The list of resource names is read once in the static constructor and shared by every
 * lookup, and the cursor and bitmap methods call GetResource and dispose its stream when they
 * finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.IO;

namespace AlbeDor.UI.ResourcesEmbedded
{
    public static class ResourceHelper
    {
        private static readonly List<string> _resources;
        private static readonly Assembly _assembly;
        static ResourceHelper()
        {
            _assembly = Assembly.GetExecutingAssembly();
            _resources = _assembly.GetManifestResourceNames().ToList();
        }
        public static Stream GetResource(this string fileName)
        {
            // Slashes become dots to match manifest names, so "img/a.png" becomes "img.a.png" and
            // matches a resource such as "X.img.a.png".
            string name = fileName.Replace('/', '.').Replace('\\', '.');
            foreach (string resource in _resources)
            {
                // This is a substring match, so the first listed name containing the key wins; if
                // no name matches, the method returns null.
                if (resource.Contains("." + name))
                {
                    return _assembly.GetManifestResourceStream(resource);
                }
            }
            return null;
        }
        public static Cursor GetResourceCursor(this string fileName)
        {
            using (var stream = GetResource(fileName))
            {
                return new Cursor(stream);
            }
        }
        public static BitmapImage GetResourceBitmap(this string fileName)
        {
            using (var stream = GetResource(fileName))
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.StreamSource = stream;
                // OnLoad decodes the whole image during EndInit, so the stream can be disposed
                // when the using block ends, and Freeze lets other threads use the bitmap.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                bitmap.Freeze();
                return bitmap;
            }
        }
        public static byte[] ToByteArray(this Stream stream)
        {
            // For a seekable stream, the position is saved, reading starts at zero, and the
            // finally block restores the saved position.
            var position = 0L;
            if (stream.CanSeek)
            {
                position = stream.Position;
                stream.Position = 0;
            }
            try
            {
                var buffer = new byte[stream.Length];
                int totalBytesCopied = 0;
                int bytesRead;
                while ((bytesRead = stream.Read(buffer, totalBytesCopied, buffer.Length - totalBytesCopied)) > 0)
                {
                    totalBytesCopied += bytesRead;
                    // When the buffer is full, one more byte is read to check for extra data; if
                    // there is some, the buffer doubles, so a full 4-byte buffer plus one byte
                    // becomes 8 bytes with 5 filled.
                    if (totalBytesCopied == buffer.Length)
                    {
                        int nextByte = stream.ReadByte();
                        if (nextByte != -1)
                        {
                            var larger = new byte[buffer.Length * 2];
                            Buffer.BlockCopy(buffer, 0, larger, 0, buffer.Length);
                            Buffer.SetByte(larger, totalBytesCopied, (byte)nextByte);
                            buffer = larger;
                            totalBytesCopied++;
                        }
                    }
                }
                var result = buffer;
                // Trims the result to the number of bytes actually read.
                if (buffer.Length != totalBytesCopied)
                {
                    result = new byte[totalBytesCopied];
                    Buffer.BlockCopy(buffer, 0, result, 0, totalBytesCopied);
                }
                return result;
            }
            finally
            {
                if (stream.CanSeek)
                {
                    stream.Position = position;
                }
            }
        }
    }
}
