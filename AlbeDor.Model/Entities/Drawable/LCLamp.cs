/*
 * Models a lamp scene entity: brightness, on/off state, light color, photometric and addressing
 * data, and per-pixel offsets for multi-pixel lamps. The setters of Brightness, IsLightOn and
 * AddressData raise change events, and setting LampDescriptor recomputes LightColor from its
 * colors, so the order in which these are assigned matters. LuminaryBounds and the luminary
 * surface instance ids are computed lazily from the child tree and cached. Clone builds a new
 * lamp, runs BaseClone, then clones resource data and children into it.
 */
using System.Numerics;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Color;
using AlbeDor.CommonEntities.Drawable;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable.LampData;
using AlbeDor.Mathematics;

namespace AlbeDor.Model.Entities.Drawable;

public class LCLamp : LCSceneEntity
{
    /// <summary>
    /// Brightness setter clamps into this inclusive range.
    /// </summary>
    private const float MinBrightness = 0f;    
    private const float MaxBrightness = 10f;

    /// <summary>
    /// Cache for LuminaryBounds; a zero-size box means not yet computed.
    /// </summary>
    private BoundingBox _luminaryBounds;
    private LCAddressLamp _addressData;
    private LCLampDescriptor _lampDescriptor;
    /// <summary>
    /// Filled by GetLuminarySurfaceInstanceIds and emptied by ResetLuminarySurfaceInstanceIds.
    /// </summary>
    private readonly List<int> _luminarySurfaceInstanceIds = [];

    public event EventHandler BrightnessChanged;
    public event Action IsLightOnChanged;
    public event Action LampAddressChanged;
    private float _brightness = 1f;
    private bool _isLightOn = true;
    
    [SaveLoad]
    public bool CastShadows { get; set; } = true;
    

    public CompositeColor LightColor { get; set; } = CompositeColor.Max;
    
    public List<string> LampImages { get; set; } = new ();

    /// <summary>
    /// Gives each lamp its own LumDescriptor and an empty offset array, so reading PixelsOffsets
    /// before CalculatePixelOffsets yields no elements rather than null.
    /// </summary>
    public LCLamp()
    {
        Luminary = new LumDescriptor();
        PixelsOffsets = [];
    }

    /// <summary>
    /// Copies scene properties from an existing entity and passes that entity's own child and
    /// resource data instances, not clones, to AddChild and AddResourceData.
    /// </summary>
    public LCLamp(LCSceneEntity baseObject)
    {
      Luminary = new LumDescriptor();
      PixelsOffsets = [];
      Id = baseObject.Id;
      Name = baseObject.Name;
      Parent = baseObject.Parent;
      Position = baseObject.Position;
      Orientation = baseObject.Orientation;
      UserScale = baseObject.UserScale;
      OriginalScale = baseObject.OriginalScale;
      PivotPoint = baseObject.PivotPoint;
      MeasurementUnits = baseObject.MeasurementUnits;
      Illuminable = baseObject.Illuminable;
      IsFixed = baseObject.IsFixed;
      IsLocked = baseObject.IsLocked;
      IsVisible = baseObject.IsVisible;
      Bounds = baseObject.Bounds;
      Category = baseObject.Category;
      
      foreach (var child in baseObject.Children)
      {
        AddChild(child);  
      }

      Dimension = baseObject.Dimension;
      Extrusion = baseObject.Extrusion;

      RepositoryItemId = baseObject.RepositoryItemId;
      foreach (var resourceData in baseObject.ResourceDataList)
      {
        AddResourceData(resourceData);
      }

      // A leaf entity that carries resource data is flagged as the luminary surface, which
      // LuminaryBounds and GetLuminarySurfaceInstanceIds then pick up.
      if (!Children.Any() && ResourceDataList.Any())
      {
        IsLuminarySurface = true;
      }
    }

    /// <summary>
    /// Restores saved state after this() creates the LumDescriptor; the parent is kept only as
    /// SaveParentId, and Bounds is built from the saved min and max corners.
    /// </summary>
    public LCLamp(
        int id, 
        string name,
        int parentId,
        float brightness,
        bool isAlwaysFixed,
        bool isFixed,
        bool isLightOn,
        bool isLocked,
        bool isVisible,
        float maxInfluence,
        bool castShadow,
        Vector3 userScale,
        Transforms transforms,
        Pivot pivot,
        CompositeColor lightColor,
        MeasureUnits measurementUnits, 
        int[] resInstanceIds,
        int[] resMeshesIds,
        int[] resMaterialIds,
        string iesRelativeFilePath,
        Vector3 boundsMin, 
        Vector3 boundsMax,
        string repositoryItemId) : this()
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
        MaxInfluenceSphereRadius = maxInfluence;
        CastShadows = castShadow;
        UserScale = userScale;
        Position = transforms.Position;
        Orientation = transforms.Orientation;
        OriginalScale = transforms.Scale;
        PivotPoint = pivot;
        LightColor = lightColor;
        MeasurementUnits = measurementUnits;
        _resourceInstanceIds = resInstanceIds;
        _resourceLocatorIds = resMeshesIds;
        _resourceMaterialIds = resMaterialIds;
        IesRelativeFilePath = iesRelativeFilePath;
        RepositoryItemId = repositoryItemId;
        Bounds = new BoundingBox(boundsMin, boundsMax);
    }
    
    [SaveLoad]
    public float Brightness
    { 
        get => _brightness;
        set
        {
            // Values within 1e-6 of the current brightness are ignored without an event; others
            // are clamped into [0, 10] before storing, so setting 12 stores 10 and raises
            // BrightnessChanged.
            if (Math.Abs(_brightness - value) <= 1e-6f) return;
            _brightness = LCMath.Clamped(value, MinBrightness, MaxBrightness);
            BrightnessChanged?.Invoke(this, EventArgs.Empty);
        }
    }
    public LCLampDescriptor LampDescriptor
    {
        get => _lampDescriptor;
        set
        {
            _lampDescriptor = value;
            // Overwrites LightColor with the color derived from the descriptor's Colors, so a
            // LightColor set earlier is lost; constructors and Clone assign LightColor after this.
            LightColor = CompositeColor.Max.GetLampColor(_lampDescriptor.Colors);
        }
    }

    /// <summary>
    /// Always reports true; assignments are discarded.
    /// </summary>
    [SaveLoad]
    public override bool IsAlwaysFixed { get => true;
        set { } }

    public LumDescriptor Luminary { get; set; }

    public float[] IesTexture
    {
      get
      {
        return Luminary.Photometry.Texture;
      }
    } 

    public BoundingBox LuminaryBounds
    {
        get
        {
            // A zero-size cache counts as not computed, so a lamp with no luminary part recomputes
            // on every read and keeps returning the empty box.
            if (_luminaryBounds.GetSize() != Vector3.Zero)
            {
                return _luminaryBounds;
            }

            // Uses the lamp itself when flagged, otherwise the first flagged descendant, whose
            // local bounds are mapped through its global transforms relative to this lamp.
            var luminaryPart = IsLuminarySurface 
                ? this 
                : this.GetAllChildren<LCSceneEntity>().FirstOrDefault(x => x.IsLuminarySurface);
            if (luminaryPart != null)
            {
                _luminaryBounds = luminaryPart.Bounds.GetInclusiveBox(luminaryPart.GetGlobalTransforms(this).GetMatrix());
            }

            return _luminaryBounds;
        }
    }
    public Vector3 LightSourceShift { get; set; }

    public string IesFileFullPath
    {
        get
        {
            // Both parts must be non-empty; otherwise an empty string is returned.
            if (!string.IsNullOrEmpty(LampDataFolderPath) && !string.IsNullOrEmpty(IesRelativeFilePath))
            {
                return Path.Combine(LampDataFolderPath, IesRelativeFilePath);
            }
            else
            {
                return string.Empty;
            }
        }
    }

    [SaveLoad] public string IesRelativeFilePath { get; set; }
    public string LampDataFolderPath { get; set; }

    public int ColorId { get; set; }
    
    public LCAddressLamp AddressData
    { 
        get => _addressData; 
        set
        {
            _addressData = value;
            // Raised on every assignment, even when the same object is assigned again.
            LampAddressChanged?.Invoke();
        }
    }
 
    /// <summary>
    /// Offsets of the logical pixel centres, symmetric about zero along the longest axis of the
    /// untransformed bounds; filled by CalculatePixelOffsets.
    /// </summary>
    public Vector3[] PixelsOffsets { get; protected set; }
    
    public Vector3 PixelStep { get; protected set; }
    
    public Vector3 PixelSize { get; protected set; }
    
    public void CalculatePixelOffsets()
    {
      var count = LampDescriptor.AddressMapInfo.LogicalPixelsCount;
      // Single-pixel lamps keep whatever offsets, step and size they already had.
      if (count <= 1)
      {
        return;
      }

      var size = GetNotTransformedBoundingBox().GetSize();

      Vector3 startPixelPosition;
      // The longest axis is split into count equal slices, with ties going to X, then Y. Example:
      // size (4, 1, 1) and count 4 give step (1, 0, 0), first offset x = 0.5 - 2 = -1.5, offsets
      // -1.5, -0.5, 0.5, 1.5 and pixel size (1, 1, 1).
      if (size.X >= size.Y && size.X >= size.Z)
      {
        PixelStep = new Vector3(size.X / count, 0f, 0f);
        startPixelPosition = new Vector3(
          PixelStep.X * 0.5f - size.X * 0.5f, 
          0f, 
          0f);
        
        PixelSize = new Vector3(PixelStep.X, size.Y, size.Z);
      }
      else if (size.Y >= size.X && size.Y >= size.Z)
      {
        PixelStep = new Vector3(0f, size.Y / count, 0f);
        startPixelPosition = new Vector3(
          0f, 
          PixelStep.Y * 0.5f - size.Y * 0.5f, 
          0f);
        PixelSize = new Vector3(size.X, PixelStep.Y, size.Z);
      }
      else
      {
        PixelStep = new Vector3(0f, 0f, size.Z / count);
        startPixelPosition = new Vector3(
          0f, 
          0f, 
          PixelStep.Z * 0.5f - size.Z * 0.5f);
        PixelSize = new Vector3(size.X, size.Y, PixelStep.Z);
      }

      PixelsOffsets = new Vector3[count];
      for (var i = 0; i < count; i++)
      {
        PixelsOffsets[i] = startPixelPosition + i * PixelStep;
      }
    }

    [SaveLoad]
    public bool IsLightOn
    {
        get => _isLightOn;
        set
        {
            if (_isLightOn == value) return;
            _isLightOn = value;
            IsLightOnChanged?.Invoke();
        }
    }
    
    [SaveLoad]
    public float MaxInfluenceSphereRadius { get; set; }

    /// <summary>
    /// Reading LuminaryBounds computes and caches it on the source if needed; _lampDescriptor is
    /// written to the field so LightColor is not recomputed, and the clone shares the source's
    /// Luminary and descriptor objects. Children are cloned with calculateScale false, resource
    /// data item by item, and PixelsOffsets gets its own array.
    /// </summary>
    public override LCSceneObject Clone(LCSceneObject parent, bool calculateScale = true)
    {
        var lumSurf = new LCLamp
        {
            DrawingDataId = DrawingDataId,
            Brightness = Brightness,
            Luminary = Luminary,
            LightSourceShift = LightSourceShift,
            RepositoryItemId = RepositoryItemId,
            LampDataFolderPath = LampDataFolderPath,
            IesRelativeFilePath = IesRelativeFilePath,
            _luminaryBounds = LuminaryBounds,
            _lampDescriptor = LampDescriptor,
            IsAlwaysFixed = IsAlwaysFixed,
            CastShadows = CastShadows,
            IsLuminarySurface = IsLuminarySurface,
            LampImages = LampImages.ToList(),
            LightColor = LightColor,
            IsLightOn = IsLightOn,
            MaxInfluenceSphereRadius = MaxInfluenceSphereRadius,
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
    /// Forces the next GetLuminarySurfaceInstanceIds call to rebuild from the current hierarchy.
    /// </summary>
    public void ResetLuminarySurfaceInstanceIds()
    {
      _luminarySurfaceInstanceIds.Clear();
    }
    
    /// <summary>
    /// Returns the cached list itself, not a copy. A non-empty cache is returned as is; an empty
    /// one is rebuilt from every LCSceneEntity returned by GetAllLCObjects, adding the instance ids
    /// of the resource data of each flagged luminary surface. If none are found the list stays
    /// empty and is rebuilt on each call.
    /// </summary>
    public IEnumerable<int> GetLuminarySurfaceInstanceIds()
    {
      if (_luminarySurfaceInstanceIds.Any())
      {
        return _luminarySurfaceInstanceIds;
      }

      _luminarySurfaceInstanceIds.Clear();
      var objects = this.GetAllLCObjects<LCSceneEntity>();
      foreach (var obj in objects)
      {
        if (obj.IsLuminarySurface)
        {
          _luminarySurfaceInstanceIds.AddRange(obj.ResourceDataList.Select(x => x.InstanceId));
        }
      }
      
      return _luminarySurfaceInstanceIds;
    }
    
    public override void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
    {
      base.Load(primitives, indexInPrimitives, projectFolderPath);
    }
}
