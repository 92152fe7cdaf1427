/*
 * Keeps a list of global pivot points and starts pivot editing by creating a fresh pivot component
 * at the origin with identity orientation. The constructor requires a selection, a gizmo processor
 * and a room manager, and throws ArgumentNullException for any null.
 */
using AlbeDor.Engine3D.VCL;
using AlbeDor.Model.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.PivotPointEditor;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.Services.PivotPointEditor
{
    public class PivotPointEditor : IPivotPointEditor
    {
        ISelection _selection;
        IGizmoProcessor _gizmoProcessor;
        IRoomManager _roomManager;

        PivotPointComponent _pivotPointComponent;
        List<Base.Pivot> _globalPivotPoints;

        public PivotPointEditor(ISelection selection, IGizmoProcessor gizmoProcessor, IRoomManager roomManager)
        {
            _selection = selection ?? throw new ArgumentNullException(nameof(selection));
            _gizmoProcessor = gizmoProcessor ?? throw new ArgumentNullException(nameof(gizmoProcessor));

            _roomManager = roomManager ?? throw new ArgumentNullException(nameof(roomManager));

            _globalPivotPoints = new List<Pivot>();
        }

        public IEnumerable<Pivot> GlobalPivotPoints => _globalPivotPoints;
        /// <summary>
        /// Null is ignored, but duplicates are not checked, so the same pivot can be added more
        /// than once.
        /// </summary>
        public void AddGlobalPivotPoint(Pivot newGlobalPivotPoint)
        {
            if (newGlobalPivotPoint == null)
                return;
            _globalPivotPoints.Add(newGlobalPivotPoint);
        }

        public void RemoveGlobalPivotPoint(Pivot globalPivotPoint)
        {
            if (globalPivotPoint == null)
                return;
            // List.Remove deletes only the first match, so a pivot added twice needs two removals.
            if (_globalPivotPoints.Contains(globalPivotPoint))
                _globalPivotPoints.Remove(globalPivotPoint);
        }

        public void StartEditPivotPoint()
        {
            // Each call replaces any earlier component with a new one reset to zero position and
            // identity rotation.
            _pivotPointComponent = new PivotPointComponent();
            _pivotPointComponent.Position = System.Numerics.Vector3.Zero;
            _pivotPointComponent.Orientation = System.Numerics.Quaternion.Identity;
        }
    }
}
