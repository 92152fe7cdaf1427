/*
 * A named schedule group that holds a list of schedules along with a dimming level, an order index
 * and flags. GetGroupObjects flattens the group into its schedules followed by each schedule's
 * items, setting each item's parent id to its schedule along the way.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;

namespace AlbeDor.Model.Entities.Schedule
{
    /// <summary> 灯光时间表分组 </summary>
    public class LCScheduleGroup : LCScheduleObject, ISaveLoad
    {
        /// <summary>
        /// parentId goes into SaveParentId, which the base class returns as ParentId; new groups
        /// start enabled with an empty schedule list.
        /// </summary>
        public LCScheduleGroup(int id, int parentId, string name, int dimmingLevel, int index, bool isCurrent, string description = "")
        {
            Id = id;
            SaveParentId = parentId;
            Name = name;
            DimmingLevel = dimmingLevel;
            Index = index;
            IsCurrent = isCurrent;
            Schedules = new List<LCSchedule>();
            Description = description;
            IsEnabled = true;
        }

        /// <summary> 顺序 </summary>
        public int Index { get; set; }

        /// <summary> 调光 </summary>
        public int DimmingLevel { get; set; }

        /// <summary> 可选 </summary>
        public bool IsCurrent { get; set; }

        /// <summary> 可选 </summary>
        public string Description { get; set; }

        /// <summary> 可选 </summary>
        public bool IsEnabled { get; set; }

        /// <summary> 灯光时间表 </summary>
        public List<LCSchedule> Schedules { get; set; }



        /// <summary> 获取组所有对象 </summary>
        public List<LCScheduleObject> GetGroupObjects()
        {
            List<LCScheduleObject> groupObjectList = new();
            // Resulting order is all schedules first, then each schedule's items in turn: two
            // schedules with 2 and 3 items give [S1, S2, a1, a2, b1, b2, b3].
            groupObjectList.AddRange(Schedules);

            foreach (var schedule in Schedules)
            {
                foreach (var item in schedule.ScheduleItems)
                {
                    // Overwrites each item's stored parent id with its schedule's Id, whatever
                    // value it held before.
                    item.SaveParentId = schedule.Id;
                }
                groupObjectList.AddRange(schedule.ScheduleItems);
            }
            return groupObjectList;
        }

        public void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
        {
        }

        public void Save(string projectFolderPath)
        {
        }
    }
}
