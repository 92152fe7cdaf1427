using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Model.Utils.Collections;

namespace AlbeDor.Model.Entities.Playing
{
    /// <summary>
    /// A time line of units inside a scenario. The tasks of a scenario play side by side.
    /// </summary>
    public class ScenarioTask : Sequence<Unit>
    {
        /// <summary>
        /// Copies the task with copies of its units at the same starts.
        /// </summary>
        public override LCObject Clone(BaseLCObjectsManager lcObjectsManager, LCObject parent)
        {
            var clone = new ScenarioTask
            {
                Id = lcObjectsManager.GetNewCurrentId(),
                Name = Name,
                Parent = parent as IPlayingEntity,
            };
            CopyRasterParams(clone);
            CloneSequence(clone, lcObjectsManager);
            return clone;
        }
    }
}
