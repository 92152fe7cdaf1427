/*
 * Decides which manipulation gizmos are enabled for the current selection and reports the result
 * to listeners. Every selection change refreshes the cached cluster type and re-evaluates, and
 * Update does the same after storing the active manipulation type and pivot flag. Each evaluation
 * looks up a handler by the selection's type; the handler builds a map of nine ManipulationTypes
 * to enabled flags, and Changed is raised with it. The public BreakManipulationType runs parallel
 * preview handlers against temporary cluster and pivot values to tell whether the active
 * manipulation would become disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Enums;
using AlbeDor.Model.Tools;

namespace AlbeDor.Model.Utils
{
    public class ModeAnalyzer : IModeAnalyzer
    {
        private readonly ISelection _selection;
        /// <summary>
        /// Live handlers, one per SelectionType; a selection type missing from this table makes
        /// OnUpdate throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<SelectionType, Func<ModeAnalyseResult>> _typeToAction;
        /// <summary>
        /// Preview handlers answer whether the active manipulation type would be disabled; Raster
        /// always answers false.
        /// </summary>
        private readonly Dictionary<SelectionType, Func<bool>> _previewTypeToAction;

        /// <summary>
        /// Set only by Update and never swapped by previews, so a preview judges the last
        /// manipulation type given to Update.
        /// </summary>
        private ManipulationTypes _manipulationType;
        private bool _isPivotSelected;
        /// <summary>
        /// Refreshed from the selection on every Changed event; it keeps its default value until
        /// the first one.
        /// </summary>
        private ClusterTypes _clusterType;

        public event ModeAnalyzeHandler Changed;

        public ModeAnalyzer(ISelection selection)
        {
            _selection = selection ?? throw new ArgumentNullException(nameof(selection));

            _typeToAction = new()
            {
                [SelectionType.None] = OnEmptySelection,
                [SelectionType.Cluster] = OnClusterSelect,
                [SelectionType.Homogeneous] = OnHomogeneousInstanceSelect,
                [SelectionType.Heterogeneous] = OnHeterogeneousSelect,
                [SelectionType.StandaloneSceneObject] = OnStandaloneSceneEntitySelect,
                [SelectionType.SingleInstance] = OnSingleInstanceSelect,
                [SelectionType.Raster] = OnRasterSelect
            };

            _previewTypeToAction = new()
            {
                [SelectionType.None] = OnPreviewEmptySelection,
                [SelectionType.Cluster] = OnPreviewClusterSelect,
                [SelectionType.Homogeneous] = OnPreviewHomogeneousInstanceSelect,
                [SelectionType.Heterogeneous] = OnPreviewHeterogeneousSelect,
                [SelectionType.StandaloneSceneObject] = OnPreviewStandaloneSceneObjectSelect,
                [SelectionType.SingleInstance] = OnPreviewSingleInstanceSelect,
                [SelectionType.Raster] = () => false
            };

            // From here on, every selection change re-evaluates and raises Changed.
            selection.Changed += SelectionOnChanged;
        }

        public class ModeAnalyseResult
        {
            public Dictionary<ManipulationTypes, bool> ManipulationTypeEnabled { get; set; } = new();
        }

        public delegate void ModeAnalyzeHandler(ModeAnalyseResult result);

        public bool BreakManipulationType(SelectionType type, ClusterTypes clusterType, bool isPivotSelected)
        {
            //方法副作用
            ClusterTypes currentClusterType = _clusterType;
            bool currentIsPivotSelected = _isPivotSelected;
            // The probe values overwrite the fields the preview handlers read, and the saved
            // values are put back right after, so a preview leaves live state as it was.
            _clusterType = clusterType;
            _isPivotSelected = isPivotSelected;
            // Preview handlers still read _selection itself, so the cluster, single-instance and
            // scale checks use the current selection's type, objects and lamps, not the type
            // passed in.
            bool isBreak = _previewTypeToAction[type]();
            _clusterType = currentClusterType;
            _isPivotSelected = currentIsPivotSelected;
            return isBreak;
        }

        public void Update(ManipulationTypes type, bool isPivotSelected)
        {
            _manipulationType = type;
            _isPivotSelected = isPivotSelected;
            OnUpdate();
        }

        private void OnUpdate()
        {
            // Picks the handler by the selection's current type and hands its fresh map to each
            // subscriber.
            var modeMap = _typeToAction[_selection.Type]();
            Changed?.Invoke(modeMap);
        }

        private bool OnPreviewSingleInstanceSelect()
        {
            var res = GetResultOnSingleInstanceSelect();
            return BreakManipulationType(res);
        }

        private bool OnPreviewEmptySelection()
        {
            // With nothing selected, only ClusterDimension counts as broken, even though the live
            // empty-selection map also disables Translate, Rotate and others.
            return _manipulationType == ManipulationTypes.ClusterDimension;
        }

        private bool OnPreviewClusterSelect()
        {
            var res = GetResultOnClusterSelect();
            return BreakManipulationType(res);
        }

        private bool OnPreviewStandaloneSceneObjectSelect()
        {
            var res= GetResultOnStandaloneSceneEntitySelect();
            return BreakManipulationType(res);
        }


        private bool OnPreviewHeterogeneousSelect()
        {
            // Unlike the live path, which always passes true, a selected pivot here disables
            // Translate, Rotate and AttachToSurface; the homogeneous preview follows the same
            // rule.
            var res = GetResultOnHeterogeneousSelect(!_isPivotSelected);
            return BreakManipulationType(res);
        }

        private bool OnPreviewHomogeneousInstanceSelect()
        {
            var res = GetResultOnHomogeneousSelect(!_isPivotSelected);
            return BreakManipulationType(res);
        }

        private bool BreakManipulationType(ModeAnalyseResult res)
        {
            // None never breaks, and any other type must be a key of the nine-entry map or the
            // indexer throws. Example: with Scale active and a pivot selected, IsScaleEnabled
            // gives false, so this returns true.
            return _manipulationType != ManipulationTypes.None && !res.ManipulationTypeEnabled[_manipulationType];
        }

        private void SelectionOnChanged(object sender, EventArgs eventArgs)
        {
            _clusterType = _selection.GetClusterType();
            OnUpdate();
        }

        private ModeAnalyseResult OnRasterSelect()
        {
            return GetGizmoTypeParams(false, false, false, false, false, false, false, false, false);
        }

        private ModeAnalyseResult OnSingleInstanceSelect()
        {
            return GetResultOnSingleInstanceSelect();
        }

        private ModeAnalyseResult OnEmptySelection()
        {
            // With nothing selected, only AttachToSurface, AimingPoint and Ruler stay enabled.
            return GetGizmoTypeParams(false, false, false, false, true, false, true, false, true);
        }

        private ModeAnalyseResult OnClusterSelect()
        {
            return GetResultOnClusterSelect();
        }

        private ModeAnalyseResult OnStandaloneSceneEntitySelect()
        {
            return GetResultOnStandaloneSceneEntitySelect();
        }

        private ModeAnalyseResult OnHeterogeneousSelect()
        {
            return GetResultOnHeterogeneousSelect(true);
        }

        private ModeAnalyseResult OnHomogeneousInstanceSelect()
        {
            return GetResultOnHomogeneousSelect(true);
        }

        private ModeAnalyseResult GetGizmoTypeParams(bool trans, bool rot,
            bool clusterDimension, bool clusterScale,
            bool attach, bool angle, bool aimingPoint, bool scale, bool ruler)
        {

            // Each call builds a fresh map containing all nine types, so later indexing by any of
            // them succeeds.
            return new ModeAnalyseResult
            {
                ManipulationTypeEnabled =
                {
                    [ManipulationTypes.Translate] = trans,
                    [ManipulationTypes.Rotate] = rot,
                    [ManipulationTypes.ClusterDimension] = clusterDimension,
                    [ManipulationTypes.ClusterScale] = clusterScale,
                    [ManipulationTypes.AttachToSurface] = attach,
                    [ManipulationTypes.ClusterAngle] = angle,
                    [ManipulationTypes.AimingPoint] = aimingPoint,
                    [ManipulationTypes.Scale] = scale,
                    [ManipulationTypes.Ruler] = ruler
                }
            };
        }

        private ModeAnalyseResult GetResultOnClusterSelect()
        {
            // AimingPoint is enabled exactly when no pivot is selected; every builder below
            // follows the same rule.
            bool mobilityGizmo = !_isPivotSelected;
            ModeAnalyseResult res;
            // Cluster-specific tools need a cluster selection and no pivot. Linear enables
            // ClusterDimension and ClusterScale, Radial enables ClusterScale and ClusterAngle, and
            // any other cluster type enables neither.
            if (_selection.Type == SelectionType.Cluster && !_isPivotSelected)
            {
                bool isRadial = _clusterType == ClusterTypes.Radial;
                bool isLinear = _clusterType == ClusterTypes.Linear;
                res = GetGizmoTypeParams(true, true, isLinear,
                    isLinear || isRadial, true, isRadial, mobilityGizmo, false, true);
            }
            else
            {
                res = GetGizmoTypeParams(true, true, false,
                    false, true, false, mobilityGizmo, false, true);
            }

            return res;
        }

        /// <summary>
        /// The flag gates Translate, Rotate and AttachToSurface together; the cluster tools stay
        /// off and Ruler stays on.
        /// </summary>
        private ModeAnalyseResult GetResultOnHomogeneousSelect(bool moveRotateAttachEnable)
        {
            bool rtg = moveRotateAttachEnable;
            bool mobilityGizmo = !_isPivotSelected;
            bool isScaleEnabled = IsScaleEnabled();

            return GetGizmoTypeParams(rtg, rtg, false, false,
                rtg, false, mobilityGizmo, isScaleEnabled, true);
        }

        private ModeAnalyseResult GetResultOnHeterogeneousSelect(bool moveRotateAttachEnable)
        {
            bool rtg = moveRotateAttachEnable;
            bool mobilityGizmo = !_isPivotSelected;
            bool isScaleEnabled = IsScaleEnabled();

            return GetGizmoTypeParams(rtg, rtg, false, false,
                rtg, false, mobilityGizmo, isScaleEnabled, true);
        }

        private ModeAnalyseResult GetResultOnStandaloneSceneEntitySelect()
        {
            bool mobilityGizmo = !_isPivotSelected;
            bool isScaleEnabled = IsScaleEnabled();
            return GetGizmoTypeParams(
                true, true, false, false,
                true, false, mobilityGizmo, isScaleEnabled, true);
        }

        private ModeAnalyseResult GetResultOnSingleInstanceSelect()
        {
            bool mobilityGizmo = !_isPivotSelected;
            bool isScaleEnabled = IsScaleEnabled();

            // Takes the first LCBaseCluster among the single selected scene object's parents. When
            // there is none, or no single LCSceneObject, both cluster flags are false and the
            // cluster tools stay off.
            var cluster = _selection.GetSingleObject<LCSceneObject>()?.GetAllParents().OfType<LCBaseCluster>().FirstOrDefault();
            bool isRadial = cluster is LCRadialCluster;
            // A cartesian cluster gets the same flags that the Linear cluster type gets in
            // GetResultOnClusterSelect.
            bool isLinear = cluster is LCCartesianCluster;
            return GetGizmoTypeParams(true, true, isLinear,
                isLinear || isRadial, true, isRadial, mobilityGizmo,
                isScaleEnabled, true);
        }

        private bool IsScaleEnabled()
        {
            // Scale requires a non-null, empty Lamps collection and no selected pivot; a null
            // Lamps disables it.
            return _selection.Lamps != null
                   && !_selection.Lamps.Any()
                   && !_isPivotSelected;
        }
    }
}
