/*
 * Defines a direct-view lamp preset whose light flux can be changed and observed through
 * FluxChanged. Every constructor first applies the defaults: one logical pixel, red, green and
 * blue lamp colors, clear glass with an emitter surface, a flux of 47.5 and brightness 1. The full
 * constructor then overrides these from saved values, and Load marks childless lamps as luminary
 * surfaces and recalculates pixel offsets. Clone copies this preset's fields onto a fresh instance
 * before the shared base cloning.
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
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable.LampData;
using AlbeDor.Mathematics;

namespace AlbeDor.Model.Entities.Drawable;

public class LCCustomDirectViewLamp : LCLamp
{
    public event EventHandler FluxChanged;

    /// <summary>
    /// Assigning LampDescriptor here also resets LightColor from the three default colors, so any
    /// other color must be set after this runs.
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
        // Replaces the LumDescriptor created by the base constructor; Flux reads and writes this
        // object's LightFlux.
        Luminary = new LumDescriptor { LightFlux = 47.5f };
        Brightness = 1f;
    }
    
    public LCCustomDirectViewLamp()
    {
        InitDefaultData();
    }

    public LCCustomDirectViewLamp(LCSceneEntity sceneEntity) : base(sceneEntity)
    {
        InitDefaultData();
    }
    
    /// <summary>
    /// this() applies the defaults first; LightColor is assigned after them so the
    /// descriptor-derived color does not replace it, and the colors string is parsed into the
    /// default descriptor by ParseColorSets.
    /// </summary>
    public LCCustomDirectViewLamp(
        int id, 
        string name,
        int parentId,
        float brightness,
        float flux,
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
        Vector3 boundsMin,
        Vector3 boundsMax,
        string colors,
        int[] resInstanceIds,
        int[] resMeshesIds,
        int[] resMaterialIds
    ) : this()
    {
        Id = id;
        Name = name;

        SaveParentId = parentId;

        Brightness = brightness;
        Flux = flux;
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
      _resourceLocatorIds = resMeshesIds;
      _resourceMaterialIds = resMaterialIds;
      LampDescriptor.ParseColorSets(colors);
      Bounds = new BoundingBox(boundsMin, boundsMax);

    }

    [SaveLoad]
    public float Flux
    {
        get => Luminary.LightFlux;
        set
        {
            // Changes within 1e-6 of the current flux are ignored and raise no event; otherwise
            // Luminary is updated and FluxChanged is raised.
            if (MathF.Abs(Luminary.LightFlux - value) <= 1e-6f) return;
            Luminary.LightFlux = value;
            FluxChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    
    /// <summary>
    /// The clone receives the same Luminary object as the source, so the later Flux assignment
    /// finds no difference and raises no event; LampDescriptor is assigned before LightColor so the
    /// copied color survives.
    /// </summary>
    public override LCSceneObject Clone(LCSceneObject parent, bool calculateScale = true)
    {
        var lumSurf = new LCCustomDirectViewLamp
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
            Flux = Flux,
            IsLuminarySurface = IsLuminarySurface,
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

    public override void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
    {
      base.Load(primitives, indexInPrimitives, projectFolderPath);
      // A lamp with resource data and no children is flagged as its own luminary surface; pixel
      // offsets are then rebuilt from the loaded descriptor's pixel count, which changes nothing
      // when that count is one or less.
      if (!Children.Any() && ResourceDataList.Any())
      {
        IsLuminarySurface = true;
      }

      CalculatePixelOffsets();
    }
}
