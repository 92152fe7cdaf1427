/*
 * Routes each input signal to the viewports manager, first the raw arguments and then the whole
 * signal, then to the VCL manager, and records a cursor state from the result. The state is
 * recomputed on every event. Game mode in the current viewport wins; otherwise a picked VCL gives
 * CapturedVcl when the VCL handled the event and OverVcl when it did not, and anything else gives
 * None.
 */
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.Core.ViewportsManagement;
using AlbeDor.Engine3D.VCL;

namespace AlbeDor.Engine3D.Core.InputManagement;

using CommonEntities.Enums;

public class InputManager
{
    private readonly ViewportsManager _viewportsManager;
    private readonly IVclManager _vclManager;
    private CursorState _cursorState;

    public InputManager(ViewportsManager viewportsManager, IVclManager vclManager)
    {
        _viewportsManager = viewportsManager;
        _vclManager = vclManager;
        _cursorState = CursorState.None;
    }

    public CursorState GetCursorState() => _cursorState;

    public bool OnInputEvent(InputSignal inputSignal)
    {
        // With no viewports manager the event counts as unhandled and the cursor state keeps its
        // previous value.
        if (_viewportsManager == null)
        {
            return false;
        }

        _viewportsManager.ProcessInputEvents(inputSignal.Args);

        _viewportsManager.OnInputEvent(inputSignal);

        var isHandled = _vclManager.OnInputEvent(inputSignal.Args);

        _cursorState = CursorState.None;
        if (_viewportsManager.GetCurrentViewport().IsGameModeOn())
        {
            _cursorState = CursorState.GameMode;
        }
        else if (_vclManager.IsPicked)
        {
            _cursorState = isHandled ? CursorState.CapturedVcl : CursorState.OverVcl;
        }
        return isHandled;
    }
}
