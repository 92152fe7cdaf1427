/*
 * Base for sensor entities: always persistently fixed, shown by DisplayName, and buildable from a
 * plain LCSceneEntity through the copying constructor.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.Global;

namespace AlbeDor.Model.Entities.Drawable
{
    public abstract class LCSensor : LCSceneEntity
    {
        protected LCSensor()
        { }

        /// <summary>
        /// The implicit base constructor runs first, creating empty sets and setting IsFixed, which
        /// the copy then overwrites. Children and ResourceData objects are added as the same
        /// references, not clones, so the source and the sensor share them.
        /// </summary>
        protected LCSensor(LCSceneEntity baseObject)
        {
            Id = baseObject.Id;
            Name = baseObject.Name;
            Parent = baseObject.Parent;
            Position = baseObject.Position;
            Orientation = baseObject.Orientation;
            UserScale = baseObject.UserScale;
            OriginalScale = baseObject.OriginalScale;
            PivotPoint = baseObject.PivotPoint;
            MeasurementUnits = baseObject.MeasurementUnits;
            Illuminable = baseObject.Illuminable;
            IsAlwaysFixed = baseObject.IsAlwaysFixed;
            IsFixed = baseObject.IsFixed;
            IsLocked = baseObject.IsLocked;
            IsVisible = baseObject.IsVisible;
            Bounds = baseObject.Bounds;
            Category = baseObject.Category;
            baseObject.Children.ForEach(x => AddChild(x));
            Dimension = baseObject.Dimension;
            Extrusion = baseObject.Extrusion;
            RepositoryItemId = baseObject.RepositoryItemId;
            baseObject.ResourceDataList.ForEach(x => AddResourceData(x));
        }

        /// <summary>
        /// This is property for persistent save
        /// </summary>
        [SaveLoad]
        public override bool IsAlwaysFixed
        {
            // Always reports true and discards assignments, so no setter call can clear it.
            get => true;
            set { }
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
