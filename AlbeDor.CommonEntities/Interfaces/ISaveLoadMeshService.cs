/*
 * Loads and saves mesh and material lists in a project folder. Each load reports problems through
 * its withErrors flag, and only LoadMaterials makes its ids optional.
 */
using AlbeDor.CommonEntities.Cache;
using System.Collections.Generic;

namespace AlbeDor.CommonEntities.Interfaces;

public interface ISaveLoadMeshService
{
	List<LCMesh> LoadMeshes(string projectFolderPath, IEnumerable<int> ids, out bool withErrors);

	List<LCMaterial> LoadMaterials(string projectFolderPath, out bool withErrors, IEnumerable<int> ids = null);

	void SaveMeshes(List<LCMesh> meshes, string projectFolderPath);

	void SaveMaterials(List<LCMaterial> materials, string projectFolderPath);
}
