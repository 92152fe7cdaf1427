/*
 * Turns repository items into loaded scene data. It reads the item's primitive file through
 * ISaveLoadSceneObject, fills the first scene entity with repository properties, and drops
 * materials that entity does not use. Lamps get a descriptor built from the repository lamp. When
 * a luminary mesh is found, lamps also get pixel offsets, a primary light direction and a light
 * source shift. Motion sensors get their zone angles and sizes. Lamp descriptors and light
 * directions are kept in two per-instance caches that persist across loads until ClearCache
 * empties them.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Core.Services.RepositoryManager;
using AlbeDor.Core.Services.RepositoryManager.Manager;
using AlbeDor.Mathematics;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Drawable.LampData;
using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using AlbeDor.Model.Utils;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;

namespace AlbeDor.Model.Services.Repository
{
    public class RepositoryItemLoader : IRepositoryItemLoader
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly ISaveLoadSceneObject _saveLoadSceneObject;
        /// <summary>
        /// Keyed by the repository lamp id as a string, so lamps from the same repository item
        /// share one descriptor instance.
        /// </summary>
        private readonly Dictionary<string, LCLampDescriptor> _lampDescriptorsCache = new();
        /// <summary>
        /// Keyed by luminary mesh id; holds the averaged normal in the lamp's local frame, before
        /// the IES rotation and rounding are applied.
        /// </summary>
        private readonly Dictionary<int, Vector3> _lightDirectionCache = new();
        /// <summary>
        /// Static, so it is shared by every loader instance; it is taken only when a descriptor is
        /// stored.
        /// </summary>
        private static readonly object Lock = new object();

        public RepositoryItemLoader(ISaveLoadSceneObject saveLoadSceneObject)
        {
            _saveLoadSceneObject = saveLoadSceneObject ?? throw new ArgumentNullException(nameof(saveLoadSceneObject));
        }

        public SaveLoadDto? GetSceneEntityByName(string name, IRepositoryFileManager repositoryManager, string resourcesFolderPath)
        {
            var repositoryItem = repositoryManager.GetRepositoryItem<RepositorySceneObject>(name);
            // Returns null when the repository has no scene object with this name; otherwise
            // loading continues in GetSceneObject.
            if (repositoryItem == null)
            {
                return null;
            }

            return GetSceneObject(repositoryItem, resourcesFolderPath);
        }

        public SaveLoadDto? GetSceneObject(RepositoryItem repositoryItem, string resourcesFolderPath)
        {
            // The item's add date is compared with a fixed cutoff, and the result and its negation
            // are passed as the two loading flags.
            bool isNewVersion = repositoryItem.DateAdded > new DateTime(2020, 1, 31);
            var saveLoadDto = _saveLoadSceneObject.LoadSceneObject(Path.Combine(resourcesFolderPath, repositoryItem.PrimitiveDataPath), null, isNewVersion, !isNewVersion, out var _);
            var sceneEntity = saveLoadDto.SaveLoadObjects.OfType<LCSceneEntity>().FirstOrDefault();

            // Without a scene entity the loaded data comes back as is, with all its materials.
            if (sceneEntity == null) return saveLoadDto;

            SetSceneObjectPropertiesFromRepository(sceneEntity, repositoryItem, saveLoadDto);

            var materialIds = sceneEntity.GetAllMaterialIds().ToList();

            // Runs backwards so that removing an entry does not shift the ones still to be
            // visited. For example, materials with ids 1, 2 and 3 and an entity using 1 and 3
            // leave only 1 and 3.
            for (int i = saveLoadDto.Materials.Count - 1; i >= 0; i--)
            {
                var mat = saveLoadDto.Materials[i];
                if (!materialIds.Contains(mat.Id))
                {
                    saveLoadDto.Materials.Remove(mat);
                }
            }

            return saveLoadDto;
        }

        public void SetSceneObjectPropertiesFromRepository(LCSceneEntity sceneEntity, RepositoryItem repositoryItem, SaveLoadDto saveLoadDto)
        {
            // A name stored in the file wins; the repository name only fills an empty one.
            if (string.IsNullOrEmpty(sceneEntity.Name))
                sceneEntity.Name = repositoryItem.Name;

            sceneEntity.RepositoryItemId = repositoryItem.Id.ToString();

            // Lamps and motion sensors take extra data from the matching repository subtype; other
            // entities only get the name and the repository id.
            if (sceneEntity is LCLamp lCLamp)
            {
                SetLampPropertiesFromRepository(lCLamp, repositoryItem as RepositoryLamp, saveLoadDto);
            }
            else if (sceneEntity is LCMotionSensor lCSensor)
            {
                SetMotionSensorPropertiesFromRepository(lCSensor, repositoryItem as RepositoryMotionSensor);
            }
        }

        public void ClearCache()
        {
            // Emptying both caches makes the next lamp load rebuild its descriptor and recompute
            // its light direction.
            _lampDescriptorsCache.Clear();
            _lightDirectionCache.Clear();
        }

        private void SetMotionSensorPropertiesFromRepository(LCMotionSensor lCSensor, RepositoryMotionSensor repositorySensor)
        {
            lCSensor.AzimuthAngle = repositorySensor.AzimuthAngle;
            lCSensor.PolarAngle1 = repositorySensor.PolarAngle1;
            lCSensor.PolarAngle2 = repositorySensor.PolarAngle2;
            lCSensor.ZoneOrientation = repositorySensor.ZoneOrientation.ToVector3();
            lCSensor.ZoneSize = repositorySensor.ZoneSize.ToVector3();
        }

        private void SetLampPropertiesFromRepository(LCLamp lamp, RepositoryLamp repositoryLamp, SaveLoadDto saveLoadDto)
        {
            LCLampDescriptor lampDescriptor;
            // A cached descriptor is reused as is, so changes to the repository lamp after its
            // first load are not picked up until ClearCache.
            if (_lampDescriptorsCache.ContainsKey(repositoryLamp.Id.ToString()))
            {
                lampDescriptor = _lampDescriptorsCache[repositoryLamp.Id.ToString()];
            }
            else
            {
                lampDescriptor = new LCLampDescriptor();

                lampDescriptor.Vendor = new Entities.Drawable.LampData.Vendor
                {
                    ProducerCode = repositoryLamp.ManufactureName,
                    Series = repositoryLamp.Series,
                    LampName = repositoryLamp.Name
                };

                lampDescriptor.LampApplication = new Entities.Drawable.LampData.LampApplication
                {
                    LampApplicationType = repositoryLamp.ApplicationType,
                    LampKinds = repositoryLamp.LampKind,
                    MountingType = repositoryLamp.MountingType
                };

                lampDescriptor.Optical = new Entities.Drawable.LampData.Optical
                {
                    EmissionType = repositoryLamp.EmissionType,
                    LightSurface = repositoryLamp.LightSurface,
                    GlassType = repositoryLamp.GlassType,

                    LightFlux = repositoryLamp.LightFlux,
                    Angle1 = repositoryLamp.Angle1,
                    Angle2 = repositoryLamp.Angle2,
                };

                lampDescriptor.Electric = new Entities.Drawable.LampData.Electric
                {
                    Vmax = (int)repositoryLamp.Vmax,
                    Vmin = (int)repositoryLamp.Vmin,
                    VoltageType = repositoryLamp.VoltageType,
                    Watt = repositoryLamp.Power,
                    ControlType = repositoryLamp.ControlType,
                    IngressProtection = repositoryLamp.IPType
                };

                lampDescriptor.AddressMapInfo = new Entities.Drawable.LampData.AddressMapInfo()
                {
                    LogicalPixelsCount = repositoryLamp.PixelCount
                };

                lampDescriptor.ParseColorSets(repositoryLamp.Colors);

                lampDescriptor.PhysicalParams = new Entities.Drawable.LampData.PhysicalParams
                {
                    LampShape = repositoryLamp.Shape,
                    Length = repositoryLamp.Length,
                    Width = repositoryLamp.Width,
                    Height = repositoryLamp.Height,
                    Weight = repositoryLamp.Weight
                };

                lock (Lock)
                {
                    _lampDescriptorsCache[repositoryLamp.Id.ToString()] = lampDescriptor;
                }
            }

            // Descriptor and images are set before the mesh lookup, so they are present even when
            // no luminary mesh is found.
            lamp.LampDescriptor = lampDescriptor;
            lamp.LampImages = repositoryLamp.Images;

            var lampResourceLocatorIds = lamp.GetAllMeshIds();
            // The luminary is the first geometry named lc_lightmesh, compared case-insensitively,
            // whose id belongs to this lamp's meshes. Without one, pixel offsets, light direction
            // and light source shift are left untouched.
            var luminaryMesh = saveLoadDto.Geometry.FirstOrDefault(x => x.Name.Equals("lc_lightmesh", StringComparison.InvariantCultureIgnoreCase) && lampResourceLocatorIds.Contains(x.Id));

            if (luminaryMesh == null)
                return;

            var luminary = lamp.FindChildByResourceLocatorId(luminaryMesh.Id);
            lamp.CalculatePixelOffsets();

            // The direction is computed from the luminary's global transforms, while the shift
            // uses its selection transforms.
            CalculateLightDirection(lamp, lampDescriptor, luminaryMesh, luminary.GetGlobalTransforms(), repositoryLamp.IesOrientation);
            var lumTransforms = luminary.GetSelectionTransforms();
            CalculateLightSourceShift(lamp, lumTransforms);
        }

        /// <summary>
        /// Gets the luminary's offset from the lamp origin in the lamp's own frame by rotating the
        /// world-space difference by the inverse of the lamp orientation. For example, an unrotated
        /// lamp at (1, 0, 0) with its luminary at (1, 2, 0) gets a shift of (0, 2, 0).
        /// </summary>
        private static void CalculateLightSourceShift(LCLamp lamp, Transforms lumTransforms)
        {
            var currentTransforms = lamp.GetGlobalTransforms();

            var pos = lumTransforms.Position;

            var modelPos = currentTransforms.Position;

            var dif = pos - modelPos;

            dif = Vector3.Transform(dif, LCMath.Inverse(Matrix4x4.CreateFromQuaternion(currentTransforms.Orientation)));
            lamp.LightSourceShift = dif;
        }

        /// <summary>
        /// Sets the luminary's primary light direction in the lamp's local frame, from the averaged
        /// mesh normals rotated by the IES orientation given in degrees.
        /// </summary>
        private void CalculateLightDirection(LCLamp lamp, LCLampDescriptor lampDescriptor, LCMesh luminaryMesh, Transforms lumTransforms, float iesOrientation)
        {
            // Side-emitting lamps always point along +Y and neither read nor fill the direction
            // cache.
            if (lampDescriptor.Optical.LightSurface == CommonEntities.Enums.LampData.LightSurfaces.Side)
            {
                lamp.Luminary.Geometry.PrimaryDirection = new Vector3(0, 1, 0);
                return;
            }


            Vector3 primaryNormal;

            // A mesh id already in the cache reuses the direction computed for the first lamp with
            // that mesh, whatever this lamp's transforms are.
            if (!_lightDirectionCache.TryGetValue(luminaryMesh.Id, out primaryNormal))
            {
                // Only the first level of detail supplies the normals.
                var meshLod = luminaryMesh.Lods.FirstOrDefault();

                var transforms = new List<Vector3>();
                // Normals are transformed by the inverse transpose of the luminary's matrix so
                // they stay perpendicular to the surface under non-uniform scale. Each one is then
                // rotated from world space into the lamp's frame by the inverse of the lamp
                // orientation.
                var mat = Matrix4x4.Transpose(LCMath.Inverse(lumTransforms.GetMatrix()));
                foreach (var item in meshLod.Normals)
                {
                    var newNorm = Vector3.Normalize(Vector3.TransformNormal(item, mat));
                    newNorm = Vector3.Transform(newNorm, LCMath.Inverse(Matrix4x4.CreateFromQuaternion(lamp.GetGlobalTransforms().Orientation)));
                    transforms.Add(newNorm);
                }

                primaryNormal = Vector3.Normalize(transforms.Average());
                _lightDirectionCache[luminaryMesh.Id] = primaryNormal;
            }

            // Ось, вокруг которой будем вращать нормаль
            Vector3 axis = Vector3.UnitY;
            // Rotating about Y would leave a normal lying along plus or minus Y unchanged, so X is
            // used as the axis in that case.
            if (LCMath.NearEqual(primaryNormal, Vector3.UnitY) || LCMath.NearEqual(primaryNormal, -Vector3.UnitY))
            {
                axis = Vector3.UnitX;
            }

            // Вычисляем кватернион вращения
            var quatRot = Quaternion.CreateFromAxisAngle(axis, LCMath.ToRadians(iesOrientation));

            primaryNormal = Vector3.TransformNormal(primaryNormal, LCMath.ToMatrix4X4(quatRot));

            // Each component is rounded to four decimals; for example, 0.70710677 becomes 0.7071
            // and 0.00000001 becomes 0.
            primaryNormal = new Vector3(
                (float)Math.Round(primaryNormal.X, 4),
                (float)Math.Round(primaryNormal.Y, 4),
                (float)Math.Round(primaryNormal.Z, 4)
            );

            lamp.Luminary.Geometry.PrimaryDirection = primaryNormal;
        }
    }
}
