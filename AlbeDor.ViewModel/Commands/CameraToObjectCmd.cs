/*
 * Moves the camera to frame the current selection. Bounds come from the selection's transformation
 * objects when there are any, otherwise from the first scene object of a standalone scene-object
 * selection. When neither case applies, the bounds stay BoundingBox.Zero. The room's positioning
 * type is passed along, with Positioning as the default when there is no room manager.
 */
using System.Linq;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;
using AlbeDor.Mathematics;

namespace AlbeDor.ViewModel.Commands
{
    class CameraToObjectCmd : CustomCommand
    {
        private readonly ISelection _selection;
        private readonly SceneManager _logicalTree;
        private readonly IRoomManager _roomManager;

        public CameraToObjectCmd(ISelection selection, SceneManager logicalTree, IRoomManager roomManager)
        {
            _selection = selection;
            _logicalTree = logicalTree;
            _roomManager = roomManager;
        }

        public override void Execute(object parameter)
        {
            var bounds = BoundingBox.Zero;
            if (_selection.TransformationObjects.Any())
            {
                bounds = _selection.GetBounds();
            }
            else if (_selection.Type == SelectionType.StandaloneSceneObject)
            {
                // In the standalone case only the first LCSceneObject in the selection is framed.
                var obj = _selection.Objects.OfType<LCSceneObject>().FirstOrDefault();
                if (obj != null)
                {
                    bounds = obj.GetBoundingBox();
                }
            }

            var positioningType = _roomManager?.CurrentRoom.RoomState.PositioningType ?? PositioningTypes.Positioning;

            _logicalTree.CameraToBoundingBox(bounds, positioningType);
        }
    }
}
