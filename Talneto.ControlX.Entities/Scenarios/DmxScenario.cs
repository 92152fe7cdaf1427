/*
 * Plays back a recorded DMX stream file as lamp-control frames. Initialize reads the little-endian
 * header (a 32-bit universe count, then a 16-bit id and a 16-bit length per universe), adds the
 * accepted lengths into one frame size and works out the duration. It must run before TryGetFrame,
 * which needs the header length, frame size and buffer it sets. TryGetFrame opens a reader on
 * first use and keeps it open, turning a millisecond tick into a byte offset and reading one frame
 * into the shared buffer. Stop closes that reader, and the next TryGetFrame reopens the file.
 */
using Talneto.ControlX.Entities.Utils;
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;

namespace Talneto.ControlX.Entities.Scenarios
{
    /// <summary>
    /// Сценарий управления лампами, базирующийся на потоковых данных протокола DMX по типу DmxStream
    /// </summary>
    public class DmxScenario : Scenario
    {
        /// <summary>
        /// Bytes before the first frame: 4 for the count plus 4 per declared universe, rejected
        /// entries included.
        /// </summary>
        private int _headerLength;
        /// <summary>
        /// Sum of the accepted universe lengths, which is the size of every frame in the file.
        /// </summary>
        private int _frameLength = 0;
        /// <summary>
        /// One buffer reused by every TryGetFrame call, so a returned frame's Data is overwritten
        /// by the next call.
        /// </summary>
        private byte[] _frameBuffer;
        private long _scenarioLength;
        /// <summary>
        /// Длинаы каждой вселенной
        /// </summary>
        private Dictionary<int, short> _universesWithLength;

        /// <summary>
        /// Имя файла сценария
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// Поток данных файла сценария
        /// </summary>
        private BinaryReader? _reader;

        /// <summary>
        /// Длительность сценария, мс
        /// </summary>
        public override long Duration { get => _scenarioLength; set { } }

        /// <summary>
        /// Кадры в секунду
        /// </summary>
        int _dmxStreamFps = 25;

        int _interval = 40;

        int _intervalFrame = 1;

        /// <summary>
        /// Конструктор
        /// </summary>
        public DmxScenario()
        {
            Filename = string.Empty;
            Name = string.Empty;
        }

        /// <summary>
        /// Получить кадр
        /// </summary>
        /// <param name="tick">Смещение данных, мс</param>
        /// <returns></returns>
        public override bool TryGetFrame(long tick, out ScenarioFrame? frame, float riseFadeLevel)
        {
            frame = null;
            if (string.IsNullOrEmpty(Filename))
                return false; 


            // Any failure while opening, seeking or reading is swallowed and reported as false.
            try
            {
                if (_reader == null)
                {
                    var stream = File.OpenRead(Filename);
                    _reader = new BinaryReader(stream);
                }
                if (_reader != null)
                {
                    // With 512-byte frames at 25 fps, tick 1000 is frame 25 and reads at
                    // _headerLength + 12800.
                    var framePos = _headerLength + (tick * _dmxStreamFps / 1000) * _frameLength;
                    // A tick past the end of the data falls back to the first frame, so playback
                    // loops.
                    if (framePos >= _reader.BaseStream.Length)
                        framePos = _headerLength;

                    // If the seek lands elsewhere, frame stays null but the method still returns
                    // true.
                    if (_reader.BaseStream.Seek(framePos, SeekOrigin.Begin) == framePos)
                    {
                        Memory<byte> streamResult = new Memory<byte>(_frameBuffer);

                        // A zero fade level blanks every channel without reading the file.
                        if (LCMath.IsZero(riseFadeLevel))
                        {
                            streamResult.Span.Clear();
                        }
                        else
                        {
                            _reader.Read(streamResult.Span);

                            if (!LCMath.NearEqual(riseFadeLevel, 1))
                            {

                                // Scales each channel by the fade level and truncates, so 200 at
                                // level 0.5 becomes 100.
                                for (int i = 0; i < streamResult.Length; i++)
                                {
                                    streamResult.Span[i] = (byte)(streamResult.Span[i] * riseFadeLevel);
                                }
                            }
                        }

                        frame = new ScenarioFrame()
                        {
                            UniverseStreamData = new()
                            {
                                Data = streamResult,
                                UniverseLengthById = _universesWithLength
                            }
                        };
                    }

                    return true;
                }
            }
            catch
            {
            }


            return false;
        }

        public void Initialize(string filename, int fps = 25)
        {
            Filename = filename;
            _dmxStreamFps = fps;
            // Integer milliseconds per frame, 40 at 25 fps; an fps of 0 throws here, outside the
            // try block.
            _interval = 1000 / fps;

            Name = GetScenarioName(filename);

            _universesWithLength = new Dictionary<int, short>();
            _headerLength = 4;
            _frameLength = 0;
            try
            {
                using (var reader = new BinaryReader(File.OpenRead(Filename)))
                {
                    Span<byte> buffer = new byte[4];
                    reader.Read(buffer);
                    int universesCount = BinaryPrimitives.ReadInt32LittleEndian(buffer);
                    for (var i = 0; i < universesCount; i++)
                    {
                        reader.Read(buffer);
                        _headerLength += 4;
                        var id = BinaryPrimitives.ReadInt16LittleEndian(buffer.Slice(0, 2));
                        var length = BinaryPrimitives.ReadInt16LittleEndian(buffer.Slice(2, buffer.Length - 2));

                        // Only lengths 1 to 512 are kept, and a repeated id keeps its first
                        // length; skipped entries still move the header end.
                        if (length != 0 && length <= 512)
                        {
                            if (_universesWithLength.TryAdd(id, length))
                            {
                                _frameLength += length;
                            }
                        }
                    }

                    // With a 12-byte header, two 512-byte universes and a 256012-byte file, 250
                    // frames at 25 fps give 10000 ms. If no universe is accepted this divides by
                    // zero and the error is rethrown wrapped.
                    _scenarioLength = 1000 * (reader.BaseStream.Length - _headerLength) / _frameLength / _dmxStreamFps;
                    _intervalFrame = _frameLength / _interval;

                    _frameBuffer = new byte[_frameLength];
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Ошибка при чтении DmxStream сценария из файла '{filename}'", ex);
            }
        }

        private string GetScenarioName(string filename)
        {
            return Path.GetFileNameWithoutExtension(filename);
        }

        /// <summary>
        /// A later TryGetFrame opens the file again from Filename.
        /// </summary>
        public override void Stop()
        {
            if (_reader != null)
            {
                _reader.Close();
                _reader = null;
            }
        }
    }
}
