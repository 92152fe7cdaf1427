/*
 * Assigns one material to every resource entry of the selected scene entities and their
 * descendants, with undo support. The constructor gathers the entities and records each
 * ResourceData's material id. Execute and Undo both rewrite the ids, then ask the SceneManager to
 * update engine instances for the same entity list.
 */
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Global;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class UpdateMaterial : IAppCommand
    {
        private readonly LCMaterial _material;
        private readonly List<LCSceneEntity> _sceneEntities;
        private readonly SceneManager _sceneManager;
        private readonly Dictionary<ResourceData, int> _oldMaterials;

        public UpdateMaterial(SceneManager sceneManager, LCMaterial material, List<LCSceneObject> sceneObjects)
        {
            _sceneManager = sceneManager;
            _material = material;

            // Entities without resource data are skipped. An entity can appear twice if it is both
            // a selected object and a descendant of another selected object; the repeated writes
            // give the same result.
            _sceneEntities = [.. sceneObjects
                .SelectMany(x => x.GetAllChildren<LCSceneEntity>()).Where(x => x.ResourceDataList.Count > 0)];
            _sceneEntities.AddRange([.. sceneObjects.OfType<LCSceneEntity>().Where(x => x.ResourceDataList.Count > 0)]);
            // An explicit in argument needs a variable of exactly the parameter type, which is why
            // the list is cast into a local first.
            var ents = (IEnumerable<LCSceneEntity>)_sceneEntities;
            _oldMaterials = GetMaterials(in ents);

            DisplayName = Resources.Cmd_ChangeMaterial;
        }

        public bool CommandChangesProject => true;

        public string DisplayName { get; set; }

        public void Execute()
        {
            foreach (var item in _sceneEntities)
            {
                foreach (var resData in item.ResourceDataList)
                {
                    resData.MaterialId = _material.Id;
                }
            }

            _sceneManager.UpdateEngineInstances(_sceneEntities);
        }

        public void Undo()
        {
            _oldMaterials.ForEach(x =>
            {
                x.Key.MaterialId = x.Value;
            });

            _sceneManager.UpdateEngineInstances(_sceneEntities);
        }

        static private Dictionary<ResourceData, int> GetMaterials(in IEnumerable<LCSceneEntity> sceneEntities)
        {
            var output = new Dictionary<ResourceData, int>();
            foreach (var item in sceneEntities)
            {
                foreach (var resData in item.ResourceDataList)
                {
                    // Entries are keyed by ResourceData instance, so a duplicate entity just
                    // rewrites the same entry.
                    output[resData] = resData.MaterialId;
                }
            }
            return output;
        }
    }
}
