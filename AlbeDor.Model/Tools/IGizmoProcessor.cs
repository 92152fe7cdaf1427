/*
 * Applies a gizmo manipulation; the second overload also takes an explicit reference system.
 */
namespace AlbeDor.Model.Tools
{
    public interface IGizmoProcessor
    {
        void ProcessGizmoOut(AlbeDor.CommonEntities.Enums.ManipulationTypes manipulationType, ManipulationArgs args);
        void ProcessGizmoOut(AlbeDor.CommonEntities.Enums.ManipulationTypes manipulationType, ManipulationArgs args, AlbeDor.CommonEntities.Enums.ReferenceSystems referenceSystem);
    }
}
