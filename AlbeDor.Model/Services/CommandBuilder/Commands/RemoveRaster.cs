/*
 * Undoable command that deletes a raster from the raster manager and clears it from the playing
 * entities that reference it directly. The affected entities are captured once, at construction,
 * so Execute and Undo always act on that same set.
 */
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Global;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class RemoveRaster : IAppCommand
    {
        private readonly Raster _raster;
        private readonly RasterManager _rasterManager;
        private readonly List<PlayingEntityWithRaster> _list;
        public string DisplayName { get; set; }
        public bool CommandChangesProject => true;
        public RemoveRaster(RasterManager rasterManager, ScenarioManager scenarioManager, Raster raster)
        {
            _rasterManager = rasterManager;
            _raster = raster;
            DisplayName = string.Format(Resources.Cmd_RemoveObject, raster.Name);

            // Entities with UseParentRaster set are left out. The query runs here, so entities
            // that take this raster later are not touched by Execute.
            _list = scenarioManager.GetPrimitives<PlayingEntityWithRaster>(b => b.Raster == raster && !b.UseParentRaster).ToList();
        }
        public void Execute()
        {
            _list.ForEach(a => a.Raster = null);

            _rasterManager.RemoveObjects(_raster);
        }

        public void Undo()
        {
            _rasterManager.AddObjects(_raster);
            // Re-adds the raster before reassigning it, which is the reverse of Execute's order.
            _list.ForEach(a => a.Raster = _raster);
        }
    }
}
