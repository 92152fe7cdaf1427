/*
 * Carries geometry, materials and save/load objects, and keeps summary counts in DrawingDataInfo
 * in step with the assigned lists. The counts are recomputed only when Geometry or Materials is
 * assigned; changing a list in place does not update them.
 */
using AlbeDor.CommonEntities.Cache;
using System.Collections.Generic;

namespace AlbeDor.Model.Entities.Drawable.SceneEntityData
{
    public class SaveLoadDto
    {
        private List<LCMesh> _geometry;
        private List<LCMaterial> _materials;

        public SaveLoadDto()
        {
            DrawingDataInfo = new();

            // Assigning through the property sets MeshesCount and FacesCount to 0. Materials stays
            // null, and TexturesCount is untouched until Materials is set.
            Geometry = new();
            SaveLoadObjects = new();
        }

        public List<AlbeDor.CommonEntities.Interfaces.ISaveLoad> SaveLoadObjects { get; set; }

        public List<LCMesh> Geometry
        {
            get => _geometry;
            set
            {
                _geometry = value;
                CalculateMeshesCount();
            }
        }
        public List<LCMaterial> Materials
        {
            get => _materials;
            set
            {
                _materials = value;
                CalculateTexturesCount();
            }
        }
        public DrawingDataInfo DrawingDataInfo { get; }
        #region Helpers
        private void CalculateMeshesCount()
        {
            if (_geometry == null)
            {
                DrawingDataInfo.MeshesCount = 0;
                DrawingDataInfo.FacesCount = 0;

                return;
            }

            DrawingDataInfo.MeshesCount = _geometry.Count;

            int facesCount = 0;

            foreach (LCMesh meshesPackage in _geometry)
            {
                // Faces are counted from LOD 0 only, and a mesh with no LOD 0 adds nothing; for
                // example, LOD 0 meshes of 100 and 50 triangles give a FacesCount of 150.
                LCMeshLod slice0 = meshesPackage.GetLod(0);

                if (slice0 != null)
                {
                    facesCount += slice0.GetTrianglesCount();
                }
            }

            DrawingDataInfo.FacesCount = facesCount;
        }

        private void CalculateTexturesCount()
        {
            if (_materials == null)
            {
                DrawingDataInfo.TexturesCount = 0;

                return;
            }

            int texturesCount = 0;

            foreach (LCMaterial material in _materials)
            {
                // Only materials with a diffuse texture count: three materials, two of them with
                // one, give 2.
                if (material.DiffuseTexture != null)
                {
                    texturesCount++;
                }
            }

            DrawingDataInfo.TexturesCount = texturesCount;
        }
        #endregion
    }
}
