/*
 * Shows a motion sensor's detection zone, built once from its polar and azimuth angles, zone
 * orientation and size; while visible it listens to position and orientation changes of the sensor
 * and of its parent and copies their transforms to the zone.
 */
using AlbeDor.CommonEntities;
using AlbeDor.Engine3D.VCL;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.LT;
using AlbeDor.ViewModel.Base;
using System;

namespace AlbeDor.ViewModel.Blocks.Components
{
	public class SensorZoneComponentVM : BaseComponentVM, IDisposable
	{
		private readonly LCMotionSensor _sensor;
		private SceneManager _logicalTree;
		private SensorZoneComponent _sensorZoneComponent;

		/// <summary>
		/// Guards Subscription and Unsubscription so repeated Show or Hide calls neither double the
		/// handlers nor remove ones that were never added.
		/// </summary>
		private bool _isSubscription;

		public SensorZoneComponentVM(	LCMotionSensor sensor, SceneManager logicalTree)
		{
			_logicalTree = logicalTree ?? throw new ArgumentNullException(nameof(logicalTree));
			_sensor = sensor ?? throw new ArgumentNullException(nameof(sensor));
			_sensorZoneComponent = new SensorZoneComponent(sensor.PolarAngle1,
				sensor.PolarAngle2, sensor.AzimuthAngle, sensor.ZoneOrientation, sensor.ZoneSize);
			_component = _sensorZoneComponent;
			_logicalTree.Engine.RegisterVcl(this._component);
		}

		public override void Show()
		{
			Subscription();
			// The zone is synced immediately, since changes made while hidden were not tracked.
			OnTransformChanged();
			base.Show();
		}
		public override void Hide()
		{
			Unsubscription();
			base.Hide();
		}

		void OnTransformChanged(object sender, EventArgs e)
		{
			OnTransformChanged();
		}


		void OnTransformChanged()
		{
			_sensorZoneComponent.Transform = _sensor.GetTransforms();
			// Without a parent the zone's parent transform is left as it was.
			if (_sensor.Parent != null)
			{
				_sensorZoneComponent.ParentTransform = _sensor.Parent.GetTransforms();
			}
		}

		void Unsubscription()
		{
			if (_isSubscription)
			{
				_sensor.OrientationChanged -= OnTransformChanged;
				_sensor.PositionChanged -= OnTransformChanged;
				if (_sensor.Parent != null)
				{
					_sensor.Parent.PositionChanged -= OnTransformChanged;
					_sensor.Parent.OrientationChanged -= OnTransformChanged;
				}
				_isSubscription = false;
			}
		}
		void Subscription()
		{
			if (!_isSubscription)
			{
				_sensor.OrientationChanged += OnTransformChanged;
				_sensor.PositionChanged += OnTransformChanged;
				if (_sensor.Parent != null)
				{
					_sensor.Parent.PositionChanged += OnTransformChanged;
					_sensor.Parent.OrientationChanged += OnTransformChanged;
				}

				_isSubscription = true;
			}
		}

		public void Dispose()
		{
			// Unregistering from the engine follows hiding, so the handlers are removed first.
			if (IsVisible)
				this.Hide();
			
			_logicalTree.Engine.UnregisterVcl(this._component);
		}
	}
}
