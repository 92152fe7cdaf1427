/*
 * Saves to a project folder; Load also gets the whole list and this item's index in it.
 */
using System.Collections.Generic;

namespace AlbeDor.CommonEntities.Interfaces;

public interface ISaveLoad
{
    void Save(string projectFolderPath);
    void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath);
}
