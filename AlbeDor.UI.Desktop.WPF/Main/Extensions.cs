using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace AlbeDor.UI.Desktop.WPF.Main
{
    public static class Extensions
    {
        /// <summary>
        /// The screen that holds the largest part of the window; the primary screen while the
        /// window has no handle yet. Bounds are in device pixels.
        /// </summary>
        public static Screen CurrentScreen(this Window window)
        {
            return Screen.FromHandle(new WindowInteropHelper(window).Handle);
        }

        /// <summary>Whether the key is down right now.</summary>
        public static bool IsHold(this Key key) => Keyboard.IsKeyDown(key);

        /// <summary>Whether the point lies inside the rectangle or on its edge.</summary>
        public static bool InRect(this Point point, Rect rect) => rect.Contains(point);

        /// <summary>Left plus right.</summary>
        public static double GetHorizontal(this Thickness thickness) => thickness.Left + thickness.Right;

        /// <summary>Top plus bottom.</summary>
        public static double GetVertical(this Thickness thickness) => thickness.Top + thickness.Bottom;

        public static Point GetCenter(this Rect rect) => new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);

        /// <summary>Sets the element's Panel.ZIndex.</summary>
        public static void SetZIndex(this UIElement element, int zIndex) => System.Windows.Controls.Panel.SetZIndex(element, zIndex);

        /// <summary>
        /// The rectangle the element takes in its parent's coordinates (e.g. its place on a canvas); its
        /// own size at the origin while it has no parent.
        /// </summary>
        public static Rect GetBounds(this FrameworkElement element) =>
            VisualTreeHelper.GetParent(element) is Visual parent
                ? element.TransformToVisual(parent).TransformBounds(new Rect(element.RenderSize))
                : new Rect(element.RenderSize);
    }
}
