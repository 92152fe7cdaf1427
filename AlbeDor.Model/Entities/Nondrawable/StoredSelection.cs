using AlbeDor.Model.Entities.Base;

namespace AlbeDor.Model.Entities.Nondrawable
{
    /// <summary>
    /// A named set of scene objects the user stored to select them again later.
    /// </summary>
    public class StoredSelection : LCGroup<LCSceneObject>
    {
        public StoredSelection()
        {
        }
    }
}
