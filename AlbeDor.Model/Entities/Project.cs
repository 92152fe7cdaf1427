/*
 * Holds project-level data (id, name, Guid, built-in scenario names and ProjectInfo) plus the
 * folders and files the project works in. UpdatePaths derives every path either from a given root
 * folder or, when that is null or empty, from the default temporary project folder, and makes sure
 * the database folder exists. UpdateProjectSettingsPath has to run after it, because it uses
 * SettingsPath to point the settings service at the folder and then loads ProjectSettings, which
 * the scene size properties read.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Settings;
using AlbeDor.Serialization;

namespace AlbeDor.Model.Entities;

/// <summary>
/// 工作项目中的1级对象
///  任何一个项目或血缘检索必须存在
/// </summary>
public class Project : LCObject, ISaveLoad //项目类型对象，存储项目级别信息
{
    #region 构造
    /// <summary>
    /// Starts with an empty scenario list and a new ProjectInfo; Id, Name and ProjectId keep their
    /// defaults, and GetDefaultProject sets only Id and Name on top of this.
    /// </summary>
    public Project()
    {
        ScenarioNames = new List<string>();
        ProjectInfo = new ProjectInfo();
    }
    /// <summary>
    /// 项目
    /// </summary>
    /// <param name="id">项目编号</param>
    /// <param name="name">名称</param>
    /// <param name="scenarioNames">内置场景名称清单</param>
    public Project(int id, string name, Guid projectId, string[] scenarioNames, ProjectInfo projectInfo)
    {
        Id = id;
        Name = name;
        ProjectId = projectId;
        // The array is copied into a new list, so later changes to ScenarioNames leave the
        // caller's array alone; a null array throws here.
        ScenarioNames = new List<string>(scenarioNames);
        ProjectInfo = projectInfo;
    }
    #endregion

    #region 路径
    public string Path { get; private set; }//当前项目的根路径，如果未null则路径使用默认设置中的路径

    public string SettingsPath { get; private set; }//当前项目设置路径

    public string TempPath { get; private set; }//当前项目根路径不存在时使用的临时路径

    public string TempSettingsPath { get; private set; }// 临时项目路径中的设置文件夹

    [SaveLoad]
    public List<string> ScenarioNames { get; set; } //内置场景名称列表
    public string AssetsPath { get; private set; }//当前项目 Assets 文件夹路径
    /// <summary>
    /// Falls back to 1000 while ProjectSettings is null, e.g. before UpdateProjectSettingsPath has
    /// run.
    /// </summary>
    public int SceneWidth => ProjectSettings?.SceneWidth ?? 1000;
    /// <summary>
    /// Same fallback as SceneWidth: 1000 until ProjectSettings has been loaded.
    /// </summary>
    public int SceneLength => ProjectSettings?.SceneLength ?? 1000;

    /// <summary>
    /// Each read builds a new Project, so a change made to one Default instance is not seen by the
    /// next read.
    /// </summary>
    public static Project Default => GetDefaultProject();

    /// <summary>
    /// 更新项目路径(包括子路径)
    /// </summary>
    /// <param name="prPath"></param>
    public void UpdatePaths(string prPath, ISettingsService settingsService, ISerializationManager serializationManager)
    {
        // Null and empty both take the temporary branch below.
        if (!string.IsNullOrEmpty(prPath))//用户项目路径，更新
        {
            Path = prPath;//根路径
            SettingsPath = LCFileManager.GetSettingsFolderPath(prPath);//设置路径
            TempPath = LCFileManager.GetTempProjectPath(prPath);//文件夹不存在时所使用的临时路径
            // Unlike the other sub-paths, this one is derived from TempPath rather than from
            // prPath.
            TempSettingsPath = LCFileManager.GetSettingsFolderPath(TempPath);//临时设置路径
            AssetsPath = LCFileManager.GetAssetsFolderPath(prPath);//资源文件夹路径
            // The database folder is created here so the database file path built next points into
            // an existing folder.
            LCFileManager.CreateIfNotExist(LCFileManager.GetDataBaseFolderPath(prPath), FileAttributes.Directory);//确保数据路径存在
            DbFilePath = LCFileManager.GetProjectDataBaseFilePath(Path, DbFileName);//数据库文件地址

            LCFileManager.CreateIfNotExist(Path, FileAttributes.Directory);//确保根路存在
        }
        else//为nul时，根路径不存在，所有路径都要使用临时路径
        {
            // Path is reset to null, so a project switched from a user folder drops its old root;
            // here SettingsPath and TempSettingsPath name the same folder.
            Path = null;//根路径
            SettingsPath = LCFileManager.GetSettingsFolderPath(LCFileManager.DefaultTempFolderProjectPath);//设置路径
            TempPath = LCFileManager.DefaultTempFolderProjectPath;//文件夹不存在时所使用的临时路径
            TempSettingsPath = LCFileManager.GetSettingsFolderPath(LCFileManager.DefaultTempFolderProjectPath);//临时设置路径
            AssetsPath = LCFileManager.GetAssetsFolderPath(LCFileManager.DefaultTempFolderProjectPath);//接收临时路径中的资源文件 
            LCFileManager.CreateIfNotExist(LCFileManager.GetDataBaseFolderPath(LCFileManager.DefaultTempFolderProjectPath), FileAttributes.Directory);//临时路径中的数据路径
            DbFilePath = LCFileManager.GetProjectDataBaseFilePath(LCFileManager.DefaultTempFolderProjectPath, DbFileName);//数据库文件地址
        }
    }

    /// <summary>
    /// 更新项目的设置文件
    /// </summary>
    /// <param name="settingsService"></param>
    public void UpdateProjectSettingsPath(ISettingsService settingsService)
    {
        // SettingsPath is only set by UpdatePaths, so that call has to come first.
        LCFileManager.CreateIfNotExist(SettingsPath, FileAttributes.Directory);
        settingsService.ProjectSettingsPath = SettingsPath;//设置服务器的路径
        settingsService.Register(SettingsType.Project, new ProjectSettings(), "ProjectSettings");
        settingsService.Register(SettingsType.Scheduler, new SchedulerSettings(), "SchedulerSettings");//在这里需要注册一下
        // The previous settings object is disposed before the new one is fetched; on the first
        // call it is null and the call is skipped.
        ProjectSettings?.Dispose();//释放原始注册和载入的设置
        // If the service returns some other type, "as" gives null and SceneWidth and SceneLength
        // fall back to 1000.
        ProjectSettings = settingsService.GetSettings(SettingsType.Project) as ProjectSettings;
    }

    public ProjectSettings ProjectSettings { get; private set; }
    public string DbFilePath { get; set; }
    /// <summary>
    /// Fixed file name that UpdatePaths joins with either the root folder or the temporary folder.
    /// </summary>
    public string DbFileName { get => "RepositoryDataBase.xml"; }
    #endregion

    #region 方法
    /// <summary>This method Returns a default project</summary>
    /// <returns>A new default project</returns>
    private static Project GetDefaultProject()
    {
        return new Project() { Id = 0, Name = "New project" };
    }
    #endregion

    /// <summary>项目信息</summary>
    [SaveLoad]
    public ProjectInfo ProjectInfo { get; set; }

    /// <summary>项目关联的Guid</summary>
    [SaveLoad]
    public Guid ProjectId { get; set; }

    #region ISaveLoad
    public void Save(string projectFolderPath)
    {

    }

    public void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
    {
    }
    #endregion
}
