/*
 * Ruler tool for the 3D scene: while visible it maps mouse positions onto the scene through the
 * engine and feeds them to a ruler engine component, and it hides itself, clearing the ruler, on a
 * key press, when the selection gains objects, when the room changes, or when the room state's
 * manipulation type is no longer Ruler.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.VCL;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;
using System;
using AlbeDor.CommonEntities.Enums;

namespace AlbeDor.ViewModel.Blocks.Components
{
	public class RulerComponentVM : BaseComponentVM, IDisposable
	{
		private readonly SceneManager _sceneManager;
		private readonly IRoomManager _roomManager;
		private readonly IProjectManager _projectManager;
		private readonly ISelection _selection;
		private readonly RulerVclComponent _rulerVclComponent;

		public RulerComponentVM(SceneManager sceneManager, IRoomManager roomManager, IProjectManager projectManager, ISelection selection)
		{
			_sceneManager = sceneManager ?? throw new System.ArgumentNullException(nameof(sceneManager));
			_roomManager = roomManager ?? throw new System.ArgumentNullException(nameof(roomManager));
			_projectManager = projectManager ?? throw new System.ArgumentNullException(nameof(projectManager));
			_selection = selection ?? throw new System.ArgumentNullException(nameof(selection));
			
			this.IsMouseNeeded = true;
			this.IsControlsNeeded = true;

			_rulerVclComponent = new RulerVclComponent();
			_component = _rulerVclComponent;
			_sceneManager.Engine.RegisterVcl(this._component);
			
			_selection.Changed += SelectionChanged;
			// Only the room current at construction is watched for manipulation-type changes.
			_roomManager.CurrentRoom.RoomState.ManipTypeSelLevelChanged += RoomStateManipTypeSelLevelChanged;
			_roomManager.RoomChanged += RoomManagerOnRoomChanged;
		}
		private void RoomManagerOnRoomChanged(Room room)
		{
			CancelOperation();
		}
		private void RoomStateManipTypeSelLevelChanged(object sender, Model.Rooms.RoomStateChangedEventArgs e)
		{
			CancelOperation();
		}
		
		private void CancelOperation()
		{
			// Events that leave the manipulation type at Ruler keep the ruler open.
			if (_roomManager.CurrentRoom.RoomState.ManipulationType != ManipulationTypes.Ruler)
			{
				Hide();
			}
		}
		private void SelectionChanged(object? sender, EventArgs e)
		{
			if (!IsVisible)
			{
				return;
			}
			if (_selection.Objects.Count > 0)
			{
				Hide();
			}
		}

		public override void OnMouseEvent(InputEventsArgs me)
		{
			if (!IsVisible)
			{
				return;
			}
			var mouseTransform = this._sceneManager.Engine.GetAttachTransform(me.Location, _projectManager.SceneWidth, _projectManager.SceneLength, null);
			// A zero position is taken as no hit on the scene, and the event is dropped.
			if (mouseTransform.Position == System.Numerics.Vector3.Zero)
			{
				return;
			}

			// A move with no button down goes to the component's OnMouseClick; every other event
			// that reaches here goes to OnMouseMove.
			if (me.Type == InputEventType.MouseMove && me.Down == false)
			{
				_rulerVclComponent.OnMouseClick(mouseTransform.Position);
				return;
			}
			
			_rulerVclComponent.OnMouseMove(mouseTransform.Position);
		}
		public override void Show()
		{
			// The selection is cleared before IsVisible turns true, so the ruler starts with no
			// selected objects.
			HistoryCommandBuilder.Current.ClearSelection();
			_sceneManager.Engine.SetShowRuler(true);
			base.Show();
		}
		public override void Hide()
		{
			_sceneManager.Engine.SetShowRuler(false);
			_rulerVclComponent.Clear();
			base.Hide();
		}

		public override void OnControlsEvent(InputEvent ie)
		{
			if (!IsVisible)
			{
				return;
			}
			base.OnControlsEvent(ie);
			if (ie.Type == InputEventType.Key)
			{
				// Any key event closes the ruler.
				Hide();
			}
		}

		public void Dispose()
		{
			this.Hide();
			_sceneManager.Engine.UnregisterVcl(this._component);
		}
	}
}
