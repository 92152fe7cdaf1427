using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Core.Services.RepositoryManager.Manager;
using AlbeDor.Global;
using AlbeDor.Model.Entities;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services;
using AlbeDor.Model.Services.Repository;

namespace AlbeDor.Model.Utils;

/// <summary>
/// Writes and reads scene files: the project file (.lcdz) and the primitive data of catalogue
/// items. The objects go through the version-control manager into one file; meshes and materials
/// of the new format are kept beside it (Meshes folder), while the old format holds them in the
/// same file. Lamp photometry and images are kept in the project folder under the same relative
/// paths as in the catalogue.
/// </summary>
public class SaveLoadSceneObject : ISaveLoadSceneObject
{
    private const string RepositoryDataBaseFileName = "RepositoryDataBase.xml";

    private readonly IVersionControlManagerEx _versionControlManagerEx;
    private readonly ISaveLoadMeshService _saveLoadMeshService;
    private readonly ILuminaryConverter _luminaryConverter;
    private readonly RepositoryItemLoader _repositoryItemLoader;

    public SaveLoadSceneObject(IVersionControlManagerEx versionControlManagerEx, ISaveLoadMeshService saveLoadMeshService, ILuminaryConverter luminaryConverter)
    {
        _versionControlManagerEx = versionControlManagerEx;
        _saveLoadMeshService = saveLoadMeshService;
        _luminaryConverter = luminaryConverter;
        _repositoryItemLoader = new RepositoryItemLoader(this);
    }

    /// <summary>
    /// The folder of the file is the root of its resources. With a scene manager the file is a
    /// project: clusters are bound to it and lamps take their catalogue data from the project's
    /// catalogue (RepositoryDataBase.xml), written when the project was saved.
    /// </summary>
    public SaveLoadDto LoadSceneObject(string filePath, ISceneManager sceneManager, bool isNewProjectFormat, bool isZipFile, out bool withError)
    {
        var folderPath = Path.GetDirectoryName(filePath);
        var objects = LoadObjects(filePath, sceneManager, isZipFile, out withError);
        var entities = objects.OfType<LCSceneEntity>().ToList();

        var saveLoadDto = new SaveLoadDto();
        if (isNewProjectFormat)
        {
            var meshIds = entities.SelectMany(x => x.GetAllMeshIds()).Distinct().ToList();
            var materialIds = entities.SelectMany(x => x.GetAllMaterialIds()).Distinct().ToList();
            saveLoadDto.Geometry = _saveLoadMeshService.LoadMeshes(folderPath, meshIds, out bool meshErrors);
            saveLoadDto.Materials = _saveLoadMeshService.LoadMaterials(folderPath, out bool materialErrors, materialIds);
            withError |= meshErrors || materialErrors;
        }
        else
        {
            saveLoadDto.Geometry = objects.OfType<LCMesh>().ToList();
            saveLoadDto.Materials = objects.OfType<LCMaterial>().ToList();
        }
        // Resources and the saved forms of cluster instances are not scene objects.
        saveLoadDto.SaveLoadObjects = objects.Where(x => x is not (LCMesh or LCMeshLod or LCMaterial or LCTexture or LCSaveLoadInstanceItem)).ToList();

        var lamps = entities.OfType<LCLamp>().ToList();
        lamps.ForEach(x => x.LampDataFolderPath = folderPath);
        LoadLampsData(lamps, folderPath);

        if (sceneManager != null)
        {
            RestoreRepositoryProperties(entities, folderPath, saveLoadDto);
        }

        return saveLoadDto;
    }

    public void SaveSceneObject(ISaveLoad[] itemsToSave, string outputDataFolderPath, string fileName, bool zipFile)
    {
        _versionControlManagerEx.ConvertToVCAndSave(itemsToSave, outputDataFolderPath, Path.Combine(outputDataFolderPath, fileName), zipFile);
    }

    /// <summary>
    /// Only the meshes and materials the entities use are written.
    /// </summary>
    public void SaveResourceCache(LCSceneEntity[] sceneEntities, ResourceCache resourceCache, string outputDataFolderPath, bool autoSave)
    {
        var meshIds = sceneEntities.SelectMany(x => x.GetAllMeshIds()).Distinct().ToArray();
        var materialIds = sceneEntities.SelectMany(x => x.GetAllMaterialIds()).Distinct().ToArray();
        _saveLoadMeshService.SaveMeshes(meshIds.Length == 0 ? [] : resourceCache.GetMeshes(meshIds), outputDataFolderPath);
        _saveLoadMeshService.SaveMaterials(materialIds.Length == 0 ? [] : resourceCache.GetMaterials(materialIds), outputDataFolderPath);
        resourceCache.IsMeshesChanged = false;
        resourceCache.IsMaterialsChanged = false;
    }

    /// <summary>
    /// Copies each lamp's photometry file and images from where the lamp came from into the
    /// project folder, under the same relative paths, and points the lamp at the project.
    /// </summary>
    public void SaveLampsData(IEnumerable<LCLamp> lamps, string projectFolderPath)
    {
        foreach (var lamp in lamps)
        {
            if (!string.IsNullOrEmpty(lamp.LampDataFolderPath))
            {
                CopyLampFile(lamp.LampDataFolderPath, lamp.IesRelativeFilePath, projectFolderPath);
                foreach (var image in lamp.LampImages)
                {
                    CopyLampFile(lamp.LampDataFolderPath, image, projectFolderPath);
                }
            }
            lamp.LampDataFolderPath = projectFolderPath;
        }
    }

    /// <summary>
    /// Reads each lamp's photometry file; a lamp without a readable one keeps its luminary.
    /// </summary>
    public void LoadLampsData(IEnumerable<LCLamp> lamps, string projectFolderPath)
    {
        foreach (var lamp in lamps)
        {
            if (string.IsNullOrEmpty(lamp.IesRelativeFilePath))
            {
                continue;
            }
            var iesFilePath = Path.Combine(projectFolderPath, lamp.IesRelativeFilePath);
            if (File.Exists(iesFilePath) && _luminaryConverter.ImportFile(iesFilePath) is { } luminary)
            {
                lamp.Luminary = luminary;
            }
        }
    }

    #region Project

    public ProjectInfo LoadProjectInfo(string filePath, bool isNewProjectFormat, bool isProjectFile)
    {
        var objects = _versionControlManagerEx.LoadAndConvertFromVC(filePath, isProjectFile, out _);
        return objects.OfType<Project>().FirstOrDefault()?.ProjectInfo;
    }

    public SaveLoadDto LCSLoadProject(string filePath, ISceneManager sceneManager, bool isNewProjectFormat, bool isZipFile)
    {
        return LoadSceneObject(filePath, sceneManager, isNewProjectFormat, isZipFile, out _);
    }

    #endregion

    /// <summary>
    /// Every object gets the whole list and its own index, so it can find its parent. Clusters
    /// load last: they rebuild their instances (all but the first, which is saved as it is) by
    /// cloning the loaded first one, and these are added to the result.
    /// </summary>
    private List<ISaveLoad> LoadObjects(string filePath, ISceneManager sceneManager, bool isZipFile, out bool withError)
    {
        var folderPath = Path.GetDirectoryName(filePath);
        var objects = _versionControlManagerEx.LoadAndConvertFromVC(filePath, isZipFile, out withError);
        foreach (int i in Enumerable.Range(0, objects.Count).OrderBy(x => objects[x] is LCBaseCluster))
        {
            if (objects[i] is LCBaseCluster cluster && sceneManager != null)
            {
                cluster.LogicalTree = sceneManager;
            }
            objects[i].Load(objects, i, folderPath);
        }

        var result = objects.ToList();
        foreach (var cluster in objects.OfType<LCBaseCluster>())
        {
            result.AddRange(cluster.GetInstances().Where(x => !objects.Contains(x)));
        }
        return result;
    }

    private void RestoreRepositoryProperties(IEnumerable<LCSceneEntity> entities, string folderPath, SaveLoadDto saveLoadDto)
    {
        var repository = new XmlFileRepositoryManager { DbFilePath = LCFileManager.GetProjectDataBaseFilePath(folderPath, RepositoryDataBaseFileName) };
        repository.FillCache();
        foreach (var entity in entities)
        {
            if (Guid.TryParse(entity.RepositoryItemId, out Guid id) && repository.GetRepositoryItemByIdFromCache(id) is { } repositoryItem)
            {
                _repositoryItemLoader.SetSceneObjectPropertiesFromRepository(entity, repositoryItem, saveLoadDto);
            }
        }
    }

    private static void CopyLampFile(string sourceFolderPath, string relativeFilePath, string projectFolderPath)
    {
        if (string.IsNullOrEmpty(relativeFilePath))
        {
            return;
        }
        var sourceFilePath = Path.Combine(sourceFolderPath, relativeFilePath);
        if (File.Exists(sourceFilePath))
        {
            LCFileManager.CopyFile(sourceFilePath, Path.GetDirectoryName(Path.Combine(projectFolderPath, relativeFilePath)));
        }
    }
}
