/*
 * Builds the list of DMX universes a scenario export touches and writes a binary header that
 * describes them. The constructor gathers lamp projections from the used rasters and keeps one
 * projection per lamp id. It then joins those lamps through their addressing entries to their
 * parent universes and creates one DmxUniverse per distinct parent. GetHeader reads the finished
 * Universes list, so it must run after construction.
 */
using Talneto.ControlX.Entities.Lamps;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.LT;

namespace AlbeDor.Model.Services.ExportProjects.DmxStream;

public class DmxScenario
{
    public List<DmxUniverse> Universes { get; set; } = new List<DmxUniverse>();

    public DmxScenario(Scenario scenario, RasterManager rasterManager, IAddressingManager addressingManager, IEnumerable<Lamp> lamps, IEnumerable<int> usedRasters)
    {
        HashSet<LampProjection> lampProjections = new();
        foreach (int rasterId in usedRasters)
        {
            List<LampProjection> lampProjectionsByRaster = rasterManager
                .GetPrimitives<Raster>(r => r.Id == rasterId)
                .FirstOrDefault()?.Projection;

            if (lampProjectionsByRaster != null)
            {
                // UnionBy keeps the first projection seen for each LampId, so a lamp projected on
                // two rasters is counted once.
                lampProjections = lampProjections.UnionBy(lampProjectionsByRaster, x => x.LampId).ToHashSet();
            }
        }

        // The first join turns each addressing lamp that has a projection into its ParentId.
        // Distinct keeps a universe with many lamps from being added twice. The second join swaps
        // each parent id for its universe entity.
        foreach (LCAddressUniverse lcAddressUniverse in addressingManager
            .GetPrimitives<LCAddressLamp>()
            .Join(
                lampProjections,
                l => l.LampId,
                k => k.LampId,
                (l, _) => l.ParentId)
            .Distinct()
            .Join(
                addressingManager.GetPrimitives<LCAddressUniverse>(),
                outer => outer,
                inner => inner.Id,
                (_, u) => u))
        {
            // The universe is keyed by its UId, which is the value DmxUniverse matches against
            // Lamp.UId.
            Universes.Add(new DmxUniverse(lcAddressUniverse.UId, lamps));
        }
    }

    public byte[] GetHeader()
    {
        // The layout is a 4-byte count followed by 4 bytes per universe, so two universes give 12
        // bytes.
        byte[] header = new byte[4 + Universes.Count * 4];
        Span<byte> span = header.AsSpan();
        System.Buffers.Binary.BinaryPrimitives.WriteInt32LittleEndian(span, Universes.Count);
        int offset = 4;
        foreach (DmxUniverse universe in Universes)
        {
            // Each entry is a little-endian int16 id followed by a little-endian int16 channel
            // length.
            System.Buffers.Binary.BinaryPrimitives.WriteInt16LittleEndian(span.Slice(offset), universe.Id);
            offset += 2;
            System.Buffers.Binary.BinaryPrimitives.WriteInt16LittleEndian(span.Slice(offset), universe.Length);
            offset += 2;
        }

        return header;
    }
}
