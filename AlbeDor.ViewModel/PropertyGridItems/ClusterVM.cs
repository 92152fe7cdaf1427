/*
 * Builds the property grid for a cartesian cluster of scene objects, adding pivot, step, dimension
 * and reset rows to the base scene-object rows. Changes to dimensions and step are clamped and
 * then passed to the model or to the history command builder, and the model's DimensionsChanged
 * and StepChanged events drive the grid refresh. The step row's descriptor is created once and
 * mutated afterwards: its per-axis flags follow the dimensions, and its overall enabled state is
 * recomputed each time the standard list is built. The reset action rebuilds instance pivots and
 * transforms inside one history container.
 */
using NLog;
using AlbeDor.Global;
using AlbeDor.Mathematics;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using AlbeDor.ViewModel.PropertyGridItems.Base;

namespace AlbeDor.ViewModel.PropertyGridItems
{
    public class ClusterVM<T> : SceneObjectVM<T> where T : LCCartesianCluster
    {
        private readonly SceneManager _sceneManager;
        /// <summary>
        /// Kept as a field rather than rebuilt so the DimensionsChanged handler can update its
        /// per-axis flags in place.
        /// </summary>
        private ControlDescriptionVector3 _stepControlDescriptor;

        public ClusterVM(T model, SceneManager sceneManager, IRoomManager roomManager, IColorsMap colorsMap, IInteractionService interactionService) : base(model, sceneManager, roomManager, colorsMap, interactionService)
        {
            _sceneManager = sceneManager;

            // The per-axis flags start from the current dimensions and are refreshed in
            // Model_DimensionsChanged.
            _stepControlDescriptor = new ControlDescriptionVector3()
            {
                PropertyName = nameof(Step),
                DisplayName = Resources.Step,
                Control = ControlEnum.Vector3Single,
                Category = Resources.General,
                IsEnabled = true,
                IsXFieldEnabled = IsXStepEnabled,
                IsYFieldEnabled = IsYStepEnabled,
                IsZFieldEnabled = IsZStepEnabled,

            };

            model.DimensionsChanged += Model_DimensionsChanged;
            model.StepChanged += Model_StepChanged;
        }

        #region Properties
        public Vector3 Step
        {
            get => Model.Step;
            set => SetStep(value);
        }
        public Vector3 Dimensions
        {
            get => (Vector3)Model.Dimensions;
            set
            {
                // Each axis is raised to at least 1, so (0, 3, -2) becomes (1, 3, 1).
                Vector3 newValue = value;

                //Минимал на случай отрицательного размера
                if (newValue.X < 1)
                    newValue.X = 1;
                if (newValue.Y < 1)
                    newValue.Y = 1;
                if (newValue.Z < 1)
                    newValue.Z = 1;
                // The container groups whatever history commands SetDimensions records into one
                // entry, named by the resource string passed to CloseContainer.
                HistoryCommandBuilder.Current.OpenContainer();

                try
                {
                    Model.SetDimensions(newValue);
                }
                catch (Exception e)
                {
                    // Failures are logged and not rethrown, and the finally block still closes the
                    // container.
                    LogManager.GetCurrentClassLogger().Error(e);
                }
                finally
                {
                    HistoryCommandBuilder.Current.CloseContainer(Resources.Cmd_ChangeClusterDimension);
                }
            }
        }

        public string ResetCluster => Resources.Reset;

        /// <summary>
        /// An axis's step is editable only when the cluster has more than one instance along it,
        /// since with a single instance there is no spacing.
        /// </summary>
        public bool IsXStepEnabled
        {
            get => Dimensions.X > 1;
        }

        public bool IsYStepEnabled
        {
            get => Dimensions.Y > 1;
        }

        public bool IsZStepEnabled
        {
            get => Dimensions.Z > 1;
        }
        #endregion

        public override void Dispose()
        {
            Model.DimensionsChanged -= Model_DimensionsChanged;
            Model.StepChanged -= Model_StepChanged;
            base.Dispose();
        }
        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            // Step, dimensions and reset can be edited only in the scene room and when the
            // cluster is visible and unlocked. This is evaluated each time the list is built.
            bool stepEditable = RoomManager.CurrentRoomType == AlbeDor.Model.Rooms.Rooms.Scene
                                    && Model.IsVisible
                                    && !Model.IsLocked;
            _stepControlDescriptor.IsEnabled = stepEditable;
            var coll = base.GetStandardPropertyColl();
            coll.AddRange(new ControlDescription[]
            {
                PivotControlDescription,
                _stepControlDescriptor,
                new ControlDescription
                {
                    PropertyName = nameof(Dimensions),
                    DisplayName = Resources.Dimensions,
                    Control = ControlEnum.Vector3Int,
                    Category = Resources.General,
                    IsEnabled = stepEditable,
                },
                new ControlDescription
                {
                    PropertyName = nameof(ResetCluster),
                    Control = ControlEnum.StandaloneButton,
                    Category = Resources.General,
                    ActionTitle = Resources.Reset,
                    Action = ResetClusterInstancesPosition,
                    IsEnabled = stepEditable,
                },
            });
            return coll;
        }

        /// <summary>
        /// In attached mode the grid shows position and orientation only, and both rows are
        /// disabled.
        /// </summary>
        protected override List<ControlDescription> GetAttachPropertyColl()
        {
            var coll = new List<ControlDescription>();
            coll.AddRange(new ControlDescription[]
            {
                new ControlDescription
                {
                    PropertyName = nameof(Position),
                    DisplayName = Resources.Position,
                    Control = ControlEnum.Vector3Single,
                    IsEnabled=false,
                    Category = Resources.General,
                },
                new ControlDescription
                {
                    PropertyName = nameof(Orientation),
                    DisplayName = Resources.Orientation,
                    Control = ControlEnum.Vector3Degree,
                    IsEnabled=false,
                    Category = Resources.General,
                },
            });
            return coll;
        }

        private void Model_StepChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(Step));
        }

        private void Model_DimensionsChanged(object sender, EventArgs e)
        {
            // The dimensions notification comes first, and the per-axis flags that follow read the
            // model's updated dimensions.
            NotifyPropertiesChanged(nameof(Dimensions));
            _stepControlDescriptor.IsXFieldEnabled = IsXStepEnabled;
            _stepControlDescriptor.IsYFieldEnabled = IsYStepEnabled;
            _stepControlDescriptor.IsZFieldEnabled = IsZStepEnabled;
            CalculateLamps();
        }

        private void SetStep(Vector3 newStep)
        {
            var instances = Model.GetInstances();
            // An empty or null instance list makes the setter throw, because the first instance's
            // size is needed below.
            if (instances == null || !instances.Any()) throw new Exception("Cluster is empty");
            var originSize = instances[0].GetSize();

            //Минимал на случай очень маленького шага
            if (originSize.X > newStep.X)
                newStep.X = originSize.X;
            if (originSize.Y > newStep.Y)
                newStep.Y = originSize.Y;
            if (originSize.Z > newStep.Z)
                newStep.Z = originSize.Z;

            // If the step has not changed, within NearEqual tolerance, no history command is
            // recorded.
            if (LCMath.NearEqual(Step, newStep)) return;//Не изменился

            // New instance transforms are derived from the new and old steps and recorded together
            // with the step change in one command.
            var coll = Model.GetInstanceTransform(newStep, Step);
            HistoryCommandBuilder.Current.ClusterChangeStep(Model, newStep, coll);
        }

        private void ResetClusterInstancesPosition()
        {
            // First map: each instance goes to its regular grid position, with identity rotation
            // and unit scale, and is used as the new pivot.
            var coll = new Dictionary<LCSceneObject, CommonEntities.Transforms>();
            foreach (var instPos in Model.GetRegularInstancePosition())
                coll.Add(instPos.Key, new CommonEntities.Transforms(instPos.Value, Quaternion.Identity, Vector3.One));
            var instancesResetColl = new Dictionary<LCSceneObject, CommonEntities.Transforms>();
            // Second map: each instance gets zero translation and identity rotation relative to
            // its pivot, keeping its current scale.
            Helper.ForEach(coll, x => instancesResetColl.Add(x.Key, new CommonEntities.Transforms(Vector3.Zero, Quaternion.Identity, x.Key.Scale)));
            try
            {
                // The pivot move and the transform reset go into one history container, so a
                // single undo step restores both.
                _sceneManager.StartTransformation();
                HistoryCommandBuilder.Current.OpenContainer();
                HistoryCommandBuilder.Current.MovePivotPoint(coll);
                HistoryCommandBuilder.Current.TransformObjects(instancesResetColl);
                HistoryCommandBuilder.Current.CloseContainer();
            }
            finally
            {
                // In the finally block, so the scene leaves transformation mode even when a
                // history call throws.
                _sceneManager.EndTransformation();
            }
        }
    }
}
