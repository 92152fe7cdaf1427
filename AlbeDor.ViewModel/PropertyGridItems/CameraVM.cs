/*
 * Exposes a camera's From and To points as two Vector3 rows added to the base property grid rows.
 * The setters do not assign the points directly. They pass a full camera change, with the other
 * point and the camera type unchanged, to the history command builder. The grid is refreshed when
 * the model raises FromChanged or ToChanged.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.ViewModel.PropertyGridItems.Base;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;
using System.Numerics;
using AlbeDor.Model.Services.CommandBuilder;

namespace AlbeDor.ViewModel.PropertyGridItems
{
    public class CameraVM<T> : TreeVM<T> where T : Camera
    {
        public CameraVM(T model) : base(model)
        {
            model.FromChanged += Model_FromChanged;
            model.ToChanged += Model_ToChanged;
        }

        #region Props

        public Vector3 To
        {
            get
            {
                return Model.To;
            }
            set
            {
                // Only To changes; the current From and Type are passed through, so the change
                // goes through the same history command used for other camera edits.
                HistoryCommandBuilder.Current.DoChangeCamera(Model, value, Model.From, Model.Type);
            }
        }

        public Vector3 From
        {
            get
            {
                return Model.From;
            }
            set
            {
                // Mirror of the To setter: only From changes, and To and Type are taken from the
                // model as they are now.
                HistoryCommandBuilder.Current.DoChangeCamera(Model, Model.To, value, Model.Type);
            }
        }
        #endregion
        public override void Dispose()
        {
            // Both handlers are removed before base disposal so that the camera's events stop
            // calling this view model.
            Model.FromChanged -= Model_FromChanged;
            Model.ToChanged -= Model_ToChanged;
            base.Dispose();
        }

        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            // Unlike the import properties view model, these rows are appended to the list the
            // base class builds.
            var coll = base.GetStandardPropertyColl();
            coll.AddRange(new ControlDescription[]
            {
                new ControlDescription
                {
                    PropertyName = nameof(From),
                    DisplayName = UI.Strings.Resources.CameraFrom,
                    Control = ControlEnum.Vector3Single,
                    Category=UI.Strings.Resources.General,
                },
                new ControlDescription
                {
                    PropertyName = nameof(To),
                    DisplayName = UI.Strings.Resources.CameraTo,
                    Control = ControlEnum.Vector3Single,
                    Category=UI.Strings.Resources.General,
                },
            });
            return coll;
        }

        private void Model_ToChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(To));
        }

        private void Model_FromChanged(object sender, EventArgs e)
        {

            NotifyPropertyChanged(nameof(From));
        }
    }
}
