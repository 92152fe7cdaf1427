/*
 * Marks a drawing node's mesh as a luminous surface or a plain scene object, depending on whether
 * its name contains the light-mesh marker. For tube surfaces it swaps the mesh for a generated
 * LightTube. The swap moves the node position to the old mesh's bounds centre, builds the tube
 * from those bounds, and substitutes it both in the model's mesh collection and on the node.
 */
using AlbeDor.CommonEntities.Cache;

namespace AlbeDor.Model.Services.Repository
{
    using System.Linq;
    using System.Numerics;
    using AlbeDor.CommonEntities.Enums.LampData;
    using AlbeDor.CommonEntities.Enums;

    public static class MeshHelper {
        public static void SetMeshDescription(LCDrawingDataNode node, LCModelData modelData,
            EmissionTypes emissionType, LightSurfaces lightSurface, LampShape lampShape, int pixelCount) {
            var mesh = node.DrawingData.Mesh;
            // Generated tubes carry this same name, so a node that was already converted still
            // takes the light branch on a later call.
            if (mesh.Name.Contains("lc_lightmesh")) {
                LumSurfaceSubType currentSurface = GetLumSurfaceSubType(emissionType, lightSurface);
                if (lightSurface == LightSurfaces.Tube) {
                    CreateTubeMesh(node, modelData, mesh, currentSurface, lampShape, pixelCount);
                } else {
                    mesh.SetDescription(new LCMeshDescription(RenderType.LumSurface, currentSurface));
                }
            } else {
                // Non-light meshes keep their existing surface subtype and change only their
                // render type.
                mesh.SetDescription(new LCMeshDescription(RenderType.SceneObject, mesh.Description.LumSurfaceSubType));
            }
        }

        /// <summary>
        /// RecalculatePivot runs first, and GenerateLCMesh then reads the same mesh's bounds, using
        /// only their size. A Tube surface arrives here even for non-Spotlight emission, and in
        /// that case the subtype passed in is Tile.
        /// </summary>
        private static void CreateTubeMesh(LCDrawingDataNode node, LCModelData modelData,
            LCMesh mesh, LumSurfaceSubType lumSurfaceSubType, LampShape lampShape, int pixelCount) {
            // Square lamps get 4 faces around the tube, all other shapes 16.
            int anglesCount = lampShape == LampShape.Square ? 4 : 16;

            //recalculate and set new position for light point
            node.Position = RecalculatePivot(node.DrawingData);

            //generate and set new description
            LCMesh newMesh = LightTube.GenerateLCMesh(mesh.GetBounds(), pixelCount, anglesCount);
            var description = new LCMeshDescription(RenderType.LumSurface, lumSurfaceSubType);
            newMesh.SetDescription(description);
            //replace mesh
            modelData.Meshes.Remove(node.DrawingData.Mesh);
            modelData.Meshes.Add(newMesh);
            node.DrawingData.Mesh = newMesh;
        }

        private static LumSurfaceSubType GetLumSurfaceSubType(EmissionTypes lightType,
            LightSurfaces lightForm) {
            // Tile is the fallback for every non-Spotlight emission and for a Spotlight whose
            // surface is neither Point nor Tube.
            LumSurfaceSubType lumSurfaceSubType = LumSurfaceSubType.Tile;

            if (lightType == EmissionTypes.Spotlight) {
                if (lightForm == LightSurfaces.Point) {
                    lumSurfaceSubType = LumSurfaceSubType.Dot;
                }
                else if (lightForm == LightSurfaces.Tube) {
                    lumSurfaceSubType = LumSurfaceSubType.Tube;
                }
            }
            return lumSurfaceSubType;
        }

        /// <summary>
        /// Uses the bounds centre as the new pivot. An exactly zero centre leaves the vertices
        /// untouched; any other centre makes the mesh reposition its vertices against it, and the
        /// caller stores the pivot as the node position.
        /// </summary>
        private static Vector3 RecalculatePivot(LCDrawingData drawingData) {
            var bbox = drawingData.Mesh.GetBounds();
            Vector3 newPivot = bbox.GetCenter();
            if (newPivot.Equals(Vector3.Zero)) {
                //nothing to do
                return newPivot;
            }
            //recalculate the vertexes of the mesh
            drawingData.Mesh.RecalculatePositions(newPivot);
            return newPivot;
        }
    }
}
