/*
 * Wraps a repository entry for display. A static constructor builds one table per enum, mapping
 * each value to its localized label, and each property picks a label or a value from the model.
 * Entries that are not lamps get empty strings, zero or null for the lamp fields. Entries that are
 * not scene objects show the Others category. Properties are computed on every read, so they
 * follow the current state of Model.
 */
using AlbeDor.Core.Services.RepositoryManager;
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Enums.LampData;
using AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.Controls
{
    public class RepositoryItemVM
    {
        /// <summary>
        /// These lookup tables are shared by every instance and only written in the static
        /// constructor.
        /// </summary>
        private static readonly Dictionary<SceneEntityCategories, string> _categories;
        private static readonly Dictionary<LampApplicationTypes, string> _applicationTypes;
        private static readonly Dictionary<MountingTypes, string> _mountingTypes;
        private static readonly Dictionary<LampShape, string> _shapes;
        private static readonly Dictionary<EmissionTypes, string> _emissionTypes;
        private static readonly Dictionary<LightSurfaces, string> _lightSurfaces;
        private static readonly Dictionary<ControlTypes, string> _controlTypes;
        /// <summary>
        /// Runs once before first use. An enum value with no entry makes the matching property's
        /// indexer throw KeyNotFoundException. The shape and light-surface tables share the Tube
        /// and Line labels.
        /// </summary>
        static RepositoryItemVM()
        {
            _categories = new Dictionary<SceneEntityCategories, string>();
            _categories[SceneEntityCategories.Others] = Resources.Enum_ObjectCategory_Other;
            _categories[SceneEntityCategories.Buildings] = Resources.Enum_ObjectCategory_Buildings;
            _categories[SceneEntityCategories.Interior] = Resources.Enum_ObjectCategory_Interior;
            _categories[SceneEntityCategories.Technics] = Resources.Enum_ObjectCategory_Technics;
            _categories[SceneEntityCategories.Infrastructure] = Resources.Enum_ObjectCategory_Infrastructure;
            _categories[SceneEntityCategories.Vegetation] = Resources.Enum_ObjectCategory_Vegetation;

            _applicationTypes = new Dictionary<LampApplicationTypes, string>();
            _applicationTypes[LampApplicationTypes.Indoor] = Resources.Indoor;
            _applicationTypes[LampApplicationTypes.Outdoor] = Resources.Outdoor;

            _mountingTypes = new Dictionary<MountingTypes, string>();
            _mountingTypes[MountingTypes.SurfaceMounted] = Resources.SurfaceMounted;
            _mountingTypes[MountingTypes.Recessed] = Resources.Recessed;
            _mountingTypes[MountingTypes.Pendant] = Resources.Pendant;
            _mountingTypes[MountingTypes.Ground] = Resources.Ground;

            _shapes = new Dictionary<LampShape, string>();
            _shapes[LampShape.Line] = Resources.Line;
            _shapes[LampShape.Round] = Resources.Round;
            _shapes[LampShape.Square] = Resources.Square;
            _shapes[LampShape.Dot] = Resources.Dot;
            _shapes[LampShape.Tube] = Resources.Tube;
            _shapes[LampShape.Model3D] = Resources._3DModel;

            _emissionTypes = new Dictionary<EmissionTypes, string>();
            _emissionTypes[EmissionTypes.Spotlight] = Resources.Spotlight;
            _emissionTypes[EmissionTypes.DirectView] = Resources.DirectView;

            _lightSurfaces = new Dictionary<LightSurfaces, string>();
            _lightSurfaces[LightSurfaces.Tube] = Resources.Tube;
            _lightSurfaces[LightSurfaces.Line] = Resources.Line;
            _lightSurfaces[LightSurfaces.Point] = Resources.Point;

            _controlTypes = new Dictionary<ControlTypes, string>();
            _controlTypes[ControlTypes.Analog1_10v] = Resources.Analog1_10v;
            _controlTypes[ControlTypes.DALI] = Resources.DALI;
            _controlTypes[ControlTypes.DMX] = Resources.DMX;
            _controlTypes[ControlTypes.None] = Resources.None;
            _controlTypes[ControlTypes.PLC] = Resources.PLC;
            _controlTypes[ControlTypes.PWM] = Resources.PWM;
            _controlTypes[ControlTypes.RDM] = Resources.RDM;
            _controlTypes[ControlTypes.Wireless] = Resources.Wireless;
        }
        public RepositoryItemVM(RepositoryItem model)
        {
            // Model is kept by reference, and the label properties read it on every access.
            Model = model;
        }
        public RepositoryItem Model { get; private set; }
        public string Name { get { return Model.Name; } }
        public Guid Id { get { return Model.Id; }  }
        public string Category
        {
            get
            {
                // Any other kind of entry falls back to the Others label.
                if(Model is RepositorySceneObject sceneObject)
                    return _categories[sceneObject.Category];
                return _categories[SceneEntityCategories.Others];
            }
        }
        public string ApplicationType
        {
            get
            {
                // Each lamp property tests the model's type on every read. Entries that are not
                // lamps get string.Empty here.
                if(Model is RepositoryLamp lamp)
                    return _applicationTypes[lamp.ApplicationType];
                return string.Empty;
            }
        }
        public string MountingType
        {
            get
            {
                if(Model is RepositoryLamp lamp)
                    return _mountingTypes[lamp.MountingType];
                return string.Empty;
            }
        }
        public string LuminaryImage
        {
            get
            {
                // FirstOrDefault gives null, not an empty string, when the lamp has no images.
                if(Model is RepositoryLamp lamp)
                    return lamp.Images.FirstOrDefault();
                return string.Empty;
            }
        }
        public string Shape
        {
            get
            {
                if(Model is RepositoryLamp lamp)
                    return _shapes[lamp.Shape];
                return string.Empty;
            }
        }
        public string EmissionType
        {
            get
            {
                if(Model is RepositoryLamp lamp)
                    return _emissionTypes[lamp.EmissionType];
                return string.Empty;
            }
        }
        public string LightSurface
        {
            get
            {
                if(Model is RepositoryLamp lamp)
                    return _lightSurfaces[lamp.LightSurface];
                return string.Empty;
            }
        }
        public string ColorScheme
        {
            get
            {
                // Removes every space, so "R, G, B" becomes "R,G,B". A null Colors value throws
                // here.
                if(Model is RepositoryLamp lamp)
                    return lamp.Colors.Replace(" ", "");
                return string.Empty;
            }
        }
        /// <summary>
        /// Unlike the nullable numbers below, entries that are not lamps show 0 here.
        /// </summary>
        public int PixelCount
        {
            get
            {
                if(Model is RepositoryLamp lamp)
                    return lamp.PixelCount;
                return 0;
            }
        }
        public string Control
        {
            get
            {
                if(Model is RepositoryLamp lamp)
                    return _controlTypes[lamp.ControlType];
                return string.Empty;
            }
        }
        public string IP
        {
            get
            {
                if(Model is RepositoryLamp lamp)
                    return lamp.IPType.ToString();
                return string.Empty;
            }
        }
        public string ManufactureName
        {
            get
            {
                if(Model is RepositoryLamp lamp)
                    return lamp.ManufactureName;
                return string.Empty;
            }
        }
        public string Serie
        {
            get
            {
                if(Model is RepositoryLamp lamp)
                    return lamp.Series;
                return string.Empty;
            }
        }
        public string Voltage
        {
            get
            {
                // Built from the minimum voltage only: a Vmin of 24 gives "24V" followed by the
                // text of VoltageType. Entries that are not lamps get null, unlike the empty
                // strings of the other text properties.
                if(Model is RepositoryLamp lamp)
                    return $"{lamp.Vmin}V{lamp.VoltageType.ToString()}";
                return null;
            }
        }
        /// <summary>
        /// Nullable, so entries that are not lamps show no value rather than zero.
        /// </summary>
        public float? Power
        {
            get
            {
                if(Model is RepositoryLamp lamp)
                    return lamp.Power;
                return null;
            }
        }
        public float? LightFlux
        {
            get
            {
                if(Model is RepositoryLamp lamp)
                    return lamp.LightFlux;
                return null;
            }
        }
        public float? Weight
        {
            get
            {
                if(Model is RepositoryLamp lamp)
                    return lamp.Weight;
                return null;
            }
        }
        public string Size
        {
            get
            {
                if(Model is RepositoryLamp lamp)
                {
                    // Each dimension is scaled by 1000 and formatted in the current culture with
                    // grouping and up to two decimals. With a comma group separator, 1.2345
                    // becomes 1234.5 and shows as "1,234.5", and 0.0123456 shows as "12.35". A
                    // zero dimension formats as an empty string, because the pattern has only #
                    // placeholders.
                    float l = lamp.Length * 1000f;
                    float w = lamp.Width * 1000f;
                    float h = lamp.Height * 1000f;
                    // The three values are joined by "; " in length, width, height order.
                    return $"{l.ToString("#,###.##")}; {w.ToString("#,###.##")}; {h.ToString("#,###.##")}";
                }
                return string.Empty;
            }
        }
    }
}
