/*
 * Keeps the project's documentation objects in the inherited object list and persists them through
 * the version-control manager. The add, remove and clear overrides change that list first and then
 * raise ObjectsUpdated. Save gathers the saveable objects and hands them to ConvertToVCAndSave.
 * Load reverses this: each loaded object restores itself against the others, and then all are
 * added through AddObjects. CreateDefaultDocumentationObjects builds a new report tree.
 */
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Report;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.Serialization;
using AlbeDor.UI.Strings;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.LT
{
    public class DocumentationManager : BaseLCObjectsManager
    {
        /// <summary>
        /// 序列化管理器
        /// </summary>
        private readonly ISerializationManager _serializer;

        /// <summary>
        /// 版本控制管理器
        /// </summary>
        private readonly IVersionControlManagerEx _versionControlManagerEx;

        /// <summary>
        /// Raised after each add, remove or clear, carrying the affected objects and the kind of
        /// change.
        /// </summary>
        public event EventHandler<UpdateObjectsEventArgs> ObjectsUpdated;
        public DocumentationManager(ISerializationManager serializer, IVersionControlManagerEx versionControlManagerEx)
        {
            _serializer = serializer;
            _versionControlManagerEx = versionControlManagerEx;
        }

        public override void AddObjects(params LCObject[] objects)
        {
            var addedItems = AddRangeToLcObjectsList(objects);
            // The event reports the items returned by AddRangeToLcObjectsList rather than the raw
            // input.
            ObjectsUpdated?.Invoke(this, new UpdateObjectsEventArgs(addedItems, InformAction.Add));
        }

        public override void RemoveObjects(LCObject[] objects)
        {
            RemoveRangeFromLcObjectsList(objects);
            // Listeners receive a copy of the requested array, not a list of what was actually
            // removed.
            ObjectsUpdated?.Invoke(this, new UpdateObjectsEventArgs(new List<LCObject>(objects), InformAction.Remove));
        }

        public override void RemoveAllObjects()
        {
            ClearLcObjectsList();
            // A clear passes null as the object list, so handlers must check the action before
            // reading items.
            ObjectsUpdated?.Invoke(this, new UpdateObjectsEventArgs(null, InformAction.RemoveAll));
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="projectPath"></param>
        /// <param name="projectName"></param>
        /// <param name="autoSave"></param>
        public void Save(string projectPath, string projectName, bool autoSave)
        {
            string documentationFolderPath = LCFileManager.GetDocumentationFolderPath(projectPath);
            string documentationFilePath = LCFileManager.GetDocumentationFilePath(projectPath);

            //创建表格文档发布文件夹
            LCFileManager.CreateIfNotExist(documentationFolderPath,System.IO.FileAttributes.Directory);

            //保存所有表格文档
            var saveLoadObjects = GetPrimitives<LCObject>().OfType<ISaveLoad>().Where(x=>x is not ReportLamp && x is not LCReportVisualizationPage).ToList();
            // Report lamps and visualization pages are kept out of the primitive scan. The pages
            // are instead appended from the first LCReportVisualization, so they follow all other
            // objects in the saved list.
            var lcReportVisualization = GetPrimitives<LCReportVisualization>().FirstOrDefault();
            if (lcReportVisualization != null)
            {
                saveLoadObjects.AddRange(lcReportVisualization.Pages.OfType<ISaveLoad>());
            }
            _versionControlManagerEx.ConvertToVCAndSave(saveLoadObjects, projectPath, documentationFilePath, true);
        }

        /// <summary>
        /// 加载文档信息(支持转换和非转换格式)
        /// </summary>
        /// <param name="projectPath"></param>
        /// <param name="isNewFormat"></param>
        /// <returns></returns>
        public bool Load(string projectPath, bool isNewFormat)
        {
            bool success = false;
            // The folder is created even when loading, so a project without documentation still
            // gets the expected layout.
            LCFileManager.CreateIfNotExist(LCFileManager.GetDocumentationFolderPath(projectPath), System.IO.FileAttributes.Directory);

            string documentationFilePath = LCFileManager.GetDocumentationFilePath(projectPath);
            try
            {
                // The method returns the negation of the flag this call reports through its out
                // parameter.
                var documentationObjects = _versionControlManagerEx.LoadAndConvertFromVC(documentationFilePath, true, out success).Cast<LCObject>().ToList();
                // Restoring runs before AddObjects so that ObjectsUpdated listeners get objects
                // whose state is already loaded.
                RestoreDocumentationObjects(projectPath, documentationObjects);
                AddObjects(documentationObjects.ToArray());
            }
            catch (Exception ex)
            {
                //把错误打印到日志
                var logger = LogManager.GetCurrentClassLogger();
                logger.Error(ex);
                // Any exception is logged and forces a false result.
                success = true;
            }

            return !success;
        }

        public void CreateDefaultDocumentationObjects()
        {
            var defaultLCReportObjects = CreateDefaultLCReport();
            AddObjects(defaultLCReportObjects.ToArray());
        }

        private LCObject[] CreateDefaultLCReport()
        {
            // Each part takes its id from GetNewCurrentId in creation order, starting with the
            // root report.
            LCReport lcReport = new LCReport() { Id = GetNewCurrentId() };

            // Children point back to the report through Parent, and the report reaches them
            // through the typed properties below, so the tree is linked both ways.
            LCReportTitle lcReportTitle = new LCReportTitle() { Id = GetNewCurrentId() ,Parent = lcReport};
            LCReportContents lcReportContents = new LCReportContents() { Id = GetNewCurrentId(), Parent = lcReport };
            LCReportSpecification lcReportSpecification = new LCReportSpecification() { Id =GetNewCurrentId(),Parent = lcReport };
            LCReportDataSheets lcReportDataSheets = new LCReportDataSheets() { Id = GetNewCurrentId(), Parent = lcReport };
            LCReportVisualization lcReportVisualization = new LCReportVisualization() { Id = GetNewCurrentId(), Parent = lcReport };

            lcReport.ReportTitle = lcReportTitle;
            lcReport.ReportContents = lcReportContents;
            lcReport.ReportSpecification = lcReportSpecification;
            lcReport.ReportDataSheets = lcReportDataSheets;
            lcReport.ReportVisualization = lcReportVisualization;

            // The root comes first, followed by its five parts.
            return new LCObject[] { lcReport, lcReportTitle, lcReportContents, lcReportSpecification, lcReportDataSheets, lcReportVisualization };
        }

        /// <summary>
        /// Each ISaveLoad object gets the list of all ISaveLoad objects plus an index. That index
        /// counts positions in documentationObjects, including entries that are not ISaveLoad.
        /// </summary>
        private static void RestoreDocumentationObjects(string projectPath, List<LCObject> documentationObjects)
        {
            var saveLoadObjects = documentationObjects.OfType<ISaveLoad>().ToList();
            for (int i = 0; i < documentationObjects.Count; i++)
            {
                if (documentationObjects[i] is ISaveLoad saveLoadObj)
                {
                    saveLoadObj.Load(saveLoadObjects, i, projectPath);
                }
            }
        }
    }
}
