/*
 * Contract for the scene's object registry within the current project. It registers objects under
 * a parent id, adds and removes objects, generates names, and looks objects up by id or type. It
 * also loads or saves scene data and project info. InformAction lists the kinds of change a
 * listener can be told about: an add, a remove, or clearing everything.
 */
using AlbeDor.Model.Entities;
using AlbeDor.Model.Entities.Base;
using System.Diagnostics.CodeAnalysis;

namespace AlbeDor.Model.LT;

public enum InformAction
{
    Add,
    Remove,
    RemoveAll,
}


    public interface ISceneManager
    {
        Project CurrentProject { get; }

        void RegisterObject(LCObject obj, int parentId = 0);

        void AddObjects(params LCObject[] objects);

        bool CanRemoveObjects(params LCObject[] objects);

        void RemoveObjects(LCObject[] objects);

        void RemoveAllObjects();

        void LCSLoadProjectData(string projectFilePath, bool isNewProjectFormat);

        bool LoadSceneObjects(string projectFilePath, bool isNewProjectFormat);

        ProjectInfo LoadProjectInfo(string projectFilePath);

        Project CreateNewEmptyProject();

        void SaveSceneObjects(string projectFolderPath, bool autoSave);

        string GetNewName(string name, int parentId = 0, IEnumerable<string> blackList = null, bool addNumberForFirstElement = true);

        LCObject GetLCObjectById(int id);
        
        List<LCObject> GetLcObjectsById(List<int> ids);

        IReadOnlyCollection<T> GetPrimitives<T>([NotNull] Predicate<T> predicate) where T : LCObject;

        IReadOnlyCollection<T> GetPrimitives<T>() where T : LCObject;
    }
