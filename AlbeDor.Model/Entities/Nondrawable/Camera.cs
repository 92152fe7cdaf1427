/*
 * Keeps a viewpoint's look-from and look-to points, camera type, view type and fill mode as
 * properties marked for saving. From and To each raise their own change event, only when the
 * assigned value differs, so listeners can follow either point separately. Type, CameraViewType
 * and FillMode raise nothing when set.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Entities.Base;

namespace AlbeDor.Model.Entities.Nondrawable
{
    /// <summary>
    /// A saved viewpoint of the scene: where the camera looks from and to, its type, its view type
    /// and fill mode. Selecting it puts the viewport's camera there (SceneManager.UpdateCamera).
    /// </summary>
    public class Camera : LCObject, ISaveLoad
    {
        #region Events
        public event EventHandler FromChanged;
        public event EventHandler ToChanged;
        #endregion

        #region Fields
        private Vector3 _from;
        private Vector3 _to;
        #endregion

        #region Public properties
        [SaveLoad]
        public Vector3 From
        {
            get => _from;
            set
            {
                // Vector3 equality compares all three components exactly, so assigning an equal
                // point raises no FromChanged, while one that differs only by rounding still does.
                if (_from != value)
                {
                    _from = value;
                    FromChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        [SaveLoad]
        public Vector3 To
        {
            get => _to;
            set
            {
                // The same rule as From applies: ToChanged fires only for a different vector,
                // after _to already holds it.
                if (_to != value)
                {
                    _to = value;
                    ToChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        [SaveLoad]
        public CameraTypes Type { get; set; }

        [SaveLoad]
        public CameraViewType CameraViewType { get; set; }

        [SaveLoad]
        public FillMode FillMode { get; set; }
        #endregion

        #region ISaveLoad
        public void Save(string projectFolderPath)
        {
        }

        public void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
        {
        }
        #endregion
    }
}
