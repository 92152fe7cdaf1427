/*
 * Registers one RulerVisualComponent in the inherited component list, so base visibility reaches
 * it, and forwards mouse clicks, mouse moves and Clear to it unchanged.
 */
using System.Numerics;
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.VCL.Base;

namespace AlbeDor.Engine3D.VCL;

public class RulerVclComponent : VclComponent
{
    private readonly RulerVisualComponent _rulerVisualComponent;

    public RulerVclComponent()
    {
        _rulerVisualComponent = new RulerVisualComponent();
        _components.Add(_rulerVisualComponent);
    }

    public void OnMouseClick(Vector3 point)
    {
        _rulerVisualComponent.OnMouseClick(point);
    }

    public void OnMouseMove(Vector3 point)
    {
        _rulerVisualComponent.OnMouseMove(point);
    }
    
    public void Clear()
    {
        _rulerVisualComponent.Clear();
    }
}
