/*
 * Wraps a single BaseVisualFrame and passes Activate through to it. Its FrameChanged event is
 * re-raised as Changed, with this component as sender and the same arguments.
 */
using System.Numerics;
using AlbeDor.Engine3D.VCL.Selection;

namespace AlbeDor.Engine3D.VCL;

public class SelectionFrame : VclComponent
{
    private readonly BaseVisualFrame frame;

    public event EventHandler<FrameChangedEventArgs> Changed;

    public SelectionFrame()
    {
        frame = new BaseVisualFrame("BASE_VISUAL_FRAME");
        frame.FrameChanged += OnFrameFrameChanged;

        _components.Add(frame);
    }

    public void Activate(Vector2 x)
    {
        frame.Activate(x);
    }

    private void OnFrameFrameChanged(object sender, FrameChangedEventArgs args)
    {
        Changed?.Invoke(this, args);
    }
}
