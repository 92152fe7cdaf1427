/*
 * Mutable container for engine input: the original objects, instance lists grouped by an integer
 * key, nodes and light sources. The constructor makes every collection empty rather than null.
 */
using System.Collections.Generic;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Model.Entities.Base;

namespace AlbeDor.Model.Base
{
    public class EngineData
    {
        public List<LCObject> OriginalData;
        public Dictionary<int, List<NewInstanceData>> Instances ;
        public List<Node> Nodes;
        public List<LightSource> LightSources;

        public EngineData()
        {
            OriginalData = new List<LCObject>();
            Instances = new Dictionary<int, List<NewInstanceData>>();
            Nodes = new List<Node>();
            LightSources = new List<LightSource>();
        }
    }
}
