using System;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.CameraManagement;
using AlbeDor.Engine3D.VCL.Base;

namespace AlbeDor.Engine3D.VCL.VisualComponentsManagement;

#nullable enable

/// <summary>
/// Holds the registered visual components: announces new ones to the renderer, passes their
/// state changes on as one VisualStateChanged, hands them input (the last registered first) and
/// gives them the viewport being drawn.
/// </summary>
public class VclManager : IVclManager
{
    private readonly List<VisualComponent> _components = new();
    private readonly object _lock = new();

    public event VisualComponentAddedHandler? VisualComponentAdded;

    /// <summary>
    /// Raised when any registered component changes how it looks.
    /// </summary>
    public event EventHandler? VisualStateChanged;

    public bool IsPicked
    {
        get
        {
            lock (_lock) return _components.Any(component => component.Visible && component.IsPicked());
        }
    }

    public IEnumerable<VisualComponent> GetVisualComponents()
    {
        lock (_lock) return _components.ToList();
    }

    /// <summary>
    /// Components already registered are skipped, so registering twice adds nothing.
    /// </summary>
    public void RegisterComponents(params IEnumerable<VisualComponent> vCs)
    {
        var added = new List<VisualComponent>();
        lock (_lock)
        {
            foreach (var component in vCs)
            {
                if (component == null || _components.Contains(component))
                {
                    continue;
                }

                _components.Add(component);
                added.Add(component);
            }
        }

        if (added.Count == 0)
        {
            return;
        }

        foreach (var component in added)
        {
            component.VisualStateChanged += OnComponentVisualStateChanged;
        }

        VisualComponentAdded?.Invoke(this, new VisualComponentAddedEventArgs { AddedComponents = added });
        VisualStateChanged?.Invoke(this, EventArgs.Empty);
    }

    public void UnregisterComponent(VisualComponent visualComponent)
    {
        bool removed;
        lock (_lock) removed = _components.Remove(visualComponent);

        if (!removed)
        {
            return;
        }

        visualComponent.VisualStateChanged -= OnComponentVisualStateChanged;
        VisualStateChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Gives every component the viewport, so each builds itself for it.
    /// </summary>
    public void InitComponents(ViewPort viewport)
    {
        foreach (var component in GetVisualComponents())
        {
            component.SetViewport(viewport);
        }
    }

    /// <summary>
    /// Visible components take the event from the last registered to the first, so a helper
    /// shown over others gets it first; the first one that handles it ends the round.
    /// </summary>
    public bool OnInputEvent(InputEventsArgs args)
    {
        var components = GetVisualComponents().Reverse();
        foreach (var component in components)
        {
            if (component.Visible && component.OnInputEvent(args))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Each flag selects a group: the skybox, the gizmos (every component outside the other
    /// groups), the axes, the frames and the grids.
    /// </summary>
    public void SetViewport(ViewPort viewport, bool updateOnlyVisibleComponents, bool updateSkybox, bool updateGizmo,
        bool updateAxes = false, bool updateFrames = false, bool updateGrids = false)
    {
        foreach (var component in GetVisualComponents())
        {
            if (updateOnlyVisibleComponents && !component.Visible)
            {
                continue;
            }

            var update = component.Alpha switch
            {
                VCLAlpha.Skybox => updateSkybox,
                VCLAlpha.Axes2D or VCLAlpha.Axes3D or VCLAlpha.Centroids3D => updateAxes,
                VCLAlpha.BaseVisualFrame => updateFrames,
                VCLAlpha.Grid2D or VCLAlpha.Grid3D => updateGrids,
                _ => updateGizmo
            };

            if (update)
            {
                component.SetViewport(viewport);
            }
        }
    }

    private void OnComponentVisualStateChanged(object? sender, EventArgs e)
    {
        VisualStateChanged?.Invoke(sender, e);
    }
}
