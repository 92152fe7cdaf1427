/*
 * Static conversions from model entities to render-side structures: nodes, light sources and
 * per-mesh instance data. It also holds unit factors, a weekday mapping, a lock-based pick test, a
 * type lookup and content hashing. The converters read transforms and descriptor data from the
 * entities and build new objects on each call, and the class holds no state between calls.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Enums;
using NewInstanceData = AlbeDor.CommonEntities.Cache.NewInstanceData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using AlbeDor.Model.Base;
using MeasureUnits = AlbeDor.CommonEntities.Enums.MeasureUnits;
using AlbeDor.CommonEntities.Enums;


namespace AlbeDor.Model
{
    public static class Helper
    {
        /// <summary>
        /// Factor that turns a length in the key unit into meters. For example, 250 Millimeters ×
        /// 0.001 = 0.25 m and 3 Feet × 0.3048 = 0.9144 m.
        /// </summary>
        public static readonly Dictionary<MeasureUnits, double> UnitsToDouble = new Dictionary<MeasureUnits, double>
        {
            { CommonEntities.Enums.MeasureUnits.Meters, 1},
            { CommonEntities.Enums.MeasureUnits.Millimeters, 0.001},
            { CommonEntities.Enums.MeasureUnits.Centimeters, 0.01},

            {CommonEntities.Enums.MeasureUnits.Kilometers, 1000},
            { CommonEntities.Enums.MeasureUnits.Feet, 0.3048 },
            { CommonEntities.Enums.MeasureUnits.Inches, 0.0254 },
        };

        public static List<Node> ToNodes(IEnumerable<LCBaseCluster> clusters)
        {
            var nodes = new List<Node>();
            foreach (var cluster in clusters)
            {
                // Uses each cluster's own transforms, not global ones.
                nodes.Add(new Node(cluster.Id, cluster.GetTransforms()));
            }

            return nodes;
        }

        /// <summary>
        /// The result keeps the order of lamps, with capacity preset to their count.
        /// </summary>
        public static List<LightSource> ToLightSources(List<LCLamp> lamps)
        {
            var result = new List<LightSource>(lamps.Count);
            foreach (var lamp in lamps)
            {
                var sceneObject = ToLightSource(lamp);
                result.Add(sceneObject);
            }
            return result;
        }

        /// <summary>
        /// Builds the light source from lamp, descriptor and luminary data, then overwrites
        /// Transform and ParentId. A lamp under a cluster gets transforms global up to that cluster
        /// and the cluster's Id as parent; any other lamp gets fully global transforms and parent
        /// 0.
        /// </summary>
        public static LightSource ToLightSource(LCLamp lamp)
        {
            var logicalPixelsCount = lamp.LampDescriptor.AddressMapInfo.LogicalPixelsCount;
            var sceneObject = new LightSource(lamp.Name, lamp.IesFileFullPath, lamp.Id, lamp.ParentId, lamp.DrawingDataId,
                lamp.GetTransforms(), lamp.IesTexture, lamp.LightSourceShift,
                0, 90, lamp.ColorId, logicalPixelsCount,
                lamp.Luminary.Geometry.PrimaryDirection, 
                lamp.LampDescriptor.Optical.EmissionType, 
                lamp.LampDescriptor.Optical.LightSurface,
                lamp.LampDescriptor.Optical.GlassType, 
                lamp.LuminaryBounds,
                lamp.Luminary.Photometry.BoundingBox,
                lamp.MaxInfluenceSphereRadius, lamp.Luminary.LightFlux, lamp.CastShadows,
                lamp.GetLuminarySurfaceInstanceIds().ToArray());
            sceneObject.Visible = lamp.IsVisible;
            // Picks the first cluster in the order GetAllParents yields; non-cluster parents are
            // skipped.
            var lcCurve = lamp.GetAllParents().OfType<LCBaseCluster>().FirstOrDefault();
            if (lcCurve == null)
            {
                sceneObject.Transform = lamp.GetGlobalTransforms(null);
                sceneObject.ParentId = 0;
            }
            else
            {
                sceneObject.Transform = lamp.GetGlobalTransforms(lcCurve);
                sceneObject.ParentId = lcCurve.Id;
            }
            return sceneObject;
        }

        /// <summary>
        /// Groups instance data by MeshId so all instances of one mesh share one list. A null
        /// input, or entities with no resource data, produce no entries. For example, one entity
        /// with two resources on mesh 7 and another with one on mesh 3 gives {7: two items, 3: one
        /// item}.
        /// </summary>
        public static Dictionary<int, List<NewInstanceData>> ToInstanceDatas(IEnumerable<LCSceneEntity> objs)
        {
            if (objs == null)
                return new Dictionary<int, List<NewInstanceData>>();

            var instanceDatas = new Dictionary<int, List<NewInstanceData>>();
            foreach (var obj in objs)
            {
                if (obj.ResourceDataList.Count > 0)
                {
                    // The global matrix and orientation are computed once per entity and shared by
                    // all of its resources.
                    var transforms = obj.GetGlobalTransforms(null);
                    var matrix =  transforms.GetMatrix();
                    var orientation = transforms.Orientation;
                    foreach (var resourceData in obj.ResourceDataList)
                    {
                        var data = new NewInstanceData(resourceData.InstanceId, matrix, orientation, obj.GetBoundingBox(), resourceData.MeshId, resourceData.MaterialId,
                            obj.IsVisible, true, obj.Illuminable, false, false, false);
                        if (instanceDatas.TryGetValue(resourceData.MeshId, out var values))
                        {
                            values.Add(data);
                            continue;
                        }
                        instanceDatas.Add(resourceData.MeshId, new List<NewInstanceData> { data });

                    }
                }
            }
            return instanceDatas;
        }

        #region DayOfWeek

        /// <summary>
        /// Each of the seven System.DayOfWeek values maps by name. The Monday start value is
        /// returned only for values outside that enum's defined range.
        /// </summary>
        public static WeekDays Convert(this System.DayOfWeek dayOfWeek)
        {
            var weekDay = WeekDays.Monday;
            switch (dayOfWeek)
            {
                case System.DayOfWeek.Sunday:
                    weekDay = WeekDays.Sunday;
                    break;
                case System.DayOfWeek.Monday:
                    weekDay = WeekDays.Monday;
                    break;
                case System.DayOfWeek.Tuesday:
                    weekDay = WeekDays.Tuesday;
                    break;
                case System.DayOfWeek.Wednesday:
                    weekDay = WeekDays.Wednesday;
                    break;
                case System.DayOfWeek.Thursday:
                    weekDay = WeekDays.Thursday;
                    break;
                case System.DayOfWeek.Friday:
                    weekDay = WeekDays.Friday;
                    break;
                case System.DayOfWeek.Saturday:
                    weekDay = WeekDays.Saturday;
                    break;
            }

            return weekDay;
        }

        #endregion DayOfWeek

        #region Property pick

        /// <summary>
        /// Объект передан для отображения, однако сам он недоступен для выборки.
        /// Нужно отыскать ближайший по иерархии родительский объект с установленным значением IsLockFeatureEnabled.
        /// </summary>
        /// <returns></returns>
        private static bool IsPickable(LCSceneEntity sceneEntity)
        {
            var rootEntity = sceneEntity;

            // Walks up while the parent is a scene entity and stops at the first one with the lock
            // feature enabled. If none has it, rootEntity stays the starting entity with the
            // feature off and the result is false. Otherwise the result is true only when that
            // entity is not locked.
            if (!rootEntity.IsLockFeatureEnabled)
            {
                var parent = rootEntity;
                while (parent.Parent is LCSceneEntity)
                {
                    parent = (LCSceneEntity)parent.Parent;

                    if (parent.IsLockFeatureEnabled)
                    {
                        rootEntity = parent;
                        break;
                    }
                }
            }

            return !rootEntity.IsLocked && rootEntity.IsLockFeatureEnabled;
        }
        #endregion Property pick

        #region Types and hashes

        /// <summary>
        /// The classes of baseType's assembly that objects can have and that are baseType or derive
        /// from it, e.g. for LCLamp: LCLamp, LCCustomLamp, LCCustomDirectViewLamp.
        /// </summary>
        public static IEnumerable<Type> GetDerivedTypes(Type baseType)
        {
            // Scans only baseType's own assembly, and baseType itself is included when it is a
            // concrete class. GetTypes throws ReflectionTypeLoadException if some type in that
            // assembly cannot be loaded.
            return baseType.Assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && baseType.IsAssignableFrom(t));
        }

        /// <summary>
        /// Hash of a content (the first four bytes of its SHA-256), so equal contents give equal
        /// values.
        /// </summary>
        public static int ComputeHash(byte[] data)
        {
            // BitConverter reads the four bytes in the machine's byte order, so the same content
            // gives different ints on little- and big-endian machines. With only 32 bits,
            // different contents can also give equal values.
            return BitConverter.ToInt32(System.Security.Cryptography.SHA256.HashData(data), 0);
        }

        #endregion Types and hashes
    }
}
