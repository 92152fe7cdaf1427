/*
 * Draws a pair of colored line segments, one horizontal and one vertical, as a scene decoration.
 * Both constructors call BuildAxes, and so do Update and every viewport change; it turns the six
 * properties into a line vertex list and hands it to EngineDrawingData with the decor shader.
 * Setting a property alone does not redraw, so Update must follow.
 */
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.Entities.Utilities;
using AlbeDor.Engine3D.VCL.Base;
using System.Numerics;

namespace AlbeDor.Engine3D.VCL.Decorations;

public class Axes2D : VisualComponent
{
    public override VCLAlpha Alpha => VCLAlpha.Axes2D;

    public Vector3 HorizontalAxisStart { get; set; }
    public Vector3 HorizontalAxisEnd { get; set; }
    public Vector3 VerticalAxisStart { get; set; }
    public Vector3 VerticalAxisEnd { get; set; }
    public Vector4 HorizontalAxisColor { get; set; }
    public Vector4 VerticalAxisColor { get; set; }

    /// <summary>
    /// With this constructor all endpoints and colors are zero. Both segments start collapsed at
    /// the origin with an all-zero color until properties are set and Update runs.
    /// </summary>
    public Axes2D()
    {
        SetSceneObjectName("AXES2D");
        BuildAxes();
    }

    public Axes2D(Vector3 horizontalAxisStart, Vector3 horizontalAxisEnd, Vector3 verticalAxisStart,
        Vector3 verticalAxisEnd, Vector4 horizontalAxisColor, Vector4 verticalAxisColor)
    {
        SetSceneObjectName("AXES2D");
        HorizontalAxisStart = horizontalAxisStart;
        HorizontalAxisEnd = horizontalAxisEnd;
        VerticalAxisStart = verticalAxisStart;
        VerticalAxisEnd = verticalAxisEnd;
        HorizontalAxisColor = horizontalAxisColor;
        VerticalAxisColor = verticalAxisColor;
        BuildAxes();
    }

    /// <summary>
    /// The component is its own and only drawable entity.
    /// </summary>
    public override IEnumerable<Entity> GetItems()
    {
        return new List<Entity> { this };
    }

    public override void SetParameters(VisualComponentArgs vcArgs)
    {

    }

    /// <summary>
    /// Rebuilds before raising the change event, so the notification comes after the new vertex
    /// data is in place.
    /// </summary>
    public override void Update()
    {
        BuildAxes();
        OnVisualStateChanged();
    }

    protected override void UpdateByViewportChanged()
    {
        BuildAxes();
        OnViewportChanged();
    }

    protected void BuildAxes()
    {
        var lineVertices = GenerateAxes2D(HorizontalAxisStart, HorizontalAxisEnd, VerticalAxisStart, VerticalAxisEnd,
            HorizontalAxisColor, VerticalAxisColor);
        EngineDrawingData.BuildLineListWithDecorShader(lineVertices);
    }

    /// <summary>
    /// The horizontal segment goes in first and the vertical one second. Each segment uses one
    /// color at both ends, and both are appended to a single list.
    /// </summary>
    private static List<float> GenerateAxes2D(Vector3 horizontalAxisStart, Vector3 horizontalAxisEnd,
        Vector3 verticalAxisStart, Vector3 verticalAxisEnd,
        Vector4 horizontalAxisColor, Vector4 verticalAxisColor)
    {
        var result = new List<float>();

        BuildPrimitives.Line(result, horizontalAxisStart, horizontalAxisEnd, horizontalAxisColor, horizontalAxisColor);

        BuildPrimitives.Line(result, verticalAxisStart, verticalAxisEnd, verticalAxisColor, verticalAxisColor);

        return result;
    }
}
