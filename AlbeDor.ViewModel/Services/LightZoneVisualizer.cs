/*
 * Shows a light-zone component for the selected lamp, driven by selection changes and by the
 * current room's light-zone visibility setting. Each refresh hides and discards every existing
 * component. Then, unless visibility is Hide, it creates and shows a component if exactly one lamp
 * is selected, directly or through selected clusters, and that lamp's photometry has a texture. On
 * a room change, it moves its visibility subscription from the old room to the new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Blocks.Components;

namespace AlbeDor.ViewModel.Services
{
	public class LightZoneVisualizer
	{
		#region private fields

		private readonly SceneManager _logicalTree;
		private readonly ISelection _selection;
		/// <summary>
		/// Holds only the components currently shown; it is emptied at the start of every refresh.
		/// </summary>
		private readonly Dictionary<LCLamp, LightZoneComponentVM> _componentsByLamp;

		private Room _currentRoom;
		private LightZoneVisibility _currentLightZoneVisibility;

		#endregion

		public LightZoneVisualizer(SceneManager logicalTree, ISelection selection, IRoomManager roomManager)
		{
			_logicalTree = logicalTree ?? throw new ArgumentNullException(nameof(logicalTree));
			_selection = selection ?? throw new ArgumentNullException(nameof(selection));
			if (roomManager == null)
			{
				throw new ArgumentNullException(nameof(roomManager));
			}

			_componentsByLamp = new Dictionary<LCLamp, LightZoneComponentVM>();
			_selection.Changed += OnSelectionChanged;
			roomManager.RoomChanged += OnRoomChanged;
		}

		#region private methods

		private void OnSelectionChanged(object sender, EventArgs e)
		{
			ShowLightZone();
		}

		private void ShowLightZone()
		{
			RemoveAllVclComponents();
			if (_currentLightZoneVisibility == LightZoneVisibility.Hide) return;

			var lamps = GetLamps();
			// Selecting one lamp, or one cluster containing a single lamp, gives a count of 1. Two
			// lamps, or a cluster of three, show nothing.
			if (lamps.Count != 1) return;

			foreach (var instance in lamps)
			{
				if (!_componentsByLamp.ContainsKey(instance))
				{
					if (instance.Luminary.Photometry.Texture == null) continue;
					CreateComponent(instance);
					_componentsByLamp[instance].Show();
				}
			}
		}

		private void OnRoomChanged(Room room)
		{
			if (_currentRoom != null)
			{
				_currentRoom.RoomState.LightZoneVisibilityChanged -= OnLightZoneVisibilityChanged;
			}

			_currentRoom = room;
			if (_currentRoom != null)
			{
				// Applies the new room's visibility at once; if it equals the cached value, no
				// refresh happens.
				OnLightZoneVisibilityChanged(_currentRoom.RoomState.LightZoneVisibility);
				_currentRoom.RoomState.LightZoneVisibilityChanged += OnLightZoneVisibilityChanged;
			}
		}

		private void OnLightZoneVisibilityChanged(object sender, EventArgs e)
		{
			OnLightZoneVisibilityChanged(_currentRoom.RoomState.LightZoneVisibility);
		}

		private void OnLightZoneVisibilityChanged(LightZoneVisibility lightZoneVisibility)
		{
			// Notifications that do not change the cached value do not trigger a refresh.
			if (_currentLightZoneVisibility == lightZoneVisibility) return;

			_currentLightZoneVisibility = lightZoneVisibility;
			ShowLightZone();
		}

		private List<LCLamp> GetLamps()
		{
			var lamps = _selection.Objects.OfType<LCLamp>().ToList();
			foreach (var cluster in _selection.Objects.OfType<LCBaseCluster>())
			{
				lamps.AddRange(cluster.GetInstances().OfType<LCLamp>());
			}

			return lamps;
		}

		private void CreateComponent(LCLamp lamp)
		{
			var item = new LightZoneComponentVM(lamp, _logicalTree);
			_componentsByLamp.Add(lamp, item);
		}

		private void RemoveAllVclComponents()
		{
			foreach (var component in _componentsByLamp)
			{
				component.Value.Hide();
			}

			_componentsByLamp.Clear();
		}

		#endregion
	}
}
