/*
 * Adds an export command to the equipment category, which copies the selected lamps into a new
 * catalog next to a repository file that lists them. ExportCommand is enabled only while something
 * is selected. DoExport asks for a destination folder and then a catalog name, and checks that
 * name. OnExportLamps then loads each lamp's scene object and copies its data file, IES file,
 * meshes and first image under destination\name. It gathers the materials of all lamps into one
 * set and saves them once. Last, it writes name.xml in the destination, listing clones of the
 * lamps whose data paths now point into the catalog.
 */
using AlbeDor.Core.Services.RepositoryManager;
using AlbeDor.Core.Services.RepositoryManager.Manager;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Repositories;
using AlbeDor.ViewModel.Services;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.UI.Strings;
using AlbeDor.Model;
using System.IO;
using AlbeDor.Model.Entities.Drawable;

namespace AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Categories
{
    public class AddEquipmentCategoryViewModel : BaseAddCategoryViewModel
    {
        private IInteractionService _interactionService;
        readonly ISaveLoadMeshService _saveLoadMeshService;
        public AddEquipmentCategoryViewModel(ICategoryRepositoryViewModel category, ISettingsService settingsService,
            IInteractionService interactionService, ISaveLoadMeshService saveLoadMeshService) : base(category, settingsService, Resources.AddEntityDialog_EquipmentTab_RepositoryHeader)
        {
            _interactionService = interactionService;
            _saveLoadMeshService = saveLoadMeshService;
            // Inserting at index 0 puts Export ahead of the add-to-favourites command that the
            // base constructor already added.
            Commands.Insert(0, new CommandAddDialog() { Caption = "export", Description = Resources.Export, CommandType = CommandAddDialogType.Export, Command = ExportCommand });
        }
        private RelayCommand exportCommand;
        public RelayCommand ExportCommand => exportCommand ??= new RelayCommand(_ =>
        {
            DoExport();
        },
        _ =>
        {
            // Enabled only when the selection list exists and holds at least one item.
            return Repository?.SelectedItems != null && Repository?.SelectedItems.Count > 0;
        });
        private void DoExport()
        {
            _interactionService.ShowSelectFolderDialog((destinationPath) =>
            {
                var name = _interactionService.ShowRenameDialog(Resources.Luminaries,
                    Resources.LuminaireCatalog);

                // An empty or whitespace name, which includes a cancelled rename dialog, ends the
                // export without any message.
                if (string.IsNullOrWhiteSpace(name))
                    return;

                if (!LCFileManager.IsFileNameValid(name))
                {
                    _interactionService.ShowErrorBox(Resources.IncorectFileName, Resources.ApplicationName);
                    return;
                }

                //只能多选导出lamps
                var selectedLamps = Repository.SelectedItems.Select(x => x.Model).OfType<RepositoryLamp>().ToList();

                OnExportLamps(destinationPath, name, selectedLamps);

            });
        }

        private void OnExportLamps(string destinationPath, string catalogName, List<RepositoryLamp> lamps)
        {
            // Export runs only into an empty folder; otherwise a warning is shown and nothing is
            // copied or written.
            if (!LCFileManager.IsDirectoryEmpty(destinationPath))
            {
                _interactionService.ShowWarningBox(Resources.ExportLampsMessage, Resources.ApplicationName, MessageWindowButtons.OK);
                return;
            }

            // A set, so a material that several lamps share is saved only once, as judged by
            // LCMaterial's equality.
            HashSet<LCMaterial> materials = new HashSet<LCMaterial>();
            var catalogPath = Path.Combine(destinationPath, catalogName);
            List<RepositoryItem> newLamps = new List<RepositoryItem>();

            foreach (var lamp in lamps)
            {
                // This is the folder that holds the lamp's data file, which meshes and the image
                // are read from. For example, ResourcesFolderPath "C:\Repo" and PrimitiveDataPath
                // "Lamps\a.dat" give "C:\Repo\Lamps".
                string resourceFolderPath = Path.Combine(lamp.ResourcesFolderPath, Path.GetDirectoryName(lamp.PrimitiveDataPath));
                //获取模型
                var sceneObject = LCApplication.Instance.RepositoryItemLoader.GetSceneObject(lamp, lamp.ResourcesFolderPath);
                // A lamp whose scene object holds no LCLamp is skipped entirely: nothing is copied
                // for it and it is left out of the new repository file.
                var repositoryLamp = sceneObject.SaveLoadObjects.OfType<LCLamp>().FirstOrDefault();

                if (repositoryLamp != null)
                {
                    //copy datafile
                    LCFileManager.CopyFile(Path.Combine(lamp.ResourcesFolderPath, lamp.PrimitiveDataPath), catalogPath);

                    //copy ies
                    string iesDestPath = Path.Combine(catalogPath, repositoryLamp.IesRelativeFilePath);
                    // The IES file is copied into the folder given by its relative path under the
                    // catalog, so it keeps its layout relative to the catalog root.
                    LCFileManager.CopyFile(repositoryLamp.IesFileFullPath, Path.GetDirectoryName(iesDestPath));

                    //copy mesh
                    foreach (var sceneObjectGeom in sceneObject.Geometry)
                    {
                        // Each mesh file is named after its geometry Id with the ".lcez" extension
                        // and goes into the catalog's meshes folder.
                        var fileFullName = sceneObjectGeom.Id + ".lcez";
                        var meshInstanceFolderPath = LCFileManager.GetMeshInstanceFolderPath(resourceFolderPath, fileFullName);
                        var toMeshFolder = LCFileManager.GetMeshesFolderPath(catalogPath);
                        LCFileManager.CopyFile(meshInstanceFolderPath, toMeshFolder);
                    }

                    //meterial修改后，使用画布上的对象材质，不是从RepositoryLamp读出材质
                    foreach (var mat in sceneObject.Materials)
                    {
                        // Materials come from the loaded scene object, as the comment above notes,
                        // and the set drops duplicates across lamps.
                        materials.Add(mat);
                    }
                    //copy image
                    var image = lamp.Images.FirstOrDefault();
                    // Only the first image is exported, and only when there is one.
                    if (!string.IsNullOrEmpty(image))
                    {
                        LCFileManager.CopyFile(
                            Path.Combine(resourceFolderPath, image), 
                            Path.Combine(LCFileManager.GetLampImagesFolderPath(catalogPath))
                            );
                    }

                    // The clone is changed so the original repository item keeps its own data
                    // path.
                    var itemClone = lamp.Clone();

                    // The data path is rebased onto the catalog folder. For example, catalog
                    // "MyCat" and "Lamps\a.dat" give "MyCat\a.dat", relative to the destination
                    // that holds the repository file.
                    itemClone.PrimitiveDataPath = Path.Combine(catalogName, Path.GetFileName(itemClone.PrimitiveDataPath));

                    newLamps.Add(itemClone);
                }
            }

            // Runs after the loop, so all gathered materials are written into the catalog folder
            // in one call.
            _saveLoadMeshService.SaveMaterials(materials.ToList(), catalogPath);
            //新数据文件:
            RepositoryDirectoryManager manager = new RepositoryDirectoryManager()
            { DbDirectoryPath = destinationPath };

            // The repository file "<catalogName>.xml" sits in the destination beside the catalog
            // folder, and Save writes it to disk.
            manager.AddObjectsToRepository(catalogName + ".xml", newLamps.ToArray());
            manager.Save();
        }
    }
}
