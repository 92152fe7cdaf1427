/*
 * Declares the component-added delegate, the VCLAlpha kinds of visual component, and the manager
 * contract. Through that contract, components are registered and listed, input is routed, viewport
 * changes are pushed, and a pick state is reported.
 */
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.CameraManagement;
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Engine3D.VCL.Common;
using AlbeDor.Engine3D.VCL.GizmoController;
using AlbeDor.Engine3D.VCL.Interfaces;
using AlbeDor.Engine3D.VCL.Selection;
using System;
using System.Collections.Generic;
using static System.Math;
using static AlbeDor.Mathematics.LCMath;

namespace AlbeDor.Engine3D.VCL;

#nullable enable

#region Delegates for events

public delegate void VisualComponentAddedHandler(object sender, VisualComponentAddedEventArgs eventArgs);

#endregion

#region VCL interface

/// <summary>
/// Int-backed kinds from Skybox at 0 to Ruler at 23, numbered in declaration order, so inserting a
/// kind renumbers the ones after it.
/// </summary>
public enum VCLAlpha
{
        Skybox,
        Grid2D,
        Grid3D,
        Axes2D,
        Axes3D,
        LightZone,
        SensorZone,
        ContainerBox,
        BaseVisualBox,
        Route,
        Person,
        PivotPoint,
        AimingPointGizmo,
        AngleGizmo,
        AttachRotateGizmo,
        TranslateGizmo,
        ClusterDimensionsGizmo,
        ClusterScaleGizmo,
        RadiusGizmo,
        RotateGizmo,
        ScaleGizmo,
        Centroids3D,
        BaseVisualFrame,
        Ruler
}

public interface IVclManager
{
        /// <summary>
        /// Declared nullable, so it stays null while no handler is subscribed.
        /// </summary>
        event VisualComponentAddedHandler? VisualComponentAdded;

        IEnumerable<VisualComponent> GetVisualComponents();

        void RegisterComponents(IEnumerable<VisualComponent> vCs);
        
        bool OnInputEvent(InputEventsArgs args);

        /// <summary>
        /// Only the first four arguments are required. Axes, frames and grids default to false, so
        /// callers must opt in to refreshing them.
        /// </summary>
        void SetViewport
        (
                ViewPort viewport,
                bool updateOnlyVisibleComponents,
                bool updateSkybox,
                bool updateGizmo,
                bool updateAxes = false,
                bool updateFrames = false,
                bool updateGrids = false
	);
        
        /// <summary>
        /// Возвращает указатель на то, что один из VC выбран в данный момент
        /// </summary>
        bool IsPicked { get; }
}

#endregion
