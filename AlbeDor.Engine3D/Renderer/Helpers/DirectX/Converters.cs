/*
 * Static helpers that turn CPU-side data into Direct3D 11 resources: a structured buffer of
 * colours, a texture from raw pixel bytes, and a texture decoded from an image stream through WIC.
 * Each creation method builds a description, stages the bytes and passes them to the device, then
 * hands the new resource to the caller, who owns it and must dispose it. The private mip helpers
 * count how many halvings each dimension takes to reach 1, and check a requested mip count against
 * that.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Drawing;
using System.Drawing.Imaging;
using SharpDX.DXGI;
using SharpDX.Direct3D11;
using Buffer = SharpDX.Direct3D11.Buffer;
using SharpDX;
using Device = SharpDX.Direct3D11.Device;
using Resource = SharpDX.Direct3D11.Resource;
using Math = System.Math;
using System.IO;
using SharpDX.WIC;
using Factory = SharpDX.DXGI.Factory;
namespace AlbeDor.Engine3D.Renderer.Helpers.DirectX
{
    public static class Converters
    {
        /// <summary>
        /// Copies X, Y, Z and W into red, green, blue and alpha unchanged, with no clamping.
        /// </summary>
        public static Color4 ToSharpDxColor4(this System.Numerics.Vector4 v)
        {
            return new Color4(v.X, v.Y, v.Z, v.W);
        }
        /// <summary>
        /// Builds a structured shader-resource buffer with one 16-byte Vector4 element per colour;
        /// three colours give 48 bytes with a 16-byte stride. Null or empty input throws, since a
        /// zero-size buffer cannot be created. Default usage with no CPU access means the CPU
        /// cannot map it later.
        /// </summary>
        public static Buffer CreateLightSrcInstanceColorsStructBuff(Device device, System.Numerics.Vector4[] colors)
        {
            if (colors == null || colors.Length == 0)
            {
                throw new ArgumentException("colors");
            }

            BufferDescription colorsDescription = new BufferDescription
            {
                BindFlags = BindFlags.ShaderResource,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.BufferStructured,
                Usage = ResourceUsage.Default,
                SizeInBytes = colors.Length * Marshal.SizeOf<System.Numerics.Vector4>(),
                StructureByteStride = Marshal.SizeOf<System.Numerics.Vector4>()
            };

            return Buffer.Create<System.Numerics.Vector4>(device, colors, colorsDescription);
        }

        /// <summary>
        /// Creates a single-level, non-multisampled texture whose initial contents come from data.
        /// data must hold at least width × height × bytesPerPixel bytes, and format must agree with
        /// bytesPerPixel. For example, a 4 × 2 texture at 4 bytes per pixel reads 32 bytes with a
        /// row pitch of 16.
        /// </summary>
        public static Texture2D CreateTexture2D(Device device, byte[] data, int width, int height, int bytesPerPixel, Format format)
        {
            // Texture description
            Texture2DDescription description = new Texture2DDescription();
            description.Width = width;
            description.Height = height;
            description.ArraySize = 1;
            description.BindFlags = BindFlags.ShaderResource;
            description.Usage = ResourceUsage.Default;
            description.CpuAccessFlags = CpuAccessFlags.None;
            description.Format = format;
            description.MipLevels = 1;
            description.OptionFlags = ResourceOptionFlags.None;
            description.SampleDescription = new SampleDescription(1, 0);

            // Create the dataStream and the dataRectangle
            using (var dataStream = new DataStream(width * height * bytesPerPixel, true, true))
            {
                dataStream.Write(data, 0, width * height * bytesPerPixel);
                // The rectangle points into the stream, which is still alive here. Direct3D copies
                // the initial data while the texture is created, so disposing the stream
                // afterwards leaves the texture intact.
                DataRectangle texRect = new DataRectangle(dataStream.DataPointer, width * bytesPerPixel);

                // Create Texture 2D
                return new Texture2D(device, description, new[] { texRect });
            }
        }

        /// <summary>
        /// Decodes the first frame of the image stream, converts it to 32-bit premultiplied RGBA
        /// and uploads it as an R8G8B8A8_UNorm texture bound as both shader resource and render
        /// target. With useMipMapping, MipLevels 0 asks for a full chain and GenerateMipMaps is
        /// set; only level 0 is written here.
        /// </summary>
        public static Texture2D CreateTex2DFromBitmapImageData(Device device, Stream fs, bool useMipMapping)
        {     
                     Texture2D texture = null;
            using (var imageFactory = new ImagingFactory())
            using (var bitmapDecoder = new BitmapDecoder(imageFactory, fs,
                DecodeOptions.CacheOnDemand))
            using (var formatConverter = new FormatConverter(imageFactory))
            {
                formatConverter.Initialize(
                    bitmapDecoder.GetFrame(0),
                    SharpDX.WIC.PixelFormat.Format32bppPRGBA,
                    BitmapDitherType.None,
                    null,
                    0f,
                    BitmapPaletteType.Custom);

                int width = formatConverter.Size.Width;
                int height = formatConverter.Size.Height;
                int mipMapsCount = 1;
                var resFlags = ResourceOptionFlags.None;
                if (useMipMapping)
                {
                    mipMapsCount = 0;
                    resFlags = ResourceOptionFlags.GenerateMipMaps;
                }
                
                Texture2DDescription description = new Texture2DDescription
                {
                    // Ширина изображения
                    Width = width,

                    // Высота изображения
                    Height = height,

                    // Количество уровней детализации в каждом полноцветном элементе. Цветовые данные, при создании полноцветной текстуры, задают мип-уровень 0.
                    // Укажите 0, чтобы создать полный набор подуровней текстуры до достижения 1 x 1.
                    MipLevels = mipMapsCount,

                    // Количество текстур в массиве текстур. Каждый мип-уровень в массиве имеет одинаковый размер и формат.
                    ArraySize = 1,

                    // Формат пикселей компонента
                    Format = Format.R8G8B8A8_UNorm,

                    // Кодирование полноцветного пиксела
                    SampleDescription = new SampleDescription(1, 0),

                    // Идентифицирует, как возможно использовать данный ресурс. Укажите,
                    // D3D11_USAGE_DEFAULT когда ЦП не нужен видеодоступ к содержимому,
                    // D3D11_USAGE_DYNAMIC когда центральным процессором осуществляется доступ к ресурсу. Редко обновляемые ресурсы (редко).
                    // D3D11_USAGE_STAGING когда содержимое будет скопировано из одной памяти
                    // в другую память (с или без растяжения). Размещаемые текстуры также должны использовать
                    // D3D11_CPU_ACCESS_WRITE или D3D11_CPU_ACCESS_READ.
                    Usage = ResourceUsage.Default,
                    BindFlags = BindFlags.ShaderResource | BindFlags.RenderTarget,
                    // Укажите флаги, определяющие, как возможно читать центральному процессору или записывать изображение в ресурс.
                    CpuAccessFlags = CpuAccessFlags.None,

                    // Укажите дополнительные флаги. Текстуры, создаваемые с флагом D3D11_RESOURCE_MISC_GENERATE_MIPS, также должны задавать как D3D11_BIND_RENDER_TARGET, так и D3D11_BIND_SHADER_RESOURCE.
                    // Вдобавок, такие текстуры можно использовать только в различных мип-уровнях единой подресурсы.
                    OptionFlags = resFlags
                };

                // Получите количество байтов, которые задают изображение.
                int bytesPerLine = formatConverter.Size.Width * 4;
                // The converted format has four bytes per pixel, so a 640 × 480 image needs
                // 2560-byte rows and a 1,228,800-byte stream.
                var dataStream = new DataStream(formatConverter.Size.Height * bytesPerLine, true, true);

                try
                {
                    // Заполните поток данными изображения.
                    formatConverter.CopyPixels(bytesPerLine, dataStream);

                    // Укажите массив индексов подуровней
                    int index = Resource.CalculateSubResourceIndex(0, 0, 0);

                    DataBox dataBox = new DataBox(dataStream.DataPointer, bytesPerLine, index);

                    

                    texture = new Texture2D(device, description);


                    // UpdateSubresource copies from the stream into mip level 0 of the new
                    // texture. That is why the finally block can dispose the stream even though
                    // the texture is returned.
                    device.ImmediateContext.UpdateSubresource(dataBox, texture, 0);

                    return texture;
                }
                finally
                {
                    if (dataStream != null)
                    {
                        dataStream.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Counts mip levels for one dimension by halving until it reaches 1, counting the starting
        /// level: 256 gives 9, and 5 gives 3 (5, 2, 1).
        /// </summary>
        private static int CountMips(int width)
        {
            int mipLevels = 1;
            while (width > 1)
            {
                mipLevels++;
                if (width > 1)
                    width >>= 1;
            }

            return mipLevels;
        }
        /// <summary>
        /// The two-dimension count keeps halving while either side is above 1, so the longer side
        /// decides. For example, 256 × 64 gives 9 levels, with the height staying at 1 for the last
        /// two.
        /// </summary>
        private static int CountMips(int width, int height)
        {
            int mipLevels = 1;
            while (height > 1 || width > 1)
            {
                mipLevels++;
                if (height > 1)
                    height >>= 1;
                if (width > 1)
                    width >>= 1;
            }

            return mipLevels;
        }

        /// <summary>
        /// Same rule across three dimensions; a 1 × 1 × 1 input gives 1.
        /// </summary>
        private static int CountMips(int width, int height, int depth)
        {
            int mipLevels = 1;

            while (height > 1 || width > 1 || depth > 1)
            {
                mipLevels++;
                if (height > 1)
                    height >>= 1;
                if (width > 1)
                    width >>= 1;
                if (depth > 1)
                    depth >>= 1;
            }

            return mipLevels;
        }

        /// <summary>
        /// Validates or fills in a mip count. A value above 1 must not exceed what the size
        /// supports (width 256 allows up to 9, so 10 throws). A value of 0 means the full chain.
        /// Any other value, 1 or negative, becomes 1.
        /// </summary>
        private static int CalculateMipLevels(int width, int requiredMipLevels)
        {
            if (requiredMipLevels > 1)
            {
                int supportedMipLevels = CountMips(width);

                if (requiredMipLevels > supportedMipLevels)
                {
                    throw new System.InvalidOperationException(
                        string.Format("Required mip levels must be <= maximum available mip levels == {0}",
                            supportedMipLevels));
                }
            }
            else if (requiredMipLevels == 0)
            {
                requiredMipLevels = CountMips(width);
            }
            else
            {
                requiredMipLevels = 1;
            }


            return requiredMipLevels;
        }
        private static int CalculateMipLevels(int width, int height, int requiredMipLevels)
        {
            if (requiredMipLevels > 1)
            {
                int supportedMipLevels = CountMips(width, height);

                if (requiredMipLevels > supportedMipLevels)
                {
                    throw new System.InvalidOperationException(
                        string.Format("Required mip levels must be <= maximum available mip levels == {0}",
                            supportedMipLevels));
                }
            }
            else if (requiredMipLevels == 0)
            {
                requiredMipLevels = CountMips(width, height);
            }
            else
            {
                requiredMipLevels = 1;
            }

            return requiredMipLevels;
        }
        /// <summary>
        /// The three-dimension variant also demands power-of-two sizes whenever more than one level
        /// is asked for, including the full-chain request of 0; an 8 × 8 × 6 volume throws.
        /// </summary>
        private static int CalculateMipLevels(int width, int height, int depth, int requiredMipLevels)
        {
            if (requiredMipLevels > 1)
            {
                if (!IsPow2(width) || !IsPow2(height) || !IsPow2(depth))
                    throw new System.InvalidOperationException("Width/Height/Depth must be power of 2");

                int supportedMipLevels = CountMips(width, height, depth);
                if (requiredMipLevels > supportedMipLevels)
                {
                    throw new System.InvalidOperationException(
                        string.Format("MipLevels must be <= {0}",
                            supportedMipLevels));
                }
            }
            else if (requiredMipLevels == 0)
            {
                if (!IsPow2(width) || !IsPow2(height) || !IsPow2(depth))
                    throw new System.InvalidOperationException("Width/Height/Depth must be power of 2");

                requiredMipLevels = CountMips(width, height, depth);
            }
            else
            {
                requiredMipLevels = 1;
            }

            return requiredMipLevels;
        }
        /// <summary>
        /// A power of two has one bit set, so x &amp; (x - 1) clears it to 0: 8 &amp; 7 is 0, while
        /// 6 &amp; 5 is 4. Zero is excluded explicitly because 0 &amp; -1 is also 0.
        /// </summary>
        private static bool IsPow2(int x)
        {
            return ((x != 0) && ((x & (x - 1)) == 0));
        }
    }
}
