using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Utils.CustomEventArgs;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AlbeDor.Model.LT
{
    /// <summary>
    /// Registry of the project's rasters. Saves them to Rasters.lcez in the project folder and
    /// loads them from there.
    /// </summary>
    public class RasterManager : BaseLCObjectsManager
    {
        private const string RastersFileName = "Rasters.lcez";

        private readonly IVersionControlManagerEx _versionControlManagerEx;

        public event EventHandler<UpdateObjectsEventArgs> ObjectsUpdated;

        public RasterManager(IVersionControlManagerEx versionControlManagerEx)
        {
            _versionControlManagerEx = versionControlManagerEx;
        }

        /// <summary>
        /// The raster being created and not added yet, shown while it is edited; null when none.
        /// </summary>
        public Raster TempRaster { get; set; }

        #region BaseLCObjectsManager
        public override void AddObjects(params LCObject[] objects)
        {
            var addedItems = AddRangeToLcObjectsList(objects);
            ObjectsUpdated?.Invoke(this, new UpdateObjectsEventArgs(addedItems, InformAction.Add));
        }

        public override void RemoveObjects(params LCObject[] objects)
        {
            var removedItems = RemoveRangeFromLcObjectsList(objects);
            ObjectsUpdated?.Invoke(this, new UpdateObjectsEventArgs(removedItems, InformAction.Remove));
        }

        public override void RemoveAllObjects()
        {
            ClearLcObjectsList();
            TempRaster = null;
            ObjectsUpdated?.Invoke(this, new UpdateObjectsEventArgs(null, InformAction.RemoveAll));
        }
        #endregion

        #region Save, Load
        /// <summary>
        /// Writes every raster to Rasters.lcez in the project folder.
        /// </summary>
        public void Save(string projectPath, string projectName, bool autoSave = false)
        {
            var rasters = GetPrimitives<Raster>().Cast<ISaveLoad>().ToList();
            _versionControlManagerEx.ConvertToVCAndSave(rasters, projectPath, Path.Combine(projectPath, RastersFileName), true);
        }

        /// <summary>
        /// Reads the rasters saved with the project; a project without rasters loads as empty.
        /// False when the file could not be read.
        /// </summary>
        public bool Load(string projectPath, bool isNewFormat)
        {
            var filePath = Path.Combine(projectPath, RastersFileName);
            if (!File.Exists(filePath))
            {
                return true;
            }
            bool withErrors;
            try
            {
                var loaded = _versionControlManagerEx.LoadAndConvertFromVC(filePath, true, out withErrors);
                for (int i = 0; i < loaded.Count; i++)
                {
                    loaded[i].Load(loaded, i, projectPath);
                }
                AddObjects(loaded.OfType<Raster>().Cast<LCObject>().ToArray());
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex);
                return false;
            }
            return !withErrors;
        }
        #endregion
    }
}
