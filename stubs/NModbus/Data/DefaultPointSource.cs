// Stand-in for the NModbus library (not served by any registry): a small Modbus TCP slave written
// from this project's callers and the public Modbus specification.
using NModbus.Device;

namespace NModbus.Data
{
    /// <summary>
    /// The 65536 points of one Modbus table, addressed from 0. AfterWrite is raised after the values
    /// are stored, outside the lock, so a handler can read or write the table again.
    /// </summary>
    public class DefaultPointSource<TPoint>
    {
        private readonly TPoint[] _points = new TPoint[ushort.MaxValue + 1];
        private readonly object _lock = new();

        public event EventHandler<PointEventArgs>? AfterWrite;

        public TPoint[] ReadPoints(ushort startAddress, ushort numberOfPoints)
        {
            CheckRange(startAddress, numberOfPoints);
            lock (_lock)
            {
                return _points.AsSpan(startAddress, numberOfPoints).ToArray();
            }
        }

        public void WritePoints(ushort startAddress, TPoint[] points)
        {
            CheckRange(startAddress, points.Length);
            lock (_lock)
            {
                points.CopyTo(_points, startAddress);
            }
            AfterWrite?.Invoke(this, new PointEventArgs(startAddress, (ushort)points.Length));
        }

        private static void CheckRange(int startAddress, int numberOfPoints)
        {
            if (startAddress + numberOfPoints > ushort.MaxValue + 1)
                throw new ArgumentOutOfRangeException(nameof(numberOfPoints), "The points run past address 65535.");
        }
    }
}
