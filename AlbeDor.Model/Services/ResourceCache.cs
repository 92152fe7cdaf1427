using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Global;

namespace AlbeDor.Model.Services {
    /// <summary>
    /// Provides a cache for meshes and materials.
    /// </summary>
    public class ResourceCache {
        /// <summary>
        /// Both dictionaries are keyed by the item's own Id, so one id maps to at most one cached
        /// mesh or material.
        /// </summary>
        public ResourceCache() {
            Meshes = new Dictionary<int, LCMesh>();
            Materials = new Dictionary<int, LCMaterial>();
        }
        /// <summary>
        /// Gets or sets the flag indicating whether the meshes have changed.
        /// </summary>
        public bool IsMeshesChanged { get; set; }
        /// <summary>
        /// Gets or sets the flag indicating whether the materials have changed.
        /// </summary>
        public bool IsMaterialsChanged { get; set; }
        /// <summary>
        /// Retrieves a mesh by its id from the cache.
        /// </summary>
        /// <param name="id">Mesh's id.</param>
        /// <returns>Mesh if it is exist in cache or null.</returns>
        public LCMesh GetMesh(int id) {
            // A missing id leaves mesh at its default, so the caller gets null rather than an
            // exception.
            Meshes.TryGetValue(id, out LCMesh mesh);
            return mesh;
        }
        /// <summary>
        /// Gets the dictionary of meshes.
        /// </summary>
        public Dictionary<int, LCMesh> Meshes { get; }
        /// <summary>
        /// Gets the dictionary of materials.
        /// </summary>
        public Dictionary<int, LCMaterial> Materials { get; }
        /// <summary>
        /// Retrieves meshes by their ids from the cache.
        /// </summary>
        /// <param name="ids">Mesh identifiers.</param>
        /// <returns>List of meshes.</returns>
        public List<LCMesh> GetMeshes(params int[] ids) {
            // A null or empty id list means "everything", not "nothing"; the result is a new list,
            // so changing it leaves the cache untouched.
            if (ids == null || ids.Length == 0) {
                return Meshes.Values.ToList();
            }
            // Unknown ids are skipped silently, so the result can be shorter than ids and keeps
            // the order of ids; a repeated id yields the same mesh twice.
            var meshes = new List<LCMesh>(ids.Length);
            foreach (int id in ids) {
                if (Meshes.TryGetValue(id, out LCMesh mesh)) {
                    meshes.Add(mesh);
                }
            }
            return meshes;
        }
        /// <summary>
        /// Adds a mesh to the cache.
        /// </summary>
        /// <param name="mesh">Mesh.</param>
        public void AddMesh(LCMesh mesh) {
            // TryAdd keeps the first mesh stored under an id; a later mesh with the same id is
            // dropped and does not set the changed flag.
            if (Meshes.TryAdd(mesh.Id, mesh)) {
                IsMeshesChanged = true;
            }
        }
        /// <summary>
        /// Retrieves a material by its id from the cache.
        /// </summary>
        /// <param name="id">Material id.</param>
        /// <returns>Material if it is exist in cache or null.</returns>
        public LCMaterial GetMaterial(int id) {
            Materials.TryGetValue(id, out LCMaterial material);
            return material;
        }
        /// <summary>
        /// Retrieves materials by their ids from the cache.
        /// </summary>
        /// <param name="ids">Material identifiers.</param>
        /// <returns>List of materials.</returns>
        public List<LCMaterial> GetMaterials(params int[] ids) {
            // Same rules as GetMeshes: null or empty returns every material, unknown ids are
            // skipped.
            if (ids == null || ids.Length == 0) {
                return Materials.Values.ToList();
            }
            var materials = new List<LCMaterial>(ids.Length);
            foreach (int id in ids) {
                if (Materials.TryGetValue(id, out LCMaterial material)) {
                    materials.Add(material);
                }
            }
            return materials;
        }
        /// <summary>
        /// Adds a material to the cache.
        /// </summary>
        /// <param name="material">Material.</param>
        public void AddMaterial(LCMaterial material) {
            // An existing id is not replaced, and the changed flag is raised only when something
            // new was stored.
            if (Materials.TryAdd(material.Id, material)) {
                IsMaterialsChanged = true;
            }
        }
        /// <summary>
        /// Clears the cache.
        /// </summary>
        public void ClearCache() {
            // The changed flags are reset together with the contents, so an empty cache never
            // reports pending changes.
            IsMeshesChanged = false;
            IsMaterialsChanged = false;
            // Each value is nulled before Clear; ToList snapshots the keys because assigning
            // through the indexer while enumerating Keys directly would throw.
            Meshes.Keys.ToList().ForEach(x => Meshes[x] = null);
            Materials.Keys.ToList().ForEach(x => Materials[x] = null);
            Meshes.Clear();
            Materials.Clear();
        }
        /// <summary>
        /// Only textures that are set are copied; each copy may repoint the texture at the
        /// destination folder or give it a new file name.
        /// </summary>
        public static void CopyTextureFiles(LCMaterial material, string destTextureFolderPath) {
            if (material.DiffuseTexture != null) {
                CopyTextureTo(material.DiffuseTexture, destTextureFolderPath);
            }
            if (material.OpacityTexture != null) {
                CopyTextureTo(material.OpacityTexture, destTextureFolderPath);
            }
            if (material.SpecularTexture != null) {
                CopyTextureTo(material.SpecularTexture, destTextureFolderPath);
            }
        }
        /// <summary>
        /// Copy texture files to a new directory.
        /// </summary>
        /// <param name="destTextureFolderPath">the destination folder path.</param>
        private static void CopyTextureTo(LCTexture texture, string destTextureFolderPath) {
            // Take the path and name before SetFolderPathName or SetFileName below change the
            // texture.
            string originFilePath = texture.FullPath;
            string textureFileName = texture.GetFileName();
            //exists and isnt a directory
            if (!File.Exists(originFilePath)) {
                // A source file that is not there is skipped without error, and the texture keeps
                // its old location.
                return;
            }
            string destFileName = Path.Combine(destTextureFolderPath, textureFileName);
            //create if not exist
            LCFileManager.CreateIfNotExist(destTextureFolderPath, FileAttributes.Directory);
            //not the same
            if (destFileName.Equals(originFilePath, StringComparison.InvariantCultureIgnoreCase)) {
                // Comparison ignores case, so a texture already in the destination folder is
                // neither copied onto itself nor repointed.
                return;
            }
            //change the dir to new directory
            texture.SetFolderPathName(destTextureFolderPath);
            //final destination file exists
            if (File.Exists(destFileName)) {
                //get hash values of files
                int destFileHashValue = Helper.ComputeHash(File.ReadAllBytes(destFileName));
                // Equal hashes are taken as the same content, so the existing file is reused under
                // its name instead of being copied.
                int originFileHashValue = Helper.ComputeHash(File.ReadAllBytes(originFilePath));
                //compare hash values, if they are equal we dont copy it
                if (destFileHashValue == originFileHashValue) {
                    return;
                }
                //get unique file name
                destFileName = LCFileManager.GetUniqueFileName(destTextureFolderPath, textureFileName);
                //change the file name
                string newTextureFileName = Path.GetFileName(destFileName);
                // Content differs, so a free name is used; the texture is renamed only if that
                // name changed, to keep its reference matching the copied file.
                if (!textureFileName.Equals(newTextureFileName)) {
                    texture.SetFileName(newTextureFileName);
                }
            }
            //copy the file
            File.Copy(originFilePath, destFileName);

        }
    }
}
