using System.Numerics;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Mathematics;
using AlbeDor.Global;

namespace AlbeDor.CommonEntities.Cache
{
    /// <summary>
    /// LCMeshLod уровень детаилизации меша для локального представления объекта.
    /// </summary>
    public class LCMeshLod : ISaveLoad
    {
		/// <summary>
		/// The empty constructor leaves Id at 0; Load computes the Id for such a level.
		/// </summary>
		public LCMeshLod()
        {
            _meshId = -1;
            Positions = Array.Empty<Vector3>();
            Colors = Array.Empty<Vector4>();
            Normals = Array.Empty<Vector3>();
            Tangents = Array.Empty<Vector3>();
            Bitangents = Array.Empty<Vector3>();
            TextureCoordinates = Array.Empty<Vector2>();
            ColorIndices = Array.Empty<int>();
            Indices = Array.Empty<int>();
            VertexFormat = new List<VertexFormatItem>();
            VertexElementsCount = 0;
            PrimitiveType = PrimitiveTypes.None;
            Bounds = BoundingBox.Default;
            CullMode = CullMode.None;
            IsFrontCounterClockwise = false;
        }
        public LCMeshLod(
            Vector3[] positions = null,
            Vector4[] colors = null,
            Vector3[] normals = null,
            Vector2[] textureCoordinates = null,
            int[] colorIndices = null,
            int[] indices = null,
            PrimitiveTypes primitiveType = PrimitiveTypes.None,
            CullMode? cullMode = null, 
            bool isFrontCounterClockwise = false,
            int id = 0,
            int meshId = -1,
            string meshName = "DEFAULT_ALBEDOR_MESH")
        {
            _meshId = meshId;
            Positions = positions ?? Array.Empty<Vector3>();
            // Missing per-vertex arrays are filled with zeroed arrays of the positions length, so
            // the vertex format lists them even when no data was given. Tangents and bitangents
            // always stay empty here.
            Colors = colors ?? new Vector4[Positions.Length];
            Normals = normals ?? new Vector3[Positions.Length];
            Tangents = Array.Empty<Vector3>();
            Bitangents = Array.Empty<Vector3>();
            TextureCoordinates = textureCoordinates ?? new Vector2[Positions.Length];
            ColorIndices = colorIndices ?? new int[Positions.Length];
            // Missing indices are replaced with an empty array.
            Indices = indices ?? Array.Empty<int>();
            PrimitiveType = primitiveType;
            CullMode = cullMode ?? CullMode.None;
            IsFrontCounterClockwise = isFrontCounterClockwise;
			Update();
            // An id of 0 means "compute from data". A computed hash that happens to be 0 is
            // treated the same way later in Load.
            Id = id == 0 ? CalculateId() : id;
        }

        [SaveLoad]
        public int Id { get; private set; }

        [SaveLoad]
        public int MeshId 
        { 
            get => _meshId; 
            internal set 
            { 
                _meshId = value;
                // Id is recomputed on every MeshId change, but MeshId itself is not part of the
                // hash.
                Id = CalculateId();
            }
        }
        private int _meshId;

        /// <summary>
        /// Вершины примитивов модели в локальных координатах.
        /// </summary>
        [SaveLoad]
        public Vector3[] Positions { get; private set; }

        /// <summary>
        /// Перем. Цвета примитивов модели в формате RGBA.
        /// <para> Используется если парарметр <see cref="VertexFormat"/> содержит <see cref="VertexFormatItem.Color"/></para>
        /// Каждый элемент векторного массива <see cref="Colors"/>, соответствует одной вершине модели <see cref="Positions"/>. 
        /// </summary>
        [SaveLoad]
        public Vector4[] Colors { get; private set; }

        /// <summary>
        /// Перем. Векторные массивы, соответствующие вершинам примитивов в модели.
        /// <para> Используется если парарметр <see cref="VertexFormat"/> содержит <see cref="VertexFormatItem.Normal"/></para>
        /// Каждый элемент векторного массива <see cref="Normals"/>, соответствует одной вершине модели <see cref="Positions"/>.
        /// </summary>
        [SaveLoad]
        public Vector3[] Normals { get; private set; }

        /// <summary>
        /// Перем. Векторные массивы, соответствующие вершинам примитивов в модели.
        /// <para> Используется если парарметр <see cref="VertexFormat"/> содержит <see cref="VertexFormatItem.Tangent"/></para>
        /// Каждый элемент векторного массива <see cref="Tangents"/>, соответствует одной вершине модели <see cref="Positions"/>.
        /// </summary>
        [SaveLoad]
        public Vector3[] Tangents { get; private set; }

        /// <summary>
        /// Перем. Векторные массивы, соответствующие вершинам примитивов в модели.
        /// <para> Используется если парарметр <see cref="VertexFormat"/> содержит <see cref="VertexFormatItem.Bitangent"/></para>
        /// Каждый элемент векторного массива <see cref="Bitangents"/>, соответствует одной вершине модели <see cref="Positions"/>.
        /// </summary>
        [SaveLoad]
        public Vector3[] Bitangents { get; private set; }

        /// <summary>
        /// Перем. Векторные массивы, соответствующие вершинам примитивов в модели.
        /// <para> Используется если парарметр <see cref="VertexFormat"/> содержит <see cref="VertexFormatItem.TextureCoordinate"/></para>
        /// Каждый элемент векторного массива <see cref="TextureCoordinates"/>, соответствует одной вершине модели <see cref="Positions"/>.
        /// </summary>
        [SaveLoad]
        public Vector2[] TextureCoordinates { get; private set; }

        /// <summary>
        /// Перем. Индексы в индексных массивах, соответствующих вершинам примитивов в модели.
        /// <para> Используется если парарметр <see cref="VertexFormat"/> содержит <see cref="VertexFormatItem.ColorIndex"/></para>
        /// Каждый элемент векторного массива <see cref="ColorIndices"/>, соответствует одной вершине модели <see cref="Positions"/>.
        /// </summary>
        [SaveLoad]
        public int[] ColorIndices { get; private set; }

        /// <summary>
        /// Индексы массива <see cref="Positions"/> вершин, образующих треугольники примитива. Длина массива должна быть кратна трем.
        /// </summary>
        [SaveLoad]
        public int[] Indices { get; private set; }

		public int LodLevel { get; set; }

        /// <summary>
        /// Формат вершин.
        /// </summary>
        public List<VertexFormatItem> VertexFormat { get; private set; } 

		[SaveLoad]
		private int VertexElementsCount { get; set; }

        /// <summary>
        /// Тип примитива в модели.
        /// </summary>
        public PrimitiveTypes PrimitiveType { get; private set; } 

        /// <summary>
        /// Способ отсечения неиспользуемых граней. Если задано None – отсечение невидимых граней выполняться не будет.
        /// </summary>
        public CullMode CullMode { get; private set; } 

        /// <summary>
        /// Порядок обхода треугольников, составляющих модель. По умолчанию против часовой стрелки.<br/>
        /// True: Против часовой стрелки считается передней стороной, по часовой - задней.<br/>
        /// False: По часовой - передняя, против часовой - задней.<br/>
        /// </summary>
        [SaveLoad]
        public bool IsFrontCounterClockwise { get; private set; } 

        public BoundingBox Bounds { get; private set; }

        private static readonly Vector3 RandomVector = new(0.123654f, 0.654321f, 1.242598f);
        
		private static int GetV3Hashcode(Vector3 vector3)
        {
            // An offset is added to each position before hashing, so positions hash differently
            // from normals that hold the same values.
            return unchecked((vector3 + RandomVector).GetHashCode());
        }

		/// <summary>
		/// Подсчитывает хэш-код объекта.
		/// </summary>
		/// <returns>Возвращает хэш-код объекта.</returns>
		private int CalculateId() 
		{
			// Normals, colours, texture coordinates and colour indices are hashed in a fixed
			// order. Tangents, bitangents and indices are not part of the Id.
			int result = 7;
			foreach (Vector3 position in Positions) 
			{
				result = Helper.CombineHashCodes(result, GetV3Hashcode(position));
			}

            foreach (Vector3 normal in Normals)
            {
                result = Helper.CombineHashCodes(result, normal.GetHashCode());
            }

            foreach (Vector4 color in Colors)
            {
                result = Helper.CombineHashCodes(result, color.GetHashCode());
            }

            foreach (Vector2 textureCoordinate in TextureCoordinates)
            {
                result = Helper.CombineHashCodes(result, textureCoordinate.GetHashCode());
            }

            foreach (int colorIndex in ColorIndices)
            {
                result = Helper.CombineHashCodes(result, colorIndex.GetHashCode());
            }

            return result;
		}

        public override int GetHashCode()
        {
            return Id;
        }

		/// <summary>
		/// Смещает все вектора позиций на величину pivot и пересчитывает границы и Id.
		/// </summary>
		/// <param name="pivot"></param>
		public void RecalculatePositions(Vector3 pivot) 
		{
			for( int i = 0; i < Positions.Length; i++ )
			{
				// The pivot is subtracted, so the pivot ends up at the origin; for example (5,1,0)
				// with pivot (5,0,0) becomes (0,1,0).
				Positions[i] -= pivot;
			}
			RecalculateBounds();
			Id = CalculateId();
		}

		private void Update()
        {
			RecalculateBounds();
			RecalculateVertexFormat();
        }

        private void RecalculateBounds()
		{
            // With no positions, the box stays inverted: min is float.MaxValue and max is
            // float.MinValue.
            var minVectors = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            var maxVectors = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            foreach (var vector in Positions)
            {
                minVectors.X = Math.Min(minVectors.X, vector.X);
                minVectors.Y = Math.Min(minVectors.Y, vector.Y);
                minVectors.Z = Math.Min(minVectors.Z, vector.Z);

                maxVectors.X = Math.Max(maxVectors.X, vector.X);
                maxVectors.Y = Math.Max(maxVectors.Y, vector.Y);
                maxVectors.Z = Math.Max(maxVectors.Z, vector.Z);
            }

            Bounds = new BoundingBox(minVectors, maxVectors);
		}

		/// <summary>
		/// Пересчитывает поле VertexFormat в соответствии с имеющимися массивами.
		/// </summary>
		private void RecalculateVertexFormat()
		{
			VertexFormat = new List<VertexFormatItem>(20);

			// An item is listed only for a non-empty array, in the order Position, Color, Normal,
			// Tangents, Bitangents, TextureCoordinates, ColorIndex.
			if (Positions.Length != 0)
                VertexFormat.Add(VertexFormatItem.Position);
            if (Colors.Length != 0)
				VertexFormat.Add(VertexFormatItem.Color);
            if (Normals.Length != 0)
				VertexFormat.Add(VertexFormatItem.Normal);
            if (Tangents.Length != 0)
				VertexFormat.Add(VertexFormatItem.Tangent);
            if (Bitangents.Length != 0)
				VertexFormat.Add(VertexFormatItem.Bitangent);
            if (TextureCoordinates.Length != 0) 
				VertexFormat.Add(VertexFormatItem.TextureCoordinate);
            if (ColorIndices.Length != 0)
				VertexFormat.Add(VertexFormatItem.ColorIndex);
        }

		/// <summary>
		/// Добавляет к geometry.Positions еще 4 точки вместе с нормалями face-а и цветом = color.
		/// </summary>
		/// <param name="rectangles"></param>
		public void AddRectangles(Vector4 color, params KeyValuePair<Vector3[], int>[] rectangles)
		{
			// The arrays are copied into lists and then replaced, so arrays handed out earlier
			// keep the old data.
			List<Vector3> positions = new List<Vector3>(this.Positions);
            List<Vector4> colors = new List<Vector4>(this.Colors);
            List<Vector3> normals = new List<Vector3>(this.Normals);
			List<Vector2> textureCoords = new List<Vector2>(this.TextureCoordinates);
            List<int> indices = new List<int>(this.Indices);

            foreach (var rectangle in rectangles)
			{
                var points = rectangle.Key;
				// The index base comes from the caller and is not checked against the current
				// vertex count.
				var firstIndex = rectangle.Value;

                // Entries that do not have exactly 4 points are skipped silently.
                if (points.Length == 4) 
				{
					Vector2 zeroCoord = new Vector2(0.0f, 0.0f);
                    // A single face normal is taken from the first three corners.
                    var normal = LCMath.GetNormal(points[0], points[1], points[2]);
					positions.AddRange(new List<Vector3> { points[0], points[1], points[2], points[3] });
					colors.AddRange(new List<Vector4> { color, color, color, color });
					normals.AddRange(new List<Vector3> { normal, normal, normal, normal });
					textureCoords.AddRange(new List<Vector2>() { zeroCoord, zeroCoord, zeroCoord, zeroCoord });
					// Two triangles share the diagonal from corner 0 to corner 2; with base 8 the
					// indices are 8,9,10 and 8,10,11.
					indices.AddRange(new List<int>() { firstIndex, firstIndex+1, firstIndex+2, 
						firstIndex, firstIndex+2, firstIndex+3});
				}
			}

			this.Positions = positions.ToArray();
            this.Colors = colors.ToArray();
            this.Normals = normals.ToArray();
            this.TextureCoordinates = textureCoords.ToArray();
            this.Indices = indices.ToArray();

            // A non-empty ColorIndices is padded with zeros up to the new Positions length.
            if (this.ColorIndices.Length != 0 && this.ColorIndices.Length < this.Positions.Length)
            {
                var colorIndices = this.ColorIndices;
                Array.Resize(ref colorIndices, this.Positions.Length);
                this.ColorIndices = colorIndices;
            }
            Update();
            Id = CalculateId();
        }

        /// <summary>
        /// Any leftover of fewer than 3 indices is dropped; 7 indices count as 2 triangles.
        /// </summary>
        public int GetTrianglesCount() => Indices.Length / 3;

        public void Save(string projectFolderPath)
        {
        }

        public void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
        {
			// The bounds and vertex format are not saved, so they are rebuilt from the loaded
			// arrays.
			Update();
			if (Id == 0)
				Id = CalculateId();
        }
    }
}
