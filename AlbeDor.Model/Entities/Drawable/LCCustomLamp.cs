/*
 * Defines a custom lamp preset with default red, green and blue colors, one logical pixel and a
 * clear direct-view optic. Constructors apply these defaults first; the full constructor then
 * restores saved fields and replaces the optic with one using the given light surface. Load flags
 * childless lamps that carry resource data as luminary surfaces. Clone copies the preset's fields,
 * including a separate copy of LampImages, onto a new instance and then clones resource data and
 * children into it.
 */
using System.Linq;
using System.Numerics;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Color;
using AlbeDor.CommonEntities.Drawable;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Enums.LampData;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Mathematics;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable.LampData;

namespace AlbeDor.Model.Entities.Drawable;

public class LCCustomLamp : LCLamp
{
    public LCCustomLamp()
    {
        InitDefaultData();
    }

    public LCCustomLamp(LCSceneEntity baseObject) : base(baseObject)
    {
        InitDefaultData();
    }

    /// <summary>
    /// this() runs InitDefaultData first; LightColor is assigned after the descriptor exists, so
    /// the saved color wins over the one derived from the default colors.
    /// </summary>
    public LCCustomLamp(
        int id, 
        string name,
        int parentId,
        float brightness,
        bool isAlwaysFixed,
        bool isFixed,
        bool isLightOn,
        bool isLocked,
        bool isVisible,
        Vector3 userScale,
        Transforms transforms,
        Pivot pivot,
        CompositeColor lightColor,
        MeasureUnits measurementUnits, 
        Vector3 primaryDirection,
        int[] resInstanceIds,
        int[] resMeshIds,
        int[] resMaterialIds,
        string iesRelativeFilePath,
        LightSurfaces lightSurface,
        Vector3 lightSourceShift,
        Vector3 boundsMin, 
        Vector3 boundsMax) : this()
    {
        Id = id;
        Name = name;

        SaveParentId = parentId;

        Brightness = brightness;
        IsAlwaysFixed = isAlwaysFixed;
        IsFixed = isFixed;
        IsLightOn = isLightOn;
        IsLocked = isLocked;
        IsVisible = isVisible;
        UserScale = userScale;
        Position = transforms.Position;
        Orientation = transforms.Orientation;
        OriginalScale = transforms.Scale;
        PivotPoint = pivot;
        LightColor = lightColor;
        MeasurementUnits = measurementUnits;
        Luminary.Geometry.PrimaryDirection = primaryDirection;
        _resourceInstanceIds = resInstanceIds;
        _resourceLocatorIds = resMeshIds;
        _resourceMaterialIds = resMaterialIds;
        IesRelativeFilePath = iesRelativeFilePath;
        Bounds = new BoundingBox(boundsMin, boundsMax);

        // Only the light surface comes from the arguments; glass type and emission type stay at
        // Clear and DirectView.
        LampDescriptor.Optical = new Optical
        {
            GlassType = GlassTypes.Clear,
            LightSurface = lightSurface,
            EmissionType = EmissionTypes.DirectView
        };
        
        LightSourceShift = lightSourceShift;
    }

    public override void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
    {
      base.Load(primitives, indexInPrimitives, projectFolderPath);
      // A leaf entity with resource data is treated as the lamp's luminary surface.
      if (!Children.Any() && ResourceDataList.Any())
      {
        IsLuminarySurface = true;
      }
    }

    /// <summary>
    /// Setting LampDescriptor here recalculates LightColor from these three colors.
    /// </summary>
    private void InitDefaultData()
    {
        IsAlwaysFixed = false;
        LampDescriptor = new LCLampDescriptor
        {
            AddressMapInfo =
            {
                LogicalPixelsCount = 1,
            },
            Colors =
            {
                new LampColor("R_650"),
                new LampColor("G_525"),
                new LampColor("B_460")
            },
            Optical = new Optical
            {
                GlassType = GlassTypes.Clear,
                LightSurface = LightSurfaces.Emitter,
                EmissionType = EmissionTypes.DirectView
            }
        };
    }

    /// <summary>
    /// Luminary and LampDescriptor are shared with the source, while LampImages gets a new list;
    /// children are cloned with calculateScale false and PixelsOffsets gets its own array.
    /// </summary>
    public override LCSceneObject Clone(LCSceneObject parent, bool calculateScale = true)
    {
        var lumSurf = new LCCustomLamp
        {
            DrawingDataId = DrawingDataId,
            Brightness = Brightness,
            Luminary = Luminary,
            LightSourceShift = LightSourceShift,
            RepositoryItemId = RepositoryItemId,
            LampDataFolderPath = LampDataFolderPath,
            IesRelativeFilePath = IesRelativeFilePath,
            LampDescriptor = LampDescriptor,
            IsAlwaysFixed = IsAlwaysFixed,
            CastShadows = CastShadows,
            IsLuminarySurface = IsLuminarySurface,
            LampImages = LampImages.ToList(),
            LightColor = LightColor,
            IsLightOn = IsLightOn
        };
      
        BaseClone(parent, lumSurf, calculateScale);

        foreach (var res in ResourceDataList)
        {
            var resDataCopy = res.Clone();
            lumSurf.AddResourceData(resDataCopy);
        }

        foreach (var child in Children)
        {
            lumSurf.AddChild(child.Clone(lumSurf, false) as LCSceneEntity);
        }

        lumSurf.PixelsOffsets = PixelsOffsets.ToArray();
        lumSurf.PixelStep = PixelStep;
        lumSurf.PixelSize = PixelSize;

        return lumSurf;
    }

    /// <summary>
    /// Returns Reflector when any one dimension, times three, is strictly smaller than both others,
    /// that is, the box is thin along that axis; otherwise Emitter. Example: (1, 4, 5) gives 3 &lt;
    /// 4 and 3 &lt; 5, so Reflector; (2, 5, 5) gives 6, not below 5, so Emitter; (1, 3, 3) gives 3,
    /// not below 3, so Emitter.
    /// </summary>
    private LightSurfaces GetLightSurfaceTypeBySize(Vector3 size)
    {
        if (size.X * 3 < size.Y && size.X * 3 < size.Z)
        {
            return LightSurfaces.Reflector;
        }
        else if (size.Y * 3 < size.X && size.Y * 3 < size.Z)
        {
            return LightSurfaces.Reflector;
        }
        else if (size.Z * 3 < size.X && size.Z * 3 < size.Y)
        {
            return LightSurfaces.Reflector;
        }
        return LightSurfaces.Emitter;
    }
}
