/*
 * Builds a custom lamp from an embedded FBX model and hands it to the scene for placement. Execute
 * gets the model from GetLampGeometry, wraps its first scene entity with GetCustomLamp and
 * optionally copies an IES file into the project. It then derives child scale from the luminary
 * dimensions and lets CalculateLightDirection set direction and shift before registering and
 * adding the lamp. The mesh named lc_lightmesh links the steps: GetLampGeometry marks it as
 * luminous, and CalculateLightDirection reads its normals.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Enums.LampData;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.Mathematics;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Drawable.LampData;
using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Utils;
using AlbeDor.UI.ResourcesEmbedded;
using JetBrains.Annotations;
using AlbeDor.ViewModel.Base;
using System.Linq;
using System.Numerics;

namespace AlbeDor.ViewModel.Commands;

using Rooms = AlbeDor.Model.Rooms.Rooms;

public class ReplaceToCustomLampCmd : CustomCommand
{                                 
  private readonly SceneManager _logicalTree;
  private readonly ISaveLoadSceneObject _saveLoadSceneObject;
  private readonly IImportSceneObject _sceneObjectImporter;
  private readonly IProjectManager _projectManager;
  private readonly IRoomManager _roomManager;

  public ReplaceToCustomLampCmd(SceneManager logicalTree, 
                                ISaveLoadSceneObject saveLoadSceneObject, 
                                IImportSceneObject sceneObjectImporter,
                                IRoomManager roomManager,
                                IProjectManager projectManager)
  {
    _logicalTree = logicalTree;
    _saveLoadSceneObject = saveLoadSceneObject;
    _sceneObjectImporter = sceneObjectImporter;
    _projectManager = projectManager;
    _roomManager = roomManager;

    // Enabled only in the scene room; unlike the replace commands, it needs no selection.
    Predicate = (_) => roomManager.CurrentRoomType == Rooms.Scene;
  }

  public override void Execute(object parameter)
  {
    var lampGeometry = GetLampGeometry();
    var lampSceneEntity = lampGeometry.SaveLoadObjects.OfType<LCSceneEntity>().FirstOrDefault();
    if (lampSceneEntity is null)
      return;

    var lamp = GetCustomLamp(lampSceneEntity);
    // The IES file is applied only when the parameter is a string path; any other parameter skips
    // the copy.
    if (parameter is string filePath)
    {
      var projectFolderPath = _projectManager.GetProjectPath();
      ChangeIesFile(lamp, filePath, projectFolderPath);
    }

    var length = lamp.Luminary.Geometry.Length;
    var height = lamp.Luminary.Geometry.Height;
    var width = lamp.Luminary.Geometry.Width;
    // A zero dimension falls back to 0.1 so no scale axis collapses to zero; width 0, height 2 and
    // length 3 give scale (0.1, 2, 3).
    if (LCMath.IsZero(length))
      length = 0.1f;
    if (LCMath.IsZero(height))
      height = 0.1f;
    if (LCMath.IsZero(width))
      width = 0.1f;
    // The luminary's width maps to X, height to Y and length to Z.
    Vector3 scale = new Vector3(width, height, length);
    lamp.Children.ForEach((LCSceneEntity x) => { x.OriginalScale = scale; });

    CalculateLightDirection(lamp, lampGeometry.Geometry);
    // Wide, short luminaries get a clear direct-view optical. Width 5 with length 2 qualifies
    // since 5 > 4, while width 3 with length 2 does not. The test reads the raw dimensions, not
    // the 0.1 fallbacks.
    if (lamp.Luminary.Geometry.Width > lamp.Luminary.Geometry.Length * 2f)
    {
      Optical optical = new Optical
      {
        GlassType = CommonEntities.Enums.GlassTypes.Clear,
        LightSurface = LightSurfaces.UnderObjectOnly,
        EmissionType = EmissionTypes.DirectView
      };
      lamp.LampDescriptor.Optical = optical;
    }

    // Registration comes before AddObjects, and ObjectToAdd is set last, once the lamp is in the
    // scene manager.
    _logicalTree.RegisterObject(lamp);

    HistoryCommandBuilder.Current.ClearSelection();
    HistoryCommandBuilder.Current.ChangeManipulationType(CommonEntities.Enums.ManipulationTypes.Rotate, 
                                                         _roomManager.CurrentRoom.ModeAnalyzer,
                                                         _roomManager.CurrentRoom.RoomState);
    _logicalTree.AddObjects(new[] { lamp });
    _logicalTree.ObjectToAdd = lamp;
  }

  private LCCustomLamp GetCustomLamp(LCSceneEntity lampSceneEntity)
  {
    var lampTransforms = lampSceneEntity.GetGlobalTransforms();

    // The lamp's pivot takes the entity's global position and orientation, its scale goes to
    // OriginalScale, and UserScale is reset to one.
    var customLamp = new LCCustomLamp(lampSceneEntity)
    {
      PivotPoint = 
      {
        Position = lampTransforms.Position,
        Orientation = lampTransforms.Orientation
      },
      OriginalScale = lampTransforms.Scale,
      UserScale = Vector3.One
    };

    customLamp.Children.ForEach(x => { x.Parent = customLamp; });

    return customLamp;
  }

  private void ChangeIesFile(LCCustomLamp lamp, string filePath, string projectFolderPath)
  {
    // A path with no file-name part, such as one ending in a separator, is ignored.
    string? fileName = Path.GetFileName(filePath);
    if (string.IsNullOrEmpty(fileName))
      return;
    string path = Path.Combine(LCFileManager.GetLampPhotometryFolderPath(projectFolderPath), "CustomLamp");

    LCFileManager.CopyFile(filePath, path);
    // The absolute path assumes the copy keeps the source file name inside the CustomLamp
    // photometry folder. The lamp stores that path relative to the project's resource folder,
    // together with the project folder path.
    string absoluteFilePath = Path.Combine(path, fileName);
    string relativeFilePath = LCFileManager.MakeRelativePath(LCFileManager.GetResourceFolderPath(projectFolderPath), absoluteFilePath);
    lamp.IesRelativeFilePath = relativeFilePath;
    lamp.LampDataFolderPath = projectFolderPath;

    // Lamp data is loaded only after both path properties are set on the lamp.
    _saveLoadSceneObject.LoadLampsData(new [] { lamp }, projectFolderPath);
  }

  private void CalculateLightDirection(LCCustomLamp customLamp, List<LCMesh> meshes)
  {
    var pDirection = Vector3.UnitY;
    var shift = Vector3.Zero;
    var resourceDataList = customLamp.GetAllChildren<LCSceneEntity>();

    foreach (var so in resourceDataList)
    {
      foreach (var resData in so.ResourceDataList)
      {
        // Every resource data gets instance id 0, whether or not its mesh is the light mesh.
        resData.InstanceId = 0;
        var mesh = meshes.FirstOrDefault(x => x.Id == resData.MeshId);
        // Without a mesh named lc_lightmesh (case-insensitive), the direction stays UnitY and the
        // shift stays zero; if several match, the last one processed wins.
        if (mesh is not null && mesh.Name.Equals("lc_lightmesh", StringComparison.InvariantCultureIgnoreCase))
        {
          so.IsLuminarySurface = true;
          var lod = mesh.Lods.FirstOrDefault();
          if (lod is null)
            continue;

          var transforms = so.GetGlobalTransforms();
          transforms.Orientation = Quaternion.Negate(transforms.Orientation);
          var normals = new List<Vector3>();
          // Normals are moved into global space with the inverse-transpose of the entity's global
          // matrix, built after its orientation is negated. Each is then normalized and rotated by
          // a fixed quaternion before averaging.
          var matrix = Matrix4x4.Transpose(LCMath.Inverse(transforms.GetMatrix()));
          foreach (var normal in lod.Normals)
          {
            var n = Vector3.Normalize(Vector3.TransformNormal(normal, matrix));
            n = Vector3.Transform(n, new Quaternion(0, 0.7071f, 0, 0.7071f));
            normals.Add(n);
          }

          pDirection = Vector3.Normalize(LCMath.Average(normals));
          // The light source shift is the centre of the luminous entity's bounding box.
          shift = so.GetBoundingBox().GetCenter();
        }
      }
    }
    
    customLamp.CalculatePixelOffsets();
    customLamp.Luminary.Geometry.PrimaryDirection = pDirection;
    customLamp.LightSourceShift = shift;
  }

  private SaveLoadDto GetLampGeometry()
  {
    CommonEntities.Cache.LCModelData modelData;
    // The stream is disposed right after import; the null-forgiving operator assumes the embedded
    // resource exists.
    using (var stream = ResourceHelper.GetResource("custom_lamp.fbx")!)
    {
      modelData = _sceneObjectImporter.ImportStream(stream, ".fbx");
    }

    foreach (var mesh in modelData.Meshes)
    {
      // lc_lightmesh becomes a tile luminous surface; every other mesh becomes equipment housing
      // and keeps its current luminous subtype.
      if (mesh.Name.Equals("lc_lightmesh", StringComparison.InvariantCultureIgnoreCase))
        mesh.SetDescription(new CommonEntities.Cache.LCMeshDescription(CommonEntities.Enums.RenderType.LumSurface, CommonEntities.Enums.LumSurfaceSubType.Tile));
      else
        mesh.SetDescription(new CommonEntities.Cache.LCMeshDescription(CommonEntities.Enums.RenderType.EquipmentHousing, mesh.Description.LumSurfaceSubType));
    }
    _logicalTree.AddResources(modelData);

    var sceneEntity = LCSceneEntityHelper.GetInstance(modelData);
    sceneEntity.IsFixed = true;
    var objects = sceneEntity.GetAllLCObjects<LCSceneObject>().Cast<ISaveLoad>().ToList();

    return new SaveLoadDto()
    {
      SaveLoadObjects = objects,
      Geometry = modelData.Meshes,
      Materials = modelData.Materials
    };
  }
}
