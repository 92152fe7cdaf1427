/*
 * Reads and writes scene data on disk: scene objects (optionally zipped), a resource cache for
 * scene entities, per-lamp data in the project folder, and project info. Load methods take the
 * scene manager to load into and a flag for the newer project format. LoadSceneObject also reports
 * through withError whether problems occurred.
 */
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using AlbeDor.Model.LT;
using AlbeDor.Model.Entities;
using AlbeDor.Model.Services;
using AlbeDor.CommonEntities.Interfaces;

namespace AlbeDor.Model.Utils;

public interface ISaveLoadSceneObject
{
    SaveLoadDto LoadSceneObject(string filePath, ISceneManager sceneManager, bool isNewProjectFormat, bool isZipFile, out bool withError);

    void SaveSceneObject(ISaveLoad[] itemsToSave, string outputDataFolderPath, string fileName, bool zipFile);

    void SaveResourceCache(LCSceneEntity[] sceneEntities, ResourceCache resourceCache, string outputDataFolderPath, bool autoSave);

    void SaveLampsData(IEnumerable<LCLamp> lamps, string projectFolderPath);

    void LoadLampsData(IEnumerable<LCLamp> lamps, string projectFolderPath);

    #region Project

    ProjectInfo LoadProjectInfo(string filePath, bool isNewProjectFormat, bool isProjectFile);

    /// <summary>
    /// LCS - AlbeDor Scene
    /// </summary>
    SaveLoadDto LCSLoadProject(string filePath, ISceneManager sceneManager, bool isNewProjectFormat, bool isZipFile);

    #endregion
}
