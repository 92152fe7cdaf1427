using System.Numerics;

namespace AlbeDor.Engine3D.Entities.GUI
{
    /// <summary>
    /// Text drawn by the renderer over the scene. Origin and size are in the units of the owner:
    /// normalised device coordinates for the scale, pixels for viewports and rulers.
    /// </summary>
    public class Label
    {
        public Vector2 Origin { get; private set; }

        public Vector2 Size { get; private set; }

        public string Text { get; private set; } = string.Empty;

        public Vector4 TextColor { get; private set; } = Vector4.One;

        public void SetOrigin(Vector2 origin)
        {
            Origin = origin;
        }

        public void SetSize(Vector2 size)
        {
            Size = size;
        }

        public void SetText(string text)
        {
            Text = text;
        }

        public void SetTextColor(Vector4 textColor)
        {
            TextColor = textColor;
        }

        public void Update(Vector2 origin, Vector2 size, string text)
        {
            Origin = origin;
            Size = size;
            Text = text;
        }
    }
}
