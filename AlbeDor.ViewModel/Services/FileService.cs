/*
 * Sends an existing file path to the first loader whose extension check accepts it, asking a fixed
 * list of loaders in order. Project files first save the current project if it can be saved, then
 * open the new one. Light files open only in the scene room, and a static flag blocks a second
 * load while one is running.
 */
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.ProjectManager;
using System;
using System.Collections.Generic;
using System.IO;

namespace AlbeDor.ViewModel.Services;
/// <summary>
/// 文件服务 实现
/// </summary> 
public class FileService : IFileService
{
    public FileService(ILogicalTreeService logicalTreeService,IProjectManager projectManager,IRoomManager roomManager, IInteractionService interactionService,ILayerManager layerManager)
    {
        if (projectManager == null)
        {
            throw new ArgumentNullException("projectManager");
        }
        _fileLoaders = new List<IFileLoader>{new ProjectFileLoader(projectManager),new IesFileLoader(roomManager, interactionService)};
    }
    private readonly List<IFileLoader> _fileLoaders;
    /// <summary>
    /// 处理 文件
    /// </summary> 
    public void HandleFile(string filePath)
    {
        if (!System.IO.File.Exists(filePath))
        {
            return;
        }
        LoadFile(filePath);
    }
    private void LoadFile(string filePath)
    {
        var ext = Path.GetExtension(filePath);
        // Path.GetExtension keeps the dot, so "lamp.IES" gives ".IES"; the first loader that
        // accepts it handles the file, and an unmatched extension such as ".txt" is ignored.
        foreach (var loader in _fileLoaders)
        {
            if (loader.CanLoad(ext))
            {
                loader.LoadFile(filePath);
                return;
            }
        }
    }
}
internal class IesFileLoader : IFileLoader
{
    public IesFileLoader(IRoomManager roomManager,IInteractionService interactionService)
    {
        _roomManager = roomManager ?? throw new ArgumentNullException("roomManager");  //房间管理器
        _interactionService = interactionService;
    }

    private readonly IRoomManager _roomManager;
    private readonly IInteractionService _interactionService;
    /// <summary>
    /// Static, so it is shared by every instance; it is set around Execute so a load requested
    /// during another load is skipped.
    /// </summary>
    static bool isOpen = false;
    public bool CanLoad(string fileExtension)
    {
        // Lowercasing makes ".IES" match, while ProjectFileLoader compares exactly, so ".LCDZ" is
        // not accepted there.
        return string.Equals(fileExtension.ToLower(), ".ies");
    }

    public void LoadFile(string filePath)
    {
          
        // Files arriving outside the scene room are dropped silently.
        if (_roomManager.CurrentRoomType == AlbeDor.Model.Rooms.Rooms.Scene&&!isOpen)
        {
            isOpen = true;
            //打开灯光文件
            new ViewModel.Commands.AddCustomLuminaryCmd(_interactionService).Execute(filePath);
            isOpen = false;
        }
    }
}
internal class ProjectFileLoader : IFileLoader
{
    public ProjectFileLoader(IProjectManager projectManager)
    {
        _projectManager = projectManager ?? throw new ArgumentNullException("projectManager");
    }

    private readonly IProjectManager _projectManager;


    public bool CanLoad(string fileExtension)
    {
        return string.Equals(fileExtension, ".lcdz");
    }

    public void LoadFile(string filePath)
    {
        // The save runs before the open check, so the current project is saved even when the new
        // path is then refused.
        if (_projectManager.CanSaveProject)
        {
            AlbeDor.Model.LCApplication.Instance.SaveProject();
        }
        if (_projectManager.CanOpenFile(filePath) == false)
        {
            return;
        }
        AlbeDor.Model.LCApplication.Instance.StartProject(filePath);
    }
}
