/*
 * Remaps lamp ids in the projection entries of every raster held by the raster manager, as an
 * undoable command. Execute replaces each old id with its new id. Undo walks the pairs backwards
 * to map new ids back to old ones. Both raise a change notification only on rasters whose
 * projection entries were actually edited.
 */
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class RebuildRaster : IAppCommand
    {
        #region Fields & Properties & Constructors

        private readonly RasterManager _rasterManager;
        /// <summary>
        /// Pairs are applied in list order. The list is stored as passed, so later edits by the
        /// caller change what Execute and Undo do.
        /// </summary>
        private readonly List<(int oldId, int newId)> _ids;

        public string DisplayName { get; set; } = "RebuildRaster";

        public RebuildRaster(RasterManager rasterManager, List<(int oldId, int newId)> ids)
        {
            _rasterManager = rasterManager;
            _ids = ids;
        }

        #endregion

        #region IAppCommand

        public bool CommandChangesProject => true;

        public void Execute()
        {
            foreach (var raster in _rasterManager.GetPrimitives<Entities.Nondrawable.Raster>())
            {
                bool changed = false;
                foreach (var p in raster.Projection)
                {
                    // Every pair is tested against the same entry in turn, so with pairs (5,9)
                    // then (9,12) an entry holding 5 ends at 12.
                    foreach (var (oldId, newId) in _ids)
                    {
                        if (p.LampId == oldId)
                        {
                            p.LampId = newId;
                            changed = true;
                        }
                    }
                }
                // Rasters with no matching entry raise no notification.
                if (changed)
                {
                    raster.EmitChanged();
                }
            }
        }

        public void Undo()
        {
            foreach (var raster in _rasterManager.GetPrimitives<Entities.Nondrawable.Raster>())
            {
                bool changed = false;
                foreach (var p in raster.Projection)
                {
                    // Pairs are walked last to first, the reverse of the order Execute applied
                    // them.
                    for (int i = _ids.Count - 1; i >= 0; i--)
                    {
                        var (oldId, newId) = _ids[i];
                        if (p.LampId == newId)
                        {
                            p.LampId = oldId;
                            changed = true;
                        }
                    }
                }
                if (changed)
                {
                    raster.EmitChanged();
                }
            }
        }

        #endregion
    }
}
