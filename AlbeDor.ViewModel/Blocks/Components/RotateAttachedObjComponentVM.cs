/*
 * Drives a rotation gizmo for an attached scene object. UpdateGizmoParams must run first to place
 * the gizmo and record the object's starting pivot and selection transforms; each gizmo move then
 * sends a rotation in the local reference system to the gizmo processor, and a mouse press and
 * release bracket the drag as one transformation and one history container. After the first drag,
 * a later change of the selection's transform box can reposition the gizmo and always hides it.
 */
using System;
using System.Collections.Generic;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.VCL;
using AlbeDor.Engine3D.VCL.GizmoController;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils.CustomEventArgs;

namespace AlbeDor.ViewModel.Blocks.Components
{
	public class RotateAttachedObjComponentVM
	{
		private bool _isVisible = false;
		private readonly AttachRotateBox _attachRotateBox;
		private readonly SceneManager _sceneManager;
		private readonly ISelection _selection;
		private readonly IRoomManager _roomManager;
		private readonly IGizmoProcessor _gizmoProcessor;
		
		private Transforms _previousGizmoTransform;
		private Dictionary<int, Transforms> _initPivotTransform;
		private Dictionary<int, Transforms> _lcObjectInitCenterTransform;
		private Transforms _initGizmoTransform;
		private LCSceneObject _currentSceneObject;

		public RotateAttachedObjComponentVM(SceneManager sceneManager, IGizmoProcessor gizmoProcessor,
			ISelection selection, IRoomManager roomManager)
		{
			_sceneManager = sceneManager;
			_gizmoProcessor = gizmoProcessor;
			_selection = selection;
			_roomManager = roomManager;
			_attachRotateBox = new AttachRotateBox();
			_attachRotateBox.GizmoChanged += AttachRotateBox_GizmoChanged;
			_attachRotateBox.GizmoLeftMouseDown += OnGizmoLeftMouseDown;
			_attachRotateBox.GizmoLeftMouseUp += OnGizmoLeftMouseUp;
			_attachRotateBox.Transform = Transforms.Identity();
			_sceneManager.Engine.RegisterVcl(_attachRotateBox);
		}

		public VclComponent VclComponent { get { return _attachRotateBox; } }

		public bool IsVisible
		{
			get
			{
				return _isVisible;
			}
			set
			{
				_isVisible = value;
				if (IsVisible)
				{
					_attachRotateBox.Activate();
				}
				else
				{
					// Hiding forgets the object, so UpdateGizmoParams must run again before the
					// next use.
					_currentSceneObject = null;
					_attachRotateBox.Deactivate();
				}
				_attachRotateBox.Visible = _isVisible;
			}
		}

		public void UpdateGizmoParams(Transforms transform, LCSceneObject currentSceneObject)
		{
			_currentSceneObject = currentSceneObject;
			_attachRotateBox.Transform = transform;
			_initGizmoTransform = _attachRotateBox.Transform;
			_initPivotTransform = new Dictionary<int, Transforms>();
			_initPivotTransform.Add(_currentSceneObject.Id, _currentSceneObject.PivotPoint.GetTransforms());
			_lcObjectInitCenterTransform = new Dictionary<int, Transforms>();
			_lcObjectInitCenterTransform.Add(_currentSceneObject.Id, currentSceneObject.GetSelectionTransforms());
		}

		public void UpdateGizmoRotateStep(float rotateStep)
		{
			this._attachRotateBox.RotateStep = rotateStep;
		}

		void AttachRotateBox_GizmoChanged(GizmoChangedEventArgs args)
		{
			if (!IsVisible)
			{
				return;
			}
			// Unsubscribing for the duration keeps any transform-box change raised during
			// processing from reaching Selection_TransformBoxChanged, which would hide the gizmo
			// mid-drag; re-adding at the end also makes this the place where that handler is first
			// attached.
			_selection.TransformBoxChanged -= Selection_TransformBoxChanged;
			var ma = new ManipulationArgs()
			{
				InitGizmoValue = _initGizmoTransform,
				GizmoNewValue = new Transforms(args.Position, args.Orientation, args.Scale),
				GizmoPreviousValue = _previousGizmoTransform,
				LcObjectInitValues = _initPivotTransform,
				LcObjectInitCenter = _lcObjectInitCenterTransform
			};
			if (_selection.Objects.Count > 0)
			{
				_gizmoProcessor.ProcessGizmoOut(ManipulationTypes.Rotate, ma, ReferenceSystems.Local);
			}
			// Stored so the next move reports it as GizmoPreviousValue.
			_previousGizmoTransform = new Transforms(args.Position, args.Orientation, args.Scale);
			_selection.TransformBoxChanged += Selection_TransformBoxChanged;
		}
		void Selection_TransformBoxChanged(object? sender, TransformsEventArgs e)
		{
			if (!IsVisible)
			{
				return;
			}
			// An identity transform skips repositioning but still hides the gizmo.
			if (!e.Transforms.Equals(Transforms.Identity()))
			{
				var parameters = new GizmoParametersPreparer(_selection, _roomManager).GetParameters(ManipulationTypes.Rotate,_currentSceneObject);
				_previousGizmoTransform = parameters.Transform;
				_initPivotTransform = new Dictionary<int, Transforms>();
				_lcObjectInitCenterTransform = new Dictionary<int, Transforms>();
				// Starting values are rebuilt for every transformation object; a repeated id would
				// make Dictionary.Add throw.
				foreach (var selectionTransformationObject in _selection.TransformationObjects)
				{
					_initPivotTransform.Add(selectionTransformationObject.Id, selectionTransformationObject.PivotPoint.GetTransforms());
					_lcObjectInitCenterTransform.Add(selectionTransformationObject.Id, selectionTransformationObject.GetSelectionTransforms());
				}
				
				// The gizmo keeps the object's global orientation rather than the one from the
				// prepared parameters.
				parameters.Transform.Orientation = _currentSceneObject.GetGlobalTransforms(null).Orientation;
				_attachRotateBox.Transform = parameters.Transform;
			}
			IsVisible = false;
		}
		void OnGizmoLeftMouseDown()
		{
			// Opening the container on press and closing it on release places the rotation steps
			// of one drag inside one history container.
			_sceneManager.StartTransformation();
			HistoryCommandBuilder.Current.OpenContainer();
		}
		void OnGizmoLeftMouseUp()
		{
			_sceneManager.EndTransformation();
			HistoryCommandBuilder.Current.CloseContainer(null, true, true);
		}
	}
}
