/*
 * Links an instance id to a mesh id and a material id.
 */
using NLog;
using AlbeDor.Global;

namespace AlbeDor.Model.Base
{
    using Helper = AlbeDor.Global.Helper;
    public class ResourceData
    {
        public int InstanceId { get; set; }
        public int MeshId { get; set; }
        public int MaterialId { get; set; }

        /// <summary>
        /// Keeps the mesh and material but resets InstanceId to 0, so the clone equals the source
        /// only if the source's InstanceId was already 0.
        /// </summary>
        public ResourceData Clone()
        {
            return new ResourceData
            {
                InstanceId = 0,
                MeshId = MeshId,
                MaterialId = MaterialId
            };
        }
        /// <summary>
        /// Hashes InstanceId and MeshId only. Objects that are Equal also match on these, so
        /// hashing stays consistent even though Equals also checks MaterialId.
        /// </summary>
        public override int GetHashCode()
        {
            return Helper.CombineHashCodes(InstanceId, MeshId);
        }
        public override bool Equals(object obj) =>
            obj is ResourceData r && this.InstanceId == r.InstanceId && this.MeshId == r.MeshId && this.MaterialId == r.MaterialId;
    }
}
