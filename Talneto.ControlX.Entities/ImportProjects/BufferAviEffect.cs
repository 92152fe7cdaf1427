/*
 * Plays back a pre-rendered effect file frame by frame. The constructor parses the header into
 * per-address color arrays. TryGetFrameFromFile maps a tick to a frame index, seeks to that frame
 * and refills those arrays from its RGB bytes. The reader is opened lazily on the first read and
 * stays open until Stop closes it; a later read reopens it. The arrays and the dictionary are
 * allocated once and reused by every read.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Reflection.Metadata;
using Talneto.ControlX.Entities.CompositeColors;
using Talneto.ControlX.Entities.Scenarios;


namespace Talneto.ControlX.Entities.ImportProjects;

public class BufferAviEffect
{

    #region Свойства
    public int Id { get; set; }

    /// <summary>
    /// The frame interval is derived as 1000 / fps, so the default of 25 gives 40 and ticks advance
    /// one frame per 40 units; a value of zero is ignored so the division never uses it.
    /// </summary>
    int _fps = 25;
    public int Fps
    {
        get { return _fps; }
        set
        {
            if (value != 0 && _fps != value)
            {
                _fps = value;
                _interval = 1000 / _fps;
            }
        }
    }
    #endregion

    #region Поля
    /// <summary>
    /// Reads an 8-byte header (a little-endian frame size, then the address-table length), followed
    /// by a table of 8-byte entries, each holding an address and a pixel count. On any out-of-range
    /// value it returns early and leaves the buffers null, so every later read returns false. A
    /// duplicate address makes Dictionary.Add throw.
    /// </summary>
    public BufferAviEffect(string filename)
    {
        _filename = filename;
        using var file = new BinaryReader(File.OpenRead(filename));
        long fileLength = file.BaseStream.Length;
        Span<byte> header = new byte[8];
        file.Read(header);
        int frameSize = BinaryPrimitives.ReadInt32LittleEndian(header[..4]);
        if (frameSize < 0 || frameSize > fileLength)
            return;
        _frameSize = frameSize;
        _frameBuffer = new byte[_frameSize];
        int bufferLength = BinaryPrimitives.ReadInt32LittleEndian(header[4..]);
        if (bufferLength < 0 || bufferLength > fileLength - 8)
            return;
        Span<byte> bufferWithAddresses = new byte[bufferLength];
        if (file.Read(bufferWithAddresses) != bufferLength)
            return;
        _colorFrameDict = [];

        List<CompositeColor[]> colorBuffer = [];

        _headerLength = 8 + bufferLength;
        long totalPixelBytes = 0;
        // Each pixel takes 3 bytes, in table order, and the total must fit in one frame; a
        // trailing entry shorter than 8 bytes is skipped.
        while (bufferWithAddresses.Length >= 8)
        {
            var address = BinaryPrimitives.ReadInt32LittleEndian(bufferWithAddresses[..4]);
            var pixelCount = BinaryPrimitives.ReadInt32LittleEndian(bufferWithAddresses[4..8]);
            if (pixelCount < 0)
                return;
            totalPixelBytes += (long)pixelCount * 3;
            if (totalPixelBytes > _frameSize)
                return;

            var buff = new CompositeColor[pixelCount];
            colorBuffer.Add(buff);
            _colorFrameDict.Add(address, buff);
            bufferWithAddresses = bufferWithAddresses[8..];
        }
        _colorBuffer = [.. colorBuffer];


    }


    private BinaryReader? _reader;
    private int _interval = 40;

    private readonly string _filename;
    private readonly int _frameSize;
    private readonly byte[] _frameBuffer;
    private readonly CompositeColor[][] _colorBuffer;
    private readonly Dictionary<int, CompositeColor[]> _colorFrameDict;
    private readonly long _headerLength;
    #endregion

    #region Методы
    /// <summary>
    /// Получить кадр из файла
    /// </summary>
    /// <param name="ticks"></param>
    /// <param name="frame"></param>
    /// <returns></returns>
    public bool TryGetFrameFromFile(long ticks, out ScenarioFrame frame)
    {
        frame = null;

        if (_frameSize <= 2 || _colorBuffer == null || _colorFrameDict == null)
            return false;
        try
        {

            // With the default 40-tick interval, tick 1000 gives frame 25, read from headerLength
            // + 25 * frameSize.
            var frameIndex = ticks / _interval;
            _reader ??= new BinaryReader(File.OpenRead(_filename));
            var pos = _headerLength + frameIndex * _frameSize;

            if (_reader.BaseStream.Seek(pos, SeekOrigin.Begin) == -1)
                return false;

            // When no whole frame lies past pos, the arrays keep the values from the last read and
            // a frame is still built from them.
            if (_reader.BaseStream.Length > pos + _frameSize)
            {
                var readLen = _reader.Read(_frameBuffer.AsSpan());


                var span = _frameBuffer.AsSpan();
                foreach (var colorFrame in _colorBuffer.AsSpan())
                    for (int i = 0; i < colorFrame.Length; i++)
                    {
                        colorFrame[i].Red = span[0];
                        colorFrame[i].Green = span[1];
                        colorFrame[i].Blue = span[2];
                        span = span[3..];
                    }
            }

            frame = new ScenarioFrame(_colorFrameDict);

        }
        catch (Exception ex)
        {
            frame = null;
        }

        return frame != null;

    }



    public void Stop()
    {
        if (_reader != null)
        {
            _reader.Close();
            _reader = null;
        }
    }

    #endregion
}
