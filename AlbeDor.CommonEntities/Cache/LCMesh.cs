using System.Numerics;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Mathematics;
using AlbeDor.Global;

namespace AlbeDor.CommonEntities.Cache
{
	/// <summary>
	/// Ассоциированная с графическим объектом модель, которая теперь поддерживает несколько LOD-уровней.
	/// Это садит память компьютера но позволяет иметь несколько моделей с разным уровнем детализации для использования в
	/// случае малоразмерных объектов на экране.
	/// </summary>
	public class LCMesh : ISaveLoad
	{
		public const int MaxNumberOfLods = 4;

		public LCMesh()
		{
			// -1 marks a mesh built by the default constructor, whose Id is never computed from
			// data.
			Id = -1;
			Name = "mesh";
			Description = LCMeshDescription.Default;
			Lods = new List<LCMeshLod>();
			IsLuminary = false;
		}
        public LCMesh(string name = "mesh", LCMeshDescription? description = null)
        {
            Name = name;
            Description = description ?? LCMeshDescription.Default;
            Lods = new List<LCMeshLod>();
            // Only a mesh named "lc_lightmesh", in any letter case, is marked luminary. The
            // default constructor always leaves it false.
            IsLuminary = Name.Equals("lc_lightmesh", StringComparison.InvariantCultureIgnoreCase);

			Id = CalculateId();
        }
		public LCMesh(int id, string name, LCMeshDescription description)
        {
            Id = id;
            Name = name;
            Description = description;
            Lods = new List<LCMeshLod>();
            IsLuminary = Name.Equals("lc_lightmesh", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Id объекта, рассчитывается при вызове конструктора класса
        /// <para>Id - все данные вычислены при конструировании объекта</para>
        /// <para>Id = -1 - объект создан конструктором по умолчанию.</para>
        /// </summary>
        [SaveLoad]
		public int Id 
		{
			get { return _id; }
			private set
			{
				_id = value;
				// Every detail level is stamped with the new mesh id. Setting MeshId makes a level
				// recompute its own Id, so level Ids change whenever this Id changes.
				Lods?.ForEach(x => x.MeshId = _id);
			}
		}

		

        private int _id;

		public readonly bool IsLuminary;


        /// <summary>
        /// Уникальное имя объекта модели.
        /// </summary>
        [SaveLoad]
		public string Name { get; private set; }

		/// <summary>
		/// Дополнительная описательная характеристика типа объекта.
		/// </summary>
		public LCMeshDescription Description { get; private set; } 

		/// <summary>
		/// Список <see cref="LCMeshLod"/>, содержит тип элемента и векторы по соответствующему адресу
		/// </summary>
		public List<LCMeshLod> Lods { get; private set; }

        /// <summary>
        /// Модель по умолчанию без вершин и индексов.
        /// </summary>
        /// <returns></returns>
        public static LCMesh Default() => new LCMesh();

        /// <summary>
        /// Установить имя модели.
        /// </summary>
        /// <param name="name"></param>
        public void SetName(string name)
		{
			Name = name;
		}


	    /// <summary>
	    /// Совершает замену всего описания (LCMeshDescription) и пересчитывает Id
	    /// </summary>
	    /// <param name="meshDescription"></param>
	    public void SetDescription(LCMeshDescription meshDescription)
	    {
		    Description = meshDescription;
            Id = CalculateId();
		}

		public void InsertTo(int index, LCMeshLod lod) 
		{
			Lods.Insert(index, lod);
			// Inserting changes the position index that CalculateId mixes in, so the Id is
			// recomputed.
			Id = CalculateId();
        }

		public void SortLods()
		{
			if (Lods.Count > 1)
				Lods = Lods.OrderBy(x => x.LodLevel).ToList();
		}

		public void AddLod( LCMeshLod lod) 
		{
			Lods.Add( lod );
			Id = CalculateId(); ;
		}

		/// <summary>
		/// Получить <see cref="LCMeshLod"/> по его индексу в списке <see cref="Lods"/>.
		/// </summary>
		/// <param name="lodIndex"></param>
		/// <returns></returns>
		public LCMeshLod GetLod(int lodIndex)
        {
            if (Lods == null)
                return null;
            if (lodIndex < 0 || lodIndex >= Lods.Count)
                return null;

            return Lods[lodIndex];
        }

		/// <summary>
		/// Проверяет, содержит ли модель (<see cref="LCMesh"/>) указанный <see cref="LCMeshLod"/>.
		/// </summary>
		/// <param name="lodIndex"></param>
		/// <returns></returns>
		private bool ContainsLod(int lodIndex)
		{
			if (Lods == null)
				return false;
			return lodIndex >= 0 && lodIndex < Lods.Count;
        }

		public void RecalculatePositions(Vector3 pivot)
		{
			foreach (var lod in Lods)
			{
                lod?.RecalculatePositions(pivot);
			}
			Id = CalculateId();
		}

		/// <summary>
		/// Добавляет прямоугольники в указанный уровень детализации модели (<see cref="LCMeshLod"/>).
		/// </summary>
		/// <param name="lodIndex"></param>
		/// <param name="color"></param>
		/// <param name="rectangles"></param>
		public void AddRectangles(int lodIndex, Vector4 color, params KeyValuePair<Vector3[], int>[] rectangles) 
		{
			if (!ContainsLod(lodIndex))
				return;

			Lods[lodIndex]?.AddRectangles(color, rectangles);
			Id = CalculateId();
        }

		private int CalculateId() 
		{
			// Each non-null level adds its Id plus its position among the non-null levels, so the
			// same levels in a different order give a different Id.
			int result = Helper.CombineHashCodes((int)Description.RenderType, (int)Description.LumSurfaceSubType);
			int i = 0;
            foreach (LCMeshLod lod in Lods)
			{
				if (lod != null)
					result = Helper.CombineHashCodes(result, lod.Id + i++);
			}
			return result;
        } 

        public override int GetHashCode()
        {
            return Id;
        }

        /// <summary>
        /// The bounds come from the first detail level only, and fall back to BoundingBox.Default
        /// when there are none.
        /// </summary>
        public BoundingBox GetBounds() => Lods.FirstOrDefault()?.Bounds ?? BoundingBox.Default;

        public LCMesh Clone() 
		{
			// The detail levels are shared, not copied. AddLod on the clone resets their MeshId
			// and Id.
			var clone = new LCMesh(Name, new LCMeshDescription(this.Description.RenderType, Description.LumSurfaceSubType));
			foreach( var lod  in Lods )
			{
				clone.AddLod(lod);
			}
			return clone;
		}

		public void Save(string projectResourcesPath)
		{
		}

		public void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
		{
            IEnumerable<LCMeshLod> lods = primitives
                .OfType<LCMeshLod>();

            foreach (LCMeshLod lod in lods)
            {
                // A level with MeshId -1 is claimed by the first mesh whose Load runs. After that,
                // only levels carrying this mesh's Id are taken.
                if (lod.MeshId == -1)
                {
                    lod.MeshId = this.Id;
                    Lods.Add(lod);
                }
                else if (lod.MeshId == this.Id)
                    Lods.Add(lod);
            }
		}
	}
}
