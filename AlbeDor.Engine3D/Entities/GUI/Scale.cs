/*
 * Draws a horizontal color legend along the bottom of normalized device coordinates, with one
 * two-triangle cell and one three-decimal label per value. Update stores the values, colors and
 * resolution, makes fresh labels and rebuilds the geometry. The constructor loads the defaults,
 * then Init inserts a midpoint value and a blended color between each neighbouring pair and
 * rebuilds. The getters return the live backing lists.
 */
using System.Collections.Generic;
using System.Numerics;
using AlbeDor.Engine3D.Entities.Settings;
using AlbeDor.Engine3D.Entities.Utilities;

namespace AlbeDor.Engine3D.Entities.GUI
{
    public class Scale: Entity
    {
        private const float DefaultResolution = 255f;

        private float _resolution;
        private readonly List<float> _values;
        private readonly List<Vector4> _colors;
        private readonly List<Label> _labels;

        public Scale()
        {
            SetSceneObjectName("SCALE");

            _values = new List<float>();
            _colors = new List<Vector4>();
            _labels = new List<Label>();

            // Init reads _values and _colors, so this fill must come first. Init then replaces the
            // geometry built here.
            Update(DefaultValues, DefaultColors, DefaultResolution);
            Init();
        }

        public void Update(IEnumerable<float> values, IEnumerable<Vector4> colors, float resolution)
        {
            _resolution = resolution;
            _values.Clear();
            _colors.Clear();
            _labels.Clear();
            
            foreach (var value in values)
            {
                var label = new Label();
                label.SetText("");
                _values.Add(value);
                _labels.Add(label);
            }

            foreach (var color in colors)
            {
                _colors.Add(color);
            }

            Update();
        }

        private void Init()
        {
            var values = new List<float>();
            var colors = new List<Vector4>();

            // Each neighbouring pair adds its first value plus the midpoint, and the last value is
            // appended after the loop, so the 9 defaults become 17 entries (0, 0.5, 1, 3, 5, 17.5,
            // ...). Colors must be at least as many as values.
            for (var i = 0; i < _values.Count - 1; i++)
            {
                var value1 = _values[i];
                var value2 = _values[i + 1];

                var color1 = _colors[i];
                var color2 = _colors[i + 1];

                var value = 0.5f * (value1 + value2);
                // k is always 0.5 here because value is the exact midpoint, so the color is the
                // plain average. Between 5 (blue 0,0,255) and 30 (cyan 0,255,255) this gives 17.5
                // with color (0,127.5,255).
                var k = (value - value1) / (value2 - value1);
                var color = color1 + k * (color2 - color1);
                color.W = _resolution;

                values.Add(value1);
                values.Add(value);

                colors.Add(color1);
                colors.Add(color);
            }

            values.Add(_values[^1]);
            colors.Add(_colors[^1]);

            Update(values, colors, _resolution);
        }

        private void Update()
        {
            var triangles = BuildScale();
            EngineDrawingData.BuildTriangleListWithDefaultShader(triangles);
            EngineDrawingData.SetGeometryDirty(true);
        }

        private List<float> BuildScale()
        {
            var scale = new List<float>();

            // Cells start at index 2, so Count - 2 cells share the width. With a 0.005 gap between
            // them they cover exactly -0.9975 to 0.9975 (n·distance + (n-1)·0.005 = 1.995). With
            // 17 values this gives 15 cells, and the first cell is for value 1.
            var distance = 2f * (1f / (_values.Count - 2) - 0.0025f);
            for (var i = 2; i < _values.Count; i++)
            {
                // Dividing by the resolution turns channels on the 0–255 style scale into the 0–1
                // range used by the shader.
                var color = _colors[i] / _resolution;
                var x1 = -0.9975f + (i - 2) * (distance + 0.005f);
                var x2 = x1 + distance;
                
                // The label text uses the inverted color per channel, at full alpha on the same
                // scale, so it contrasts with the cell.
                var contrast = new Vector4(_resolution) - _colors[i];
                contrast.W = _resolution;

                // The label is inset by 0.0025 inside the bar, which spans y from -0.9975 to
                // -0.9475.
                _labels[i].SetOrigin(new Vector2(x1 + 0.0025f, -0.95f));
                _labels[i].SetSize(new Vector2(distance - 0.0025f, 0.0475f));
                _labels[i].SetText($"{_values[i].ToString("0.000")}");
                _labels[i].SetTextColor(contrast);

                // Two triangles that share the diagonal from bottom-left to top-right fill the
                // cell rectangle.
                var p1 = new Vector3(x1, -0.9975f, 0);
                var p2 = new Vector3(x1, -0.9475f, 0);
                var p3 = new Vector3(x2, -0.9475f, 0);
                BuildPrimitives.TriangleForDefaultShader(scale, p1, p2, p3, color);

                p1 = new Vector3(x1, -0.9975f, 0);
                p2 = new Vector3(x2, -0.9475f, 0);
                p3 = new Vector3(x2, -0.9975f, 0);
                BuildPrimitives.TriangleForDefaultShader(scale, p1, p2, p3, color);
            }

            return scale;
        }

        public List<Entity> GetItems()
        {
            return new List<Entity> { this };
        }

        public IEnumerable<float> GetValues()
        {
            return _values;
        }

        public IEnumerable<Vector4> GetColors()
        {
            return _colors;
        }

        public IEnumerable<Label> GetLabels()
        {
            return _labels;
        }

        // values: [0, 1, 5, 30, 100, 750, 3000, 5000, 15000]
        private static readonly List<float> DefaultValues = [
            0f, 1f, 5f, 30f, 100f, 750f, 3000f, 5000f, 15000f
        ];

        // colors: [black, violet, blue, cyan, green, yellow, orange, red, white]
        private static readonly List<Vector4> DefaultColors = [
            new Vector4(0f, 0f, 0f, 255f),
            new Vector4(128f, 0f, 255f, 255f),
            new Vector4(0f, 0f, 255f, 255f),
            new Vector4(0f, 255f, 255f, 255f),
            new Vector4(0f, 255f, 0f, 255f),
            new Vector4(255f, 255f, 0f, 255f),
            new Vector4(255f, 128f, 0f, 255f),
            new Vector4(255f, 0f, 0f, 255f),
            new Vector4(255f, 255f, 255f, 255f)
        ];
    }
}
