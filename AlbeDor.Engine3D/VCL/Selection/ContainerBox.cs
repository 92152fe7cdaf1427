using AlbeDor.CommonEntities.Input;

namespace AlbeDor.Engine3D.VCL.Selection;

/// <summary>
/// Box that follows the mouse while active: each move reports the mouse location, and releasing
/// the left button drops the box (Completed). With SkipFirstMouseUp the release that ends the
/// click which activated the box is passed over once.
/// </summary>
public class ContainerBox : BaseVisualBox
{
    private bool _active;
    private bool _skipNextMouseUp;

    public ContainerBox(bool skipFirstMouseUp)
    {
        SetSceneObjectName("CONTAINER_BOX");
        SkipFirstMouseUp = skipFirstMouseUp;
    }

    public event EventHandler<ContainerBoxChangedEventArgs> Changed;

    public bool SkipFirstMouseUp { get; set; }

    public override VCLAlpha Alpha => VCLAlpha.ContainerBox;

    public void Activate()
    {
        _active = true;
        _skipNextMouseUp = SkipFirstMouseUp;
    }

    public void Deactivate()
    {
        _active = false;
    }

    public override bool OnInputEvent(InputEventsArgs args)
    {
        if (!_active)
        {
            return false;
        }

        if (args.Type == InputEventType.MouseMove)
        {
            Changed?.Invoke(this, new ContainerBoxChangedEventArgs(args.Location, false));
            return true;
        }

        if (args.Type == InputEventType.LeftButton && !args.Down)
        {
            if (_skipNextMouseUp)
            {
                _skipNextMouseUp = false;
                return true;
            }

            Changed?.Invoke(this, new ContainerBoxChangedEventArgs(args.Location, true));
            return true;
        }

        return false;
    }
}
