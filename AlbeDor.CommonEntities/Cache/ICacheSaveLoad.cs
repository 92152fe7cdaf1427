/*
 * Contract for a named, versioned cache that exports, imports and clears its CacheSaveLoadData.
 */
using Newtonsoft.Json;

namespace AlbeDor.CommonEntities.Cache;

public interface ICacheSaveLoad
{
	int MinVersion { get; }

	int Version { get; }

	string CacheName { get; }

	CacheSaveLoadData GetData();

	void SetData(CacheSaveLoadData data);

	void Clear();
}
