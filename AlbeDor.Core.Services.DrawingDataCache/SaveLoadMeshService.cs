/*
 * Reads and writes mesh and material data under a project folder through the injected
 * version-control manager. Each mesh is stored in its own file named by its id in the meshes
 * folder, while all materials and their textures share one materials data file. Loading runs a
 * per-object Load pass over the converted object list, giving each object the full list and its
 * own index in it. Saving first flattens each mesh or material into a list of objects, then hands
 * that list to the manager to convert and write.
 */
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using NLog;
using System.Collections.Concurrent;

namespace AlbeDor.Core.Services.DrawingDataCache
{
    public class SaveLoadMeshService : ISaveLoadMeshService
    {
        private readonly IVersionControlManagerEx _versionControlManagerEx;

        public SaveLoadMeshService(IVersionControlManagerEx versionControlManagerEx)
        {
            _versionControlManagerEx = versionControlManagerEx;
        }

        #region Load
        /// <summary>
        /// Files are loaded in parallel, so the returned meshes come in no set order. A duplicated
        /// id loads the same file again. A file that fails to load is logged and skipped while the
        /// rest continue, and the out flag reports that at least one failed.
        /// </summary>
        public List<LCMesh> LoadMeshes(string projectFolderPath, IEnumerable<int> ids, out bool withErrors)
        {
            if (ids == null)
            {
                throw new ArgumentNullException(nameof(ids));
            }

            withErrors = false;
            var meshesFolderPath = LCFileManager.GetMeshesFolderPath(projectFolderPath);
            var files = ids.Select(x =>
            {
                return Path.Combine(meshesFolderPath, $"{x}.lcez");
            });
            var meshList = new ConcurrentBag<LCMesh>();
            bool localWithErrors = false;
            // Half the processor count, but at least one: eight cores give 4, and one core gives
            // 0, which is raised to 1.
            Parallel.ForEach(files, new ParallelOptions
            {
                MaxDegreeOfParallelism = Math.Max(1, Environment.ProcessorCount / 2),
            }, (file) =>
            {
                // The error flag from the manager decides the branch, so the objects list is only
                // used when the manager reports no error.
                var objects = _versionControlManagerEx.LoadAndConvertFromVC(file, true, out var error);
                if (!error)
                {
                    for (var i = 0; i < objects.Count; i++)
                    {
                        var saveLoad = objects[i];
                        // Load is called on every object in the file, not only on meshes, so
                        // objects stored alongside a mesh are set up before the mesh is collected.
                        saveLoad.Load(objects, i, projectFolderPath);
                        if (saveLoad is LCMesh mesh)
                        {
                            meshList.Add(mesh);
                        }
                    }
                }
                else
                {
                    // A lambda cannot capture an out parameter, so the shared local collects
                    // failures. It only ever goes from false to true, so concurrent writes agree.
                    localWithErrors = true;
                    var logger = LogManager.GetCurrentClassLogger();
                    logger.Error("LoadMeshes failed: " + file);
                }
            });

            withErrors |= localWithErrors;

            return meshList.ToList();
        }

        /// <summary>
        /// A missing materials file returns an empty list with no error. A null or empty id list
        /// selects every material.
        /// </summary>
        public List<LCMaterial> LoadMaterials(string projectFolderPath, out bool withErrors, IEnumerable<int>? ids = null)
        {
            var filePath = LCFileManager.GetMaterialsDataFilePath(projectFolderPath);
            withErrors = false;

            var objects = new List<ISaveLoad>();
            var materials = new List<LCMaterial>();
            if (!File.Exists(filePath))
            {
                return new List<LCMaterial>();
            }

            try
            {
                // The manager sets withErrors here. A later exception also sets it, and either
                // case logs the file path below.
                objects = _versionControlManagerEx.LoadAndConvertFromVC(filePath, true, out withErrors);

                var idArray = ids == null ? [] : ids.ToArray();

                List<LCTexture> textures;

                if (idArray.Length == 0)
                {
                    materials = objects.OfType<LCMaterial>().ToList();
                    for (var i = 0; i < materials.Count; i++)
                    {
                        materials[i].Load(objects, objects.IndexOf(materials[i]), projectFolderPath);
                    }

                    // With no filter, every texture in the file is resolved, including textures no
                    // material references.
                    textures = objects.OfType<LCTexture>().ToList();
                }
                else
                {
                    // The index passed to Load is the position in objects, not in this filtered
                    // list.
                    materials = objects.OfType<LCMaterial>().Where(x => idArray.Contains(x.Id)).ToList();
                    for (var i = 0; i < materials.Count; i++)
                    {
                        materials[i].Load(objects, objects.IndexOf(materials[i]), projectFolderPath);
                    }

                    // With a filter, only the textures that the selected materials report through
                    // GetAllTextures are resolved.
                    textures = materials.SelectMany(x => x.GetAllTextures()).ToList();
                }

                LoadTextures(textures, projectFolderPath);
            }
            catch (Exception ex)
            {
                var logger = LogManager.GetCurrentClassLogger();
                logger.Error(ex.Message);
                withErrors = true;
            }

            if (withErrors)
            {
                var logger = LogManager.GetCurrentClassLogger();
                logger.Error("LoadMaterials failed: " + filePath);
            }

            // Returns the selected materials, or every material when no ids are given, and an
            // empty list if the load threw before they were selected.
            return materials;
        }

        /// <summary>
        /// Points a texture at the project's textures folder only when its file is there. A texture
        /// whose file is missing keeps its current folder setting.
        /// </summary>
        private void LoadTextures(IEnumerable<LCTexture> textures, string projectFolderPath)
        {
            var texturesFolderPath = LCFileManager.GetTexturesFolderPath(projectFolderPath);
            foreach (var texture in textures)
            {
                var textureFilePath = Path.Combine(texturesFolderPath, texture.GetFileName());
                if (File.Exists(textureFilePath))
                {
                    texture.SetFolderPathName(texturesFolderPath);
                }
            }
        }

        #endregion

        #region Save
        /// <summary>
        /// Thread count is the mesh count clamped to the range 1 to 20: 3 meshes give 3, 50 give
        /// 20, and an empty list gives 1, since a degree of parallelism of 0 is rejected by
        /// Parallel.ForEach.
        /// </summary>
        public void SaveMeshes(List<LCMesh> meshes, string projectFolderPath)
        {
            var maxThreads = 20;
            var threadCount = meshes.Count;
            if (threadCount > maxThreads)
            {
                threadCount = maxThreads;
            }
            else if (threadCount < 1)
            {
                threadCount = 1;
            }
            var meshesFolderPath = LCFileManager.GetMeshesFolderPath(projectFolderPath);
            var materialFilePath = LCFileManager.GetMaterialsDataFilePath(projectFolderPath);
            LCFileManager.CreateIfNotExist(meshesFolderPath, FileAttributes.Directory);
            // An existing materials file marks the new project format. In that format, mesh files
            // already on disk are left alone and only missing ones are written. Without it, every
            // mesh file is rewritten.
            var newProjectFormat = File.Exists(materialFilePath);

            var usingFiles = new ConcurrentDictionary<string, string>();
            usingFiles.TryAdd(materialFilePath, materialFilePath);

            Parallel.ForEach(meshes, new ParallelOptions
            {
                MaxDegreeOfParallelism = threadCount
            }, (mesh) =>
            {
                var fileName = $"{mesh.Id}.lcez";
                var filePath = Path.Combine(meshesFolderPath, fileName);
                usingFiles.TryAdd(filePath, filePath);
                if (newProjectFormat == false || !File.Exists(filePath))
                {
                    //1. 获取要保存的所有子对象
                    var objects = GetAllMeshObjects(mesh);
                    //2. 三个步骤：ConvertTo特性 - Save到文件
                    _versionControlManagerEx.ConvertToVCAndSave(objects, projectFolderPath, filePath, true);
                }
            });
        }

        /// <summary>
        /// All materials go into the single materials data file, so each call rewrites it with
        /// exactly the list passed in.
        /// </summary>
        public void SaveMaterials(List<LCMaterial> materials, string projectFolderPath)
        {
            LCFileManager.CreateIfNotExist(LCFileManager.GetTexturesFolderPath(projectFolderPath), FileAttributes.Directory);

            var filePath = LCFileManager.GetMaterialsDataFilePath(projectFolderPath);

            //1. 获取要保存的所有子对象
            var objects = GetAllMaterialsObjects(materials);
            //2. 三个步骤：ConvertTo特性 - Save到文件
            _versionControlManagerEx.ConvertToVCAndSave(objects, projectFolderPath, filePath, true);
        }

        /// <summary>
        /// Each mesh is placed before its non-null Lods, so a file saved with one mesh starts with
        /// that mesh.
        /// </summary>
        private List<ISaveLoad> GetAllMeshObjects(params LCMesh[] meshes)
        {
            List<ISaveLoad> result = new List<ISaveLoad>();
            foreach (var mesh in meshes)
            {
                result.Add(mesh);
                result.AddRange(mesh.Lods.Where(x => x != null));
            }
            return result;
        }

        /// <summary>
        /// Null materials are skipped. Each material is followed by its non-null diffuse, opacity
        /// and specular textures, in that order.
        /// </summary>
        private IEnumerable<ISaveLoad> GetAllMaterialsObjects(List<LCMaterial> materials)
        {
            List<ISaveLoad> result = new List<ISaveLoad>();
            foreach (var material in materials)
            {
                if (material != null)
                {
                    result.Add(material);

                    if (material.DiffuseTexture != null)
                    {
                        result.Add(material.DiffuseTexture);
                    }
                    if (material.OpacityTexture != null)
                    {
                        result.Add(material.OpacityTexture);
                    }
                    if (material.SpecularTexture != null)
                    {
                        result.Add(material.SpecularTexture);
                    }
                }
            }
            return result;
        }
        #endregion
    }
}
