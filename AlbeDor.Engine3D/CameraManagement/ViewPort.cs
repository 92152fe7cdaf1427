/*
 * Represents one viewport of a window. It owns a CameraManager, a frame and a label, keeps its
 * placement and flags in a ViewportDescription, and forwards most camera queries and commands to
 * the camera manager. Origin and size setters push each value to camera manager, frame and label
 * together, while highlight and selection recolour the frame. It also reacts to its
 * ViewportSettings: a settings change updates camera state and label and asks for a redraw,
 * loading restores camera type and look, and a save request copies them back. Camera changes and
 * the current and active setters set Updated.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.CameraManagement.Cameras;
using AlbeDor.Engine3D.CameraManagement.Settings;
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.Entities.Enums;
using AlbeDor.Engine3D.Entities.GUI;
using AlbeDor.Engine3D.Entities.Settings;
using AlbeDor.Mathematics;
using AlbeDor.UI.Strings;
using Array = System.Array;

namespace AlbeDor.Engine3D.CameraManagement;
using Resources = AlbeDor.UI.Strings.Resources;

/// <summary>
/// Plain data for a viewport's placement, flags, camera features and label text; as a struct it is
/// copied on assignment.
/// </summary>
public struct ViewportDescription
{
    public string Name;
    public Vector2 Origin;
    public Vector2 Size;
    public bool Visible;
    public bool Pickable;
    public bool Highlighted;
    public bool Selected;
    public CameraFeatures CameraFeatures;
    public string LabelText;

    public ViewportDescription(string name, Vector2 origin, Vector2 size, Vector2 parentWindowSize, bool visible, bool pickable, bool highlighted, bool selected, CameraFeatures cameraFeatures, string labelText)
    {
        Name = name;
        Origin = origin;
        Size = size;
        Visible = visible;
        Pickable = pickable;
        Highlighted = highlighted;
        Selected = selected;
        CameraFeatures = cameraFeatures;
        LabelText = labelText;
    }
}

public class ViewPort
{
    private readonly int _id;
    private readonly ViewportSettings _settings;
    private readonly CameraManager _cameraManager;
    private readonly ViewportFrame _frame;
    private readonly Label _label;
    private readonly UpdateViewportItemsCallback _updateViewportItemsCallback;

    private ViewportDescription _description;
    private bool _isActivated;
    private bool _isCurrent;
    private bool _isActive;

    private Dictionary<CameraProjectionType, string> cameraProjectionTypeNames = new()
    {
        { CameraProjectionType.Perspective, "Perspective" },
        { CameraProjectionType.Ortho, "Ortho" },
    };
    /// <summary>
    /// Localized names used in the label; values missing from these maps are left out of the label
    /// text.
    /// </summary>
    private readonly Dictionary<FillMode, string> fillModeNames = new()
    {
        {FillMode.Wireframe, Resources.FillMode_Wireframe },
        {FillMode.SolidAndWireframe, Resources.FillMode_SolidAndWireframe },
        {FillMode.Solid, Resources.FillMode_Solid }
    };
    private readonly Dictionary<CameraViewType, string> cameraViewTypeNames = new()
    {
        { CameraViewType.Free,   Resources.CameraViewType_Free },
        { CameraViewType.Top,    Resources.CameraViewType_Top },
        { CameraViewType.Bottom, Resources.CameraViewType_Bottom },
        { CameraViewType.Front,  Resources.CameraViewType_Front },
        { CameraViewType.Back,   Resources.CameraViewType_Back },
        { CameraViewType.Left,   Resources.CameraViewType_Left },
        { CameraViewType.Right,  Resources.CameraViewType_Right },
    };

    public ViewPort(int id, ViewportDescription description, ViewportSettings viewportSettings, UpdateViewportItemsCallback updateViewportItemsCallback)
    {
        _id = id;
        _description = description;
        // This first handler only marks the viewport as changed; assigning to CameraChanged
        // instead of adding to it would replace it.
        CameraChanged += () =>
        {
            Updated = true;
        };


        _cameraManager = new CameraManager();
        // The lambda reads the CameraChanged field on every call, so handlers added after
        // construction are also reached.
        _cameraManager.CameraChanged += () => CameraChanged();

        // Frame and label must exist before Update(description) below, because SetOrigin, SetSize
        // and SetLabel pass values to them.
        _frame = new ViewportFrame();
        _label = new Label();

        _settings = viewportSettings;
        _settings.SettingChanged += Settings_Changed;
        _settings.UpdateCameraSettings += Settings_UpdateCameraSettings;
        _settings.SettingsLoaded += Settings_SettingsLoaded;

        _updateViewportItemsCallback = updateViewportItemsCallback;

        // While true, GetVisualComponentItems reports the frame's items.
        _isActivated = true;

        Update(description);
    }

    public System.Action CameraChanged;
    /// <summary>
    /// Set to true on a camera change, by SetCurrent and by SetActive; this class never clears it.
    /// </summary>
    public bool Updated { get; set; }

    public int GetId()
    {
        return _id;
    }

    public ViewportSettings GetSettings()
    {
        return _settings;
    }

    /// <summary>
    /// Returns a copy; changing the result does not change the viewport.
    /// </summary>
    public ViewportDescription GetDescription()
    {
        return _description;
    }

    public Label GetLabel()
    {
        return _label;
    }

    /// <summary>
    /// Only the frame gets the window size; camera and label geometry change through SetOrigin and
    /// SetSize.
    /// </summary>
    public void Update(Vector2 windowSize)
    {
        _frame?.Update(windowSize);
    }

    public void Maximize(Vector2 windowSize)
    {
        SetOrigin(Vector2.Zero);
        SetSize(windowSize);
    }

    public void Redraw()
    {
        _updateViewportItemsCallback?.Invoke(this);
    }

    private void Settings_Changed(object sender, EventArgs e)
    {
        OnSettingsChanged();
    }

    /// <summary>
    /// Casts the stored setting values to enums, applies the view type to the camera, rebuilds the
    /// label and requests a redraw through the callback.
    /// </summary>
    private void OnSettingsChanged()
    {
        var cameraViewType = (CameraViewType)_settings.ViewType.Value;
        var fillMode = (FillMode)_settings.FillMode.Value;

        _cameraManager.ChangeCameraState(cameraViewType);
        string labelText = GetLabelText(cameraViewType, fillMode);
        SetLabel(labelText);
        Redraw();
    }

    /// <summary>
    /// View type and label are applied first, then the camera type, and only then the stored eye
    /// and target, so the look goes to the camera chosen by that type.
    /// </summary>
    private void Settings_SettingsLoaded()
    {
        OnSettingsChanged();
        SetCameraType((CameraTypes)_settings.CameraType.Value);
        SetCameraLook(_settings.CameraFrom.Value, _settings.CameraTo.Value);
    }

    /// <summary>
    /// Stores camera type, eye and target; the up vector and clip size are not stored.
    /// </summary>
    private void Settings_UpdateCameraSettings()
    {
        _settings.CameraType.Value = GetCameraType();
        Look look = GetCameraLook();
        _settings.CameraFrom.Value = look.From;
        _settings.CameraTo.Value = look.To;
    }

    /// <summary>
    /// Produces "&lt;view name&gt;, &lt;fill name&gt;". An unknown view type gives only the fill
    /// name, and an unknown fill mode leaves a trailing ", ".
    /// </summary>
    private string GetLabelText(CameraViewType cameraViewType, FillMode fillMode)
    {
        string labelText = "";
        if (cameraViewTypeNames.TryGetValue(cameraViewType, out var viewTypeName))
            labelText = viewTypeName + ", ";
        if (fillModeNames.TryGetValue(fillMode, out var fillModeName))
            labelText += fillModeName;
        return labelText;
    }

    /// <summary>
    /// Origin and size are applied before the label, so the label gets the new geometry.
    /// SetHighlighted sees the previous Selected value, and SetSelected runs last and recolours the
    /// frame either way. The frame therefore ends with either the selected colour or the inactive
    /// colour.
    /// </summary>
    public void Update(ViewportDescription viewportDescription)
    {
        SetName(viewportDescription.Name);
        SetOrigin(viewportDescription.Origin);
        SetSize(viewportDescription.Size);
        SetVisibility(viewportDescription.Visible);
        SetPickability(viewportDescription.Pickable);
        SetHighlighted(viewportDescription.Highlighted);
        SetSelected(viewportDescription.Selected);
        SetCameraFeatures(viewportDescription.CameraFeatures);
        SetLabel(viewportDescription.LabelText);
    }

    /// <summary>
    /// Takes the label's geometry from the description, so it reflects whatever SetOrigin and
    /// SetSize stored last.
    /// </summary>
    private void SetLabel(string labelText)
    {
        _label.SetOrigin(GetOrigin());
        _label.SetSize(GetSize());
        _label.SetText(labelText);
    }

    public bool GetCameraReceiveInput() =>_cameraManager.GetCameraReceiveInput();
    public void SetCameraReceiveInput(bool receiveInput) => _cameraManager.SetCameraReceiveInput(receiveInput);

    public void OnInputEvent (InputSignal inputSignal) => _cameraManager.OnInputEvent (inputSignal);
    /// <summary>
    /// Once deactivated, an empty sequence is returned, so no frame items are reported.
    /// </summary>
    public IEnumerable<Entity> GetVisualComponentItems ()
    {
        if (_isActivated && _frame != null)
            return _frame.GetItems();
        return Array.Empty<Entity>();
    }

    private void SelectFrame()
    {
        _frame?.SetColor(ColorSettings.SelectedFrameColor);
    }

    private void HighlightFrame()
    {
        _frame?.SetColor(ColorSettings.HighlightedFrameColor);
    }

    private void DeactivateFrame()
    {
        _frame?.SetColor(ColorSettings.InactiveFrameColor);
    }

    private void ShowVisualComponents()
    {
      _frame?.ShowAllInstances();
    }

    private void HideVisualComponents()
    {
        _frame?.HideAllInstances();
    }

    public string GetName()
    {
        return _description.Name;
    }

    public void SetName(string newName)
    {
        _description.Name = newName;
    }

    public Vector2 GetOrigin()
    {
        return _description.Origin;
    }

    /// <summary>
    /// Keeps camera manager, frame and label at the description's origin.
    /// </summary>
    public void SetOrigin(Vector2 origin)
    {
        _description.Origin = origin;
        _cameraManager.SetViewportOrigin(_description.Origin);
        _frame?.SetOrigin(_description.Origin);
        _label?.SetOrigin(_description.Origin);
    }

    public Vector2 GetSize()
    {
        return _description.Size;
    }

    /// <summary>
    /// Keeps camera manager, frame and label at the description's size.
    /// </summary>
    public void SetSize(Vector2 size)
    {
        _description.Size = size;
        _cameraManager.SetViewportSize(_description.Size);
        _frame?.SetSize(_description.Size);
        _label?.SetSize(_description.Size);
    }

    public bool Is2DMode()
    {
        return _cameraManager.Is2DMode();
    }

    public FillMode GetFillMode()
    {
        return (FillMode)_settings.FillMode.Value;
    }

    /// <summary>
    /// Writes only the setting value; camera state and label change in OnSettingsChanged, which
    /// runs on the settings' SettingChanged event.
    /// </summary>
    public void SetFillMode(FillMode fillMode)
    {
        _settings.FillMode.Value = fillMode;
    }

    public bool IsGameModeOn()
    {
        return _cameraManager.IsGameModeOn;
    }

    public CameraFeatures GetCameraFeatures()
    {
        return _description.CameraFeatures;
    }

    public void SetCameraFeatures(CameraFeatures newCameraFeatures)
    {
        _description.CameraFeatures = newCameraFeatures;
        _cameraManager.SetCameraFeatures(newCameraFeatures);
    }

    public bool IsVisible()
    {
        return _description.Visible;
    }

    /// <summary>
    /// Stores the flag and shows or hides every frame instance to match.
    /// </summary>
    public void SetVisibility(bool visible)
    {
        _description.Visible = visible;
        if (visible) ShowVisualComponents();
        else HideVisualComponents();
    }

    public void Show()
    {
        SetVisibility(true);
    }

    public void Hide()
    {
        SetVisibility(false);
    }

    public bool IsPickable()
    {
        return _description.Pickable;
    }

    public void SetPickability(bool pickable)
    {
        _description.Pickable = pickable;
    }

    public void SetPickable()
    {
        SetPickability(true);
    }

    public void SetUnpickable()
    {
        SetPickability(false);
    }

    public bool IsHighlighted()
    {
        return _description.Highlighted;
    }

    /// <summary>
    /// While selected, only the flag changes and the selection colour stays; otherwise the frame
    /// takes the highlight or the inactive colour.
    /// </summary>
    public void SetHighlighted(bool highlighted)
    {
        _description.Highlighted = highlighted;
        if (IsSelected()) return;
        if (highlighted) HighlightFrame();
        else DeactivateFrame();
    }

    public void Highlight()
    {
        SetHighlighted(true);
    }

    public void Unhighlight()
    {
        SetHighlighted(false);
    }

    public bool IsSelected()
    {
        return _description.Selected;
    }

    /// <summary>
    /// Clearing the selection sets the inactive colour, even when Highlighted is true.
    /// </summary>
    private void SetSelected(bool selected)
    {
        _description.Selected = selected;
        if (selected) SelectFrame();
        else DeactivateFrame();
    }

    public void Select()
    {
        SetSelected(true);
    }

    public void Unselect()
    {
        SetSelected(false);
    }

    public bool IsActivated()
    {
        return _isActivated;
    }

    /// <summary>
    /// No member of this class sets _isActivated back to true.
    /// </summary>
    public void Deactivate()
    {
        _isActivated = false;
    }

    public bool IsCurrent()
    {
        return _isCurrent;
    }

    /// <summary>
    /// Also sets Updated, as SetActive does.
    /// </summary>
    public void SetCurrent(bool isCurrent)
    {
        _isCurrent = isCurrent;
        Updated = true;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public void SetActive(bool isActive)
    {
        _isActive = isActive;
        Updated = true;
    }

    public Ray GetPickRay(Vector2 mousePosition)
    {
        return _cameraManager.GetPickRay(mousePosition);
    }

    public Vector3 GetCameraTarget()
    {
        return _cameraManager.GetTarget();
    }

    public void SetCameraTarget(Vector3 target)
    {
        _cameraManager.SetTarget(target);
    }

    public Vector3? GetCameraSelectionTarget()
    {
        return _cameraManager.GetSelectionTarget();
    }

    public void SetCameraSelectionTarget(Vector3? selectionTarget)
    {
        _cameraManager.SetSelectionTarget(selectionTarget);
    }

    public void SetCameraHit(CameraHit hit)
    {
        _cameraManager.SetCameraHit(hit);
    }

    public Vector2 GetCameraViewWindowSize()
    {
        return _cameraManager.GetViewWindowSize();
    }

    public Look GetBestView()
    {
        return _cameraManager.GetBestLook();
    }

    /// <summary>
    /// The box is passed by read-only reference down to the camera manager.
    /// </summary>
    public Look GetBestView(in BoundingBox box, PositioningTypes positioningType)
    {
        return _cameraManager.GetBestLook(in box, positioningType);
    }

    public void SetBestView(in BoundingBox box, PositioningTypes positioningType)
    {
        _cameraManager.SetBestLook(in box, positioningType);
    }

    public Look GetDefaultView()
    {
        return _cameraManager.GetDefaultLook();
    }

    public void SetDefaultView(Look look)
    {
        _cameraManager.SetDefaultLook(look);
    }

    public void SetDefaultView(PositioningTypes positioningType)
    {
        _cameraManager.SetDefaultLook(positioningType);
    }

    public void SetDefaultView(Look look, PositioningTypes positioningType)
    {
        _cameraManager.SetDefaultLook(look, positioningType);
    }

    public void SetCameraLookToDefault()
    {
        _cameraManager.SetCameraLookToDefault();
    }

    public Look GetCameraLook()
    {
        return _cameraManager.GetCurrentLook();
    }

    public void SetCameraLook(Look look)
    {
        _cameraManager.SetCurrentLook(look);
    }

    /// <summary>
    /// Leaves the up vector to the camera manager's SetLook overload.
    /// </summary>
    public void SetCameraLook(Vector3 from, Vector3 to)
    {
        _cameraManager.SetLook(from, to);
    }

    public void SetCameraLook(Vector3 from, Vector3 to, Vector3 up)
    {
        _cameraManager.SetLook(from, to, up);
    }

    public Vector3 GetCurrentCameraLookFrom()
    {
        return _cameraManager.GetCurrentCameraLookFrom();
    }

    public Vector3 GetCurrentCameraActualPosition()
    {
        return _cameraManager.GetCurrentCameraActualPosition();
    }

    public Vector3 GetCameraLookTo()
    {
        return _cameraManager.GetCurrentTo();
    }

    public Vector3 GetCameraLookUp()
    {
        return _cameraManager.GetCurrentUp();
    }

    public void SetCameraLookFrom(Vector3 from)
    {
        _cameraManager.SetCurrentFrom(from);
    }

    public void SetCameraLookTo(Vector3 to)
    {
        _cameraManager.SetCurrentTo(to);
    }

    public void SetCameraLookUp(Vector3 up)
    {
        _cameraManager.SetCurrentUp(up);
    }

    public float GetScreenScale(Vector3 position)
    {
        return _cameraManager.GetScreenScale(position);
    }

    public CameraTypes GetCameraType()
    {
        return _cameraManager.GetCameraType();
    }

    public void SetCameraType(CameraTypes cameraType)
    {
        _cameraManager.SetCameraType(cameraType);
    }

    public CameraProjectionType GetProjectionType()
    {
        return _cameraManager.GetProjectionType();
    }

    public CameraViewType GetViewType()
    {
        return _cameraManager.GetViewType();
    }

    public void SetCameraToDefault()
    {
        _cameraManager.SetCameraToDefault();
    }

    public System.Numerics.Matrix4x4 GetView() => _cameraManager.GetView();
    public System.Numerics.Matrix4x4 GetProj() => _cameraManager.GetProj();
    public System.Numerics.Matrix4x4 GetViewProj() => _cameraManager.GetViewProj();
    public void SetViewProj(System.Numerics.Matrix4x4 viewProj)
    {
        _cameraManager.SetViewProj(viewProj);
    }

    public Frustum GetBoundingFrustum() => _cameraManager.GetBoundingFrustum();

    public void StartMagnificator()
    {
        _cameraManager.StartMagnificator();
    }

    /// <summary>
    /// Passes the start or stop request and the file name to the camera manager's flying camera.
    /// </summary>
    public void FlyingCamControl(bool start, string fileName)
    {
        _cameraManager.FlyingCamControl(start, fileName);
    }

    public void FlyingCamLoad(string projectManagerProjectPath)
    {
        _cameraManager.FlyingCamLoad(projectManagerProjectPath);
    }

    public void FlyingCamTick(float tick)
    {
        _cameraManager.FlyingCamTick(tick);
    }
}
