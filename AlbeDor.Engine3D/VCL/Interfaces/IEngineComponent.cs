/*
 * Contract for an engine component. It lists its entities, takes a viewport, handles input
 * returning a bool, and raises events when its visual state or viewport changes.
 */
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.CameraManagement;
using AlbeDor.Engine3D.Entities;
using System;
using System.Collections.Generic;

namespace AlbeDor.Engine3D.VCL.Interfaces;

#nullable enable

public interface IEngineComponent
{
        event EventHandler VisualStateChanged;
        event EventHandler ViewportChanged;

        IEnumerable<Entity> GetItems();
        void SetViewport(ViewPort viewport);

        #region Input events

        bool OnInputEvent(InputEventsArgs args);

        #endregion
}
