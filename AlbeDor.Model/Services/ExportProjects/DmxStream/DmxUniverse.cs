/*
 * Holds one universe's channel buffer and fills it from per-lamp colours. The constructor keeps
 * only lamps whose UId equals this universe's id and sizes the buffer to the highest channel any
 * of them reaches. GetBuffer writes each lamp's colour bytes at its Address and returns the same
 * array on every call, overwriting the previous frame.
 */
using Talneto.ControlX.Entities.Lamps;
using AlbeDor.Model.Base;
using CompositeColor = AlbeDor.CommonEntities.Color.CompositeColor;

namespace AlbeDor.Model.Services.ExportProjects.DmxStream;

public class DmxUniverse
{
    private readonly byte[] _data;
    private readonly List<Lamp> _lamps;
    public short Id { get; private set; }

    public short Length
    {
        get
        {
            if (_lamps == null || _lamps.Count == 0)
            {
                return 0;
            }

            // A lamp at Address 10 with 4 pixels of 3 colours ends at 22, and the largest such end
            // becomes the length. The sum is cast to short.
            return (short)_lamps.Max(l => l.Address + l.PixelsCount * l.ColorsCount);
        }
    }

    public DmxUniverse(int id, IEnumerable<Lamp> allLamps)
    {
        Id = (short)id;
        _lamps = [.. allLamps.Where(l => l.UId == Id)];

        _data = Length == 0
            ? []
            : new byte[Length];
    }

    public byte[] GetBuffer(ScenarioFrame frame)
    {
        Dictionary<int, CompositeColor[]> dict = frame.LampColorsMap;
        return GetBuffer(dict);
    }

    public byte[] GetBuffer(Dictionary<int, CompositeColor[]> dict)
    {
        foreach (Lamp lamp in _lamps)
        {
            // A lamp with no entry in the map copies zeros, which clears its channels from the
            // previous frame.
            byte[] lampData = new byte[lamp.PixelsCount * lamp.ColorsCount];
            if (dict.TryGetValue(lamp.Id, out CompositeColor[]? lampColors))
            {
                for (int j = 0; j < lamp.PixelsCount; j++)
                {
                    CompositeColor compositeColor = lampColors[j];
                    compositeColor.GetColorBytes(lamp.ColorCodes).CopyTo(lampData, j * lamp.ColorsCount);
                }
            }

            // The bytes go to the lamp's Address. Where two lamps' ranges overlap, the lamp later
            // in the list wins.
            lampData.CopyTo(_data, lamp.Address);
        }

        return _data;
    }
}
