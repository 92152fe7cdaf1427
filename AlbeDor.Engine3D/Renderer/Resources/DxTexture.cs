/*
 * Base for every GPU texture type here. The constructor loads an image file named by an LCTexture
 * into a Direct3D 11 shader resource view, optionally with generated mip levels. It leaves the
 * view null when there is no texture, no data, no path, an unsupported extension or no result from
 * the converter. Subclasses can replace the view afterwards, which the Default factories do with a
 * 1x1 texture built by GetTexture. Disposal releases the view.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Engine3D.Renderer.Helpers.DirectX;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using Device = SharpDX.Direct3D11.Device;
using ImageFormats.NetStandard;
#nullable disable
namespace AlbeDor.Engine3D.Renderer.Resources
{
    public abstract class DxTexture : IDisposable
    {
        /// <summary>
        /// Extensions are matched after lowercasing, so ".PNG" is accepted, and any extension not
        /// in this list yields no texture.
        /// </summary>
        private static readonly List<string> ImageExtensions = new List<string> { ".jpg", ".jpeg", ".png", ".bmp", ".tga", ".gif", ".tif", ".tiff" };

        protected static readonly byte[] Data = new byte[]
        {
            0xFF, 0xFF, 0xFF, 0x00
        };

        protected DxTexture(in Device device, in LCTexture lcTexture, bool useMipMapping = true)
        {
            if (null == lcTexture || !lcTexture.HasData())
            {
                Texture2DView = null;
                return;
            }

            Texture2D texture = null;
            if (null != lcTexture.FullPath)
            {
                var fileExtension = System.IO.Path.GetExtension(lcTexture.FullPath).ToLower();
                if (ImageExtensions.Contains(fileExtension))
                {
                    // TGA files go through a bitmap load and an in-memory PNG re-encode. The same
                    // converter used for the other formats then reads that stream.
                    if (fileExtension.Equals(".tga"))
                    {
                        using (var bitmap = BitmapExtensions.Load(lcTexture.FullPath))
                        using (var stream = new System.IO.MemoryStream(bitmap.ToBytes(ImageFormat.Png)))
                            texture = Converters.CreateTex2DFromBitmapImageData(device, stream, useMipMapping);
                    }
                    else
                    {
                        using (var stream = System.IO.File.OpenRead(lcTexture.FullPath))
                            texture = Converters.CreateTex2DFromBitmapImageData(device, stream, useMipMapping);
                    }
                }
            }

            if (null == texture)
            {
                Texture2DView = null;
                return;
            }

            // set the texture
            Texture2DView = new ShaderResourceView(device, texture);

            // GenerateMips fills the lower mip levels from the top level through the new view.
            if (useMipMapping) device.ImmediateContext.GenerateMips(Texture2DView);

            // The view keeps its own reference to the texture resource, so releasing the local
            // Texture2D here leaves Texture2DView usable.
            texture.Dispose();
        }

        public ShaderResourceView Texture2DView { get; set; }

        /// <summary>
        /// Builds a texture from raw pixel bytes with the given width, height, bytes per pixel and
        /// format, and returns a new view of it through the out parameter.
        /// </summary>
        public static void GetTexture(Device device, byte[] data, int width, int height, int bytesPerPixel, Format format, out ShaderResourceView texture2DView)
        {
            var texture = Converters.CreateTexture2D(device, data, width, height, bytesPerPixel, format);
            texture2DView = new ShaderResourceView(device, texture);
        }

        private void ReleaseUnmanagedResources()
        {
            // Free Unmanaged Objects
        }

        private void Dispose(bool disposing)
        {
            ReleaseUnmanagedResources();
            if (!disposing)
                return;
            // Free Managed Objects, so here we will release all reference to dispose object
            Texture2DView?.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~DxTexture() { Dispose(false); }
    }
}
