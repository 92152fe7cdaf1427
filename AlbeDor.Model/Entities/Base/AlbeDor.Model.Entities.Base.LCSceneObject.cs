/*
 * Abstract scene-tree node holding local position, orientation, two-part scale, bounds and a
 * pivot, linked to a parent so transforms compose up the hierarchy. Setters raise change events,
 * and pivot events are forwarded as this object's own. Save stores the parent as an id that Load
 * resolves by scanning the loaded object list; BaseClone copies state into new instances for the
 * subclasses' Clone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Runtime.Versioning;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Mathematics;

namespace AlbeDor.Model.Entities.Base
{
	public abstract class LCSceneObject : LCLayeredObject, ISaveLoad
	{
		/// <summary>
		/// Parent id written by Save and read by Load; 0 or less means no parent.
		/// </summary>
		[SaveLoad]
		protected int SaveParentId;

		/// <summary>
		/// Scale is OriginalScale times UserScale; unit changes in RecalculateScale alter only this
		/// original part.
		/// </summary>
		private Vector3 _originalScale = Vector3.One;

		private Vector3 _userScale = Vector3.One;

		private Pivot _pivot;

		private Vector3 _position = Vector3.Zero;

		private Quaternion _orientation = Quaternion.Identity;

		private Dimension _dimension;

		private LCSceneObject _parent;

		private bool _isFixed;

		[SaveLoad]
		public MeasureUnits MeasurementUnits { get; set; } = MeasureUnits.Meters;


		public event EventHandler PositionChanged;

		public event EventHandler OrientationChanged;

		public event EventHandler ScaleChanged;

		public event Action ParentChanged;

		public event EventHandler IsFixedChanged;

		protected LCSceneObject()
		{
			// Assigned through the setter so the pivot's change events are forwarded from the
			// start.
			PivotPoint = new AlbeDor.Model.Base.Pivot();
			_isFixed = false;
		}

		private void Pivot_OrientationChanged(Quaternion obj)
		{
			OrientationChanged?.Invoke(this, EventArgs.Empty);
		}

		private void Pivot_PositionChanged(Vector3 obj)
		{
			PositionChanged?.Invoke(this, EventArgs.Empty);
		}

		[SaveLoad]
		public Pivot PivotPoint
		{
			get
			{
				if (_pivot == null)
				{
					_pivot = new Pivot();
				}
				return _pivot;
			}
			protected set
			{
				if (_pivot != null)
				{
					Pivot pivot = _pivot;
					if (pivot != null)
					{
						pivot.PositionChanged -= Pivot_PositionChanged;
						pivot.OrientationChanged -= Pivot_OrientationChanged;
					}
				}
				_pivot = value;
				if (_pivot != null)
				{
					_pivot.PositionChanged += Pivot_PositionChanged;
					_pivot.OrientationChanged += Pivot_OrientationChanged;
				}
			}
		}

		public abstract List<LCSceneObject> GetChildren();

		public abstract Transforms GetSelectionTransforms();

		public virtual void Clear()
		{
			// Setting null unhooks the pivot, and the next read creates a fresh default one;
			// clearing Parent also detaches this entity from its old parent.
			PivotPoint = null;
			Parent = null;
		}

		[SaveLoad]
		public Vector3 Position
		{
			get
			{
				return _position;
			}
			set
			{
				if (!(_position == value))
				{
					_position = value;
					PositionChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public Vector3 PositionWithPivot
		{
			get
			{
				if (PivotPoint != null)
				{
					// Combines the stored position with the pivot's full transforms, while the
					// orientation below uses only the pivot's orientation.
					return TransformHelper.GetPositionInParentCoordinate(_position, PivotPoint.GetTransforms());
				}
				return _position;
			}
		}

		[SaveLoad]
		public Quaternion Orientation
		{
			get
			{
				return _orientation;
			}
			set
			{
				if (!(_orientation == value))
				{
					_orientation = value;
					OrientationChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public Quaternion OrientationWithPivot
		{
			get
			{
				if (PivotPoint != null)
				{
					return TransformHelper.GetOrientationInParentCoordinate(_orientation, PivotPoint.Orientation);
				}
				return _orientation;
			}
		}

		/// <summary>
		/// Component-wise: OriginalScale (2, 2, 2) and UserScale (0.5, 1, 1) give Scale (1, 2, 2).
		/// </summary>
		public Vector3 Scale => OriginalScale * UserScale;

		[SaveLoad]
		public Vector3 OriginalScale
		{
			get
			{
				return _originalScale;
			}
			// Raises ScaleChanged on every assignment, even when the value is unchanged.
			set
			{
				_originalScale = value;
				ScaleChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		[SaveLoad]
		public Vector3 UserScale
		{
			get
			{
				return _userScale;
			}
			set
			{
				_userScale = value;
				ScaleChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public Dimension Dimension
		{
			get
			{
				return _dimension;
			}
			set
			{
				// A changed dimension raises the name-change notification; this class has no
				// separate dimension event.
				if (value.Equals(_dimension))
				{
					return;
				}
				_dimension = value;
				OnNameChanged();
			}
		}

		[SaveLoad]
		public bool IsFixed
		{
			get
			{
				return _isFixed;
			}
			set
			{
				if (_isFixed != value)
				{
					_isFixed = value;
					IsFixedChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public BoundingBox Bounds { get; set; }

		/// <summary>
		/// Bounds as saved, by its two corners.
		/// </summary>
		[SaveLoad]
		private Vector3[] BoundsCorners
		{
			get => [Bounds.Minimum, Bounds.Maximum];
			set => Bounds = new BoundingBox(value[0], value[1]);
		}

		public LCSceneObject Parent
		{
			get
			{
				return _parent;
			}
			set
			{
				// The field is set for any object, but child lists and ParentChanged are
				// maintained only when this object is an LCSceneEntity; ParentChanged fires only
				// when the new parent is an entity, not on detaching to null.
				LCSceneEntity self = this as LCSceneEntity;
				LCSceneEntity oldParent = _parent as LCSceneEntity;
				_parent = value;
				if (self == null)
				{
					return;
				}
				if (oldParent != value)
				{
					oldParent?.RemoveChild(self);
				}
				LCSceneEntity newParent = _parent as LCSceneEntity;
				if (newParent != null)
				{
					newParent.AddChild(self);
					ParentChanged?.Invoke();
				}
			}
		}

		public Transforms GetParentGlobalTransformation()
		{
			if (Parent != null)
			{
				return Parent.GetGlobalTransforms(null);
			}
			return Transforms.Identity();
		}

		[SaveLoad]
		public override int ParentId => Parent?.Id ?? 0;

		public Transforms GetGlobalTransforms(LCSceneObject parentLimit = null)
		{
			return GetGlobalTransforms(pivotPoint: false, parentLimit);
		}

		public Transforms GetPivotGlobalTransforms()
		{
			return GetGlobalTransforms(pivotPoint: true, parentLimit: null);
		}

		private Transforms GetGlobalTransforms(bool pivotPoint, LCSceneObject parentLimit)
		{
			List<Transforms> list = new List<Transforms>();
			list.Add(pivotPoint ? PivotPoint.GetTransforms() : GetTransforms());
			// With parentLimit equal to this, only the object's own transforms are used; otherwise
			// ancestors are added nearest first, stopping before parentLimit or at the root, and
			// also after a parent that is not an LCSceneEntity.
			if (parentLimit != this)
			{
				for (LCSceneObject current = this; current != null && current.Parent != null; current = current.Parent as LCSceneEntity)
				{
					if (current.Parent == parentLimit)
					{
						break;
					}
					list.Add(current.Parent.GetTransforms());
				}
			}
			Matrix4x4 matrix = Matrix4x4.Identity;
			foreach (Transforms item in list)
			{
				// Under the row-vector convention of System.Numerics this applies local transforms
				// before parent ones: for self under A under root the result is self * A * root.
				matrix *= item.GetMatrix();
			}
			return new Transforms(matrix);
		}

		public virtual Vector3 GetSize()
		{
			// Local bounds size scaled by this object's own Scale, without any parent transforms.
			return Scale * Bounds.GetSize();
		}

		public abstract BoundingBox GetBoundingBox();

		public Vector3 GetGlobalOrientedSize()
		{
			return GetBoundingBox().GetSize();
		}

		public BoundingBox GetNotTransformedBoundingBox()
		{
			List<BoundingBox> list = new List<BoundingBox>();
			foreach (LCSceneObject child in GetAllChildren<LCSceneObject>())
			{
				// Zero-size boxes are skipped; each child's bounds are mapped by its transforms up
				// to but not including this object, so the union lies in this object's local frame
				// beside its own untransformed bounds.
				if (!(child.Bounds.GetSize() == Vector3.Zero))
				{
					list.Add(child.Bounds.GetInclusiveBox(child.GetGlobalTransforms(this).GetMatrix()));
				}
			}
			if (Bounds.GetSize() != Vector3.Zero)
			{
				list.Add(Bounds);
			}
			return BoundingBox.GetUnionBoundingBox(list);
		}

		public Transforms GetTransforms()
		{
			return new Transforms(PositionWithPivot, OrientationWithPivot, Scale);
		}

		public virtual void RecalculateScale(MeasureUnits old, MeasureUnits newV)
		{
			// Ratio of the new unit's table value to the old one's: if old maps to 1 and new to
			// 100, OriginalScale is multiplied by 100.
			float factor = (float)(Helper.UnitsToDouble[newV] / Helper.UnitsToDouble[old]);
			OriginalScale *= factor;
		}

		public abstract LCSceneObject Clone(LCSceneObject parent, bool calculateScale = true);

		public List<LCSceneObject> GetAllParents()
		{
			List<LCSceneObject> list = new List<LCSceneObject>();
			LCSceneObject current = this;
			while (current.Parent != null)
			{
				list.Add(current.Parent);
				current = current.Parent;
			}
			return list;
		}

		public override bool IsVisibleFeatureEnabled
		{
			get
			{
				if (!base.IsVisibleFeatureEnabled)
				{
					return false;
				}
				// False if this object or any ancestor has the feature turned off.
				return GetAllParents().All((LCSceneObject x) => x.IsVisibleFeatureEnabled);
			}
			set
			{
				base.IsVisibleFeatureEnabled = value;
				// Descendants are notified because their effective value depends on this one.
				GetAllChildren<LCLayeredObject>().ForEach(delegate(LCLayeredObject x)
				{
					x.RaiseIsVisibleFeatureEnabledChanged();
				});
			}
		}

		public override bool IsLockFeatureEnabled
		{
			get
			{
				if (!base.IsLockFeatureEnabled)
				{
					return false;
				}
				return GetAllParents().All((LCSceneObject x) => x.IsLockFeatureEnabled);
			}
			set
			{
				base.IsLockFeatureEnabled = value;
				GetAllChildren<LCLayeredObject>().ForEach(delegate(LCLayeredObject x)
				{
					x.RaiseIsLockFeatureEnabledChanged();
				});
			}
		}

		public virtual void Save(string projectFolderPath)
		{
			SaveParentId = ((Parent != null) ? Parent.Id : 0);
		}

		public virtual void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
		{
			// Objects saved without a parent return early and keep whatever Parent they already
			// have.
			if (SaveParentId <= 0)
			{
				return;
			}
			// Parents are looked for before this object's index; when Id is below SaveParentId the
			// scan starts at the list end. Example: Id 5 at index 10 with parent 3 scans 9 down to
			// 0, with parent 8 from Count - 1.
			indexInPrimitives--;
			int startIndex = indexInPrimitives;
			if (Id < SaveParentId)
			{
				startIndex = primitives.Count - 1;
			}
			for (int i = startIndex; i >= 0; i--)
			{
				LCSceneObject candidate = primitives[i] as LCSceneObject;
				if (candidate != null && candidate.Id == SaveParentId)
				{
					// Going through the Parent setter also registers this entity as the parent's
					// child; with no match Parent is left unchanged.
					Parent = candidate;
					break;
				}
			}
		}

		protected void BaseClone(LCSceneObject parent, LCSceneObject newSceneObject, bool calculateScale = true)
		{
			// Parent is set first, so the clone joins the new parent's child list before its state
			// is copied.
			newSceneObject.Parent = parent;
			newSceneObject.Bounds = Bounds;
			newSceneObject.Position = Position;
			newSceneObject.Orientation = Orientation;
			if (calculateScale)
			{
				// Scale is baked so the clone keeps its global size: global scale (2, 2, 2) under
				// a parent of global scale (4, 4, 4) gives OriginalScale (0.5, 0.5, 0.5), with
				// UserScale reset to one.
				Transforms globalTransforms = GetGlobalTransforms();
				newSceneObject.OriginalScale = globalTransforms.Scale;
				if (parent != null)
				{
					newSceneObject.OriginalScale /= parent.GetGlobalTransforms(null).Scale;
				}
				newSceneObject.UserScale = Vector3.One;
			}
			else
			{
				newSceneObject.OriginalScale = OriginalScale;
				newSceneObject.UserScale = UserScale;
			}
			newSceneObject.IsLocked = IsLocked;
			newSceneObject.IsVisible = IsVisible;
			newSceneObject.IsFixed = IsFixed;
			newSceneObject.Name = Name;
			newSceneObject.MeasurementUnits = MeasurementUnits;
			newSceneObject.PivotPoint.Position = PivotPoint.Position;
			newSceneObject.PivotPoint.Orientation = PivotPoint.Orientation;
		}
	}
}
