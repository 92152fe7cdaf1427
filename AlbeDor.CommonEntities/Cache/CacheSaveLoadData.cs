/*
 * Holds a nullable payload object together with an integer version number.
 */
using System;

namespace AlbeDor.CommonEntities.Cache
{
    public class CacheSaveLoadData
    {
        public int Version { get; set; }

        public object? Data { get; set; }
    }
}
