/*
 * Holds a surface material made of three colour vectors, a shininess value and up to three texture
 * slots, plus an integer Id hashed from all of them. Save writes each slot's texture Id into a
 * private [SaveLoad] field, and Load later turns those Ids back into LCTexture objects taken from
 * the loaded primitives. The texture setters leave Id unchanged, so RecalculateId has to be called
 * if the Id should follow new textures.
 */
using System.Numerics;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;

namespace AlbeDor.CommonEntities.Cache
{
	public class LCMaterial : ISaveLoad
	{
		public static readonly Vector4 DefaultAmbient = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
		public static readonly Vector4 DefaultDiffuse = new Vector4(0.6f, 0.6f, 0.6f, 1.0f);
		public static readonly Vector4 DefaultSpecular = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
		public static readonly Vector4 DefaultKeyColor = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
		public static readonly SamplingType DefaultSamplingType = SamplingType.Linear;

		public const float DefaultShiness = 20.0f;
		public const float DefaultOpacity = 1.0f;

		/// <summary>
		/// Shared instance with an empty name and no textures, so GetId hashes 0 for the name and
		/// for each texture slot.
		/// </summary>
		public static readonly LCMaterial Default = new LCMaterial(string.Empty, DefaultAmbient, DefaultDiffuse, DefaultSpecular,
			DefaultShiness, null, null, null)
		{
		};

		/// <summary>
		/// Name stays null and Id stays 0, because GetId is not run here.
		/// </summary>
		public LCMaterial()
		{
			Ambient = DefaultAmbient;
			Diffuse = DefaultDiffuse;
			Specular = DefaultSpecular;
			Shiness = DefaultShiness;
		}

		public LCMaterial(string name, Vector4 ambient, Vector4 diffuse, Vector4 specular, float shininess,
			LCTexture diffuseTexture,LCTexture opacityTexture, LCTexture specularTexture)
		{
			Name = name;
			Ambient = ambient;
			Diffuse = diffuse;
			Specular = specular;
			Shiness = shininess;
			DiffuseTexture = diffuseTexture;
			OpacityTexture = opacityTexture;
			SpecularTexture = specularTexture;
			// Runs last, after the textures are assigned, so their Ids are part of the hash.
			Id = GetId();
		}
		
		/// <summary>
		/// Keeps the given Id as is and stores only texture Ids; the texture properties stay null
		/// until Load finds matching textures.
		/// </summary>
		public LCMaterial(int id, string name, Vector4 ambient, Vector4 diffuse, Vector4 specular, float shininess,
			int diffuseTextureId, int opacityTextureId, int specularTextureId)
		{
			Id = id;
			Name = name;
			Ambient = ambient;
			Diffuse = diffuse;
			Specular = specular;
			Shiness = shininess;
			_diffuseTextureId = diffuseTextureId;
			_opacityTextureId = opacityTextureId;
			_specularTextureId = specularTextureId;
		}

		public void RecalculateId()
		{
			Id = GetId();
		}

		[SaveLoad]
		public int Id { get; private set; }
		
		[SaveLoad]
		public string Name { get; private set; }
		
		[SaveLoad]
		public Vector4 Ambient { get; private set; }

		[SaveLoad]
		public Vector4 Diffuse { get; private set; }

		[SaveLoad]
		public Vector4 Specular { get; private set; }

		[SaveLoad]
		public float Shiness { get; private set; }

		public LCTexture DiffuseTexture { get; private set; }
		public LCTexture OpacityTexture { get; private set; }
		public LCTexture SpecularTexture { get; private set; }

		/// <summary>
		/// Returns the non-null slots in diffuse, opacity, specular order, or an empty list when
		/// none is set.
		/// </summary>
		public List<LCTexture> GetAllTextures()
		{
			List<LCTexture> result = new List<LCTexture>();

			if (DiffuseTexture != null)
				result.Add(DiffuseTexture);

			if (OpacityTexture != null)
				result.Add(OpacityTexture);

			if (SpecularTexture != null)
				result.Add(SpecularTexture);

			return result;
		}

		[SaveLoad] private int _diffuseTextureId = 0; 

		public bool HasDiffuseTextures()
		{
			return DiffuseTexture != null && DiffuseTexture.HasData();
		}

		[SaveLoad] private int _opacityTextureId = 0;
		
		public bool HasOpacityTexture()
		{
			return OpacityTexture != null && OpacityTexture.HasData();
		}

		public void SetOpacityTexture(LCTexture opacityTexture)
		{
			OpacityTexture = opacityTexture;
		}

		[SaveLoad] private int _specularTextureId = 0;
		
		public bool HasSpecularTexture()
		{
			return SpecularTexture != null && SpecularTexture.HasData();
		}

		public void SetSpecularTexture(LCTexture specularTexture)
		{
			SpecularTexture = specularTexture;
		}

		private int GetId()
		{
			// A null or empty Name and each missing texture contribute 0, so two nameless
			// materials with equal colours, shininess and no textures get the same Id.
			return Global.Helper.GetArrayHashCode(new int[] {
					string.IsNullOrEmpty(Name) == true ? 0: Name.GetHashCode(),
					Ambient.GetHashCode(),
					Diffuse.GetHashCode(),
					Specular.GetHashCode(),
					Shiness.GetHashCode(),
					DiffuseTexture?.Id ?? 0,
					OpacityTexture?.Id ?? 0,
					SpecularTexture?.Id ?? 0 });
		}

		/// <summary>
		/// Shallow copy, so the clone shares the same LCTexture instances.
		/// </summary>
		public LCMaterial Clone()
		{
			return MemberwiseClone() as LCMaterial;
		}

		public void Save(string projectFolderPath)
		{
			// The texture slots are saved as the ids Load resolves them by.
			_diffuseTextureId = DiffuseTexture?.Id ?? 0;
			_opacityTextureId = OpacityTexture?.Id ?? 0;
			_specularTextureId = SpecularTexture?.Id ?? 0;
			return;
		}

		public void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
		{
			// An Id of 0 leaves the slot as it is. A nonzero Id with no matching texture sets the
			// slot to null through FirstOrDefault.
			if (_diffuseTextureId != 0)
			{
				DiffuseTexture = LoadTextures(primitives, _diffuseTextureId).FirstOrDefault();
			}
			
			if (_opacityTextureId != 0)
			{
				OpacityTexture = LoadTextures(primitives, _opacityTextureId).FirstOrDefault();
			}
			
			if (_specularTextureId != 0)
			{
				SpecularTexture = LoadTextures(primitives, _specularTextureId).FirstOrDefault();
			}
		}

		public int GetDiffuseTextureId()
		{
			return DiffuseTexture?.Id ?? 0;
		}

		/// <summary>
		/// Scans primitives in order and returns every LCTexture whose Id is in textureIds, so if
		/// several share an Id the callers above keep only the first.
		/// </summary>
		private LCTexture[] LoadTextures(List<ISaveLoad> primitives, params int[] textureIds)
		{
			List<LCTexture> result = new List<LCTexture>();

			var textures = primitives.OfType<LCTexture>();
			foreach (var texture in textures)
			{
				int id = texture.Id;
				if (textureIds.Contains(id))
				{
					result.Add(texture);
				}
			}

			return result.ToArray();
		}
	}
}
