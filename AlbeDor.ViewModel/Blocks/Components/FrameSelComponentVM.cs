/*
 * Turns a rectangle dragged on screen into a selection. The constructor registers a SelectionFrame
 * with the engine and listens to its Changed event. Mouse events only record the cursor, which
 * Show passes to the frame as its starting point. On each frame change, the engine is asked for
 * the instances inside the frame. Their scene object ids are then narrowed to what the current
 * room's viewports allow selecting, and the result is sent to the history command builder as the
 * new selection.
 */
using System;
using System.Numerics;
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.VCL;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.Blocks.Components
{
    public class FrameSelComponentVM : BaseComponentVM
    {
        /// <summary>
        /// Last cursor location seen by OnMouseEvent; Show uses it as the anchor corner of the
        /// frame.
        /// </summary>
        private Vector2 _mousePos;
        private readonly ISelection _selection;
        private readonly SceneManager _logicalTree;
        private readonly IRoomManager _roomManager;

        public FrameSelComponentVM(ISelection selection, SceneManager logicalTree, IRoomManager roomManager)
        {
            _selection = selection ?? throw new ArgumentNullException(nameof(selection));
            _logicalTree = logicalTree ?? throw new ArgumentNullException(nameof(logicalTree));
            _roomManager = roomManager ?? throw new ArgumentNullException(nameof(roomManager));

            // The SelectionFrame property casts _component, so _component must stay a
            // SelectionFrame for the life of this object.
            _component = new SelectionFrame();
            
            _logicalTree.Engine.RegisterVcl(SelectionFrame);
            SelectionFrame.Changed += SelectionFrameOnChanged;

            IsControlsNeeded = true;
            IsMouseNeeded = true;
        }

        private SelectionFrame SelectionFrame => (SelectionFrame)_component;

        public override void Show()
        {
            SelectionFrame.Activate(_mousePos);
            base.Show();
        }

        public override void OnMouseEvent(InputEventsArgs me)
        {
            _mousePos = me.Location;
        }

        public override void OnControlsEvent(InputEvent ie)
        {
            var keyboardArgs = new InputEventsArgs();
            keyboardArgs.FromKeyboard(ie);
        }

        private void SelectionFrameOnChanged(object sender, Engine3D.VCL.Selection.FrameChangedEventArgs e)
        {
            // Hiding on completion does not return early, so the final frame still produces a
            // selection.
            if (e.Completed) Hide();
            // In whole select mode the engine returns only objects lying entirely inside the
            // frame.
            bool byLevelTopCluster =_roomManager.CurrentRoom.RoomState.SelectMode==SelectMode.Whole;

            // The flag is true only in Whole select mode; in any other mode the engine gets false.
            var instanceIds = _logicalTree.Engine.GetObjectsByFrame(e.LeftTop, e.RightBottom, byLevelTopCluster);

            var objects = _logicalTree.GetSceneObjectsIdByInstanceId(instanceIds);

            var objectWithLinks = _roomManager.CurrentRoom.GetSelectableSceneObjectsFromViewPorts(objects);
            HistoryCommandBuilder.Current.SelectObjects(objectWithLinks, true);
        }
    }
}
