/*
 * Exposes a lamp model to the property grid. Read-only text properties format the lamp descriptor
 * and luminaire data. Brightness, Color and IsReverse turn edits into history commands instead of
 * writing the model directly. The constructor wires two-way updates: the model's BrightnessChanged
 * event is re-raised as a Brightness notification, and the colour view model's ColorChanged event
 * becomes a lamp colour command; Dispose removes both handlers. GetStandardPropertyColl adds rows
 * in a fixed order (base rows, an optional Reverse checkbox, General rows, then Parameters rows)
 * and then strips rows by room and lamp type. GetAddingPropertyColl returns a separate, fixed list
 * of disabled Parameters rows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Enums.LampData;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Entities;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Drawable.LampData;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using UIStrings = AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.PropertyGridItems
{
    using Rooms = AlbeDor.Model.Rooms.Rooms;
    /// <summary>
    /// These attributes tie this generic view model to each listed model type, from plain and
    /// custom lamps to sensors, points and connector points. The constraint T : LCLamp still holds,
    /// so Model.LampDescriptor and Model.Luminary are read below without type checks.
    /// </summary>
    [PropertyVMType(typeof(LCLamp))]
    [PropertyVMType(typeof(LCCustomLamp))]
    [PropertyVMType(typeof(LCPoint))]
    [PropertyVMType(typeof(LCCustomSensor))]
    [PropertyVMType(typeof(LCCustomDirectViewLamp))]
    [PropertyVMType(typeof(LCCustomPointLamp))]
    [PropertyVMType(typeof(LCCustomLinearLamp))]
    [PropertyVMType(typeof(LCCustomSurfaceLamp))]
    [PropertyVMType(typeof(LCConnectorPoint))]
    public class LampVM<T> : SceneEntityVM<T> where T : LCLamp
    {
        /// <summary>
        /// Kept from the constructor because both the brightness command and the colour command
        /// take the colours map along with the lamp.
        /// </summary>
        private readonly IColorsMap _colorsMap;

        private readonly string _definitionCategory = UIStrings.Resources.Definition;
        private readonly string _photometryCategory = UIStrings.Resources.Photometry;

        /// <summary>
        /// The base constructor runs first, so Model and RoomManager are already set when this body
        /// reads Model.LightColor and Model.LampDescriptor.Colors to build the colour view model.
        /// </summary>
        public LampVM(T model, SceneManager sceneManager, IRoomManager roomManager, IColorsMap colorsMap, IInteractionService interactionService)
            : base(model, sceneManager, roomManager, colorsMap, interactionService) 
        {
            _colorsMap = colorsMap;
            // This subscription is matched by the removal in Dispose. A .NET event keeps a
            // reference to its handler's target, so a view model that is never disposed stays
            // reachable through its model.
            model.BrightnessChanged += Model_BrightnessChanged;
            // The popup starts from the model's current light colour, converted through the
            // descriptor's colour list. The same list is handed to the composite colour so that
            // ColorChanged can map edits back to a lamp colour later.
            Color = new CompositeColorVM(Model.LightColor.GetLampColor(Model.LampDescriptor.Colors), interactionService, Model.LampDescriptor.Colors);
            Color.ColorChanged += ColorChanged;
        }

        /// <summary>
        /// Joins length, width and height into one text, each multiplied by 1000 and formatted with
        /// "#,###.##". In an invariant culture, dimensions of 1.2, 0.3 and 0.05 give "1,200; 300;
        /// 50". A zero dimension prints nothing, because every digit placeholder is optional, so it
        /// leaves an empty slot between the semicolons.
        /// </summary>
        public string SizeStr
        {
            get
            {
                var l = Model.LampDescriptor.PhysicalParams.Length * 1000;
                var w = Model.LampDescriptor.PhysicalParams.Width * 1000;
                var h = Model.LampDescriptor.PhysicalParams.Height * 1000;
                return $"{l.ToString("#,###.##")}; {w.ToString("#,###.##")}; {h.ToString("#,###.##")}";
            }
        }

        /// <summary>
        /// Reads straight from the model but never writes to it. A new value goes through a history
        /// command, and the refreshed value reaches the grid when the model raises
        /// BrightnessChanged.
        /// </summary>
        public float Brightness
        {
            get => Model.Brightness;
            set
            {
                // Differences of 0.001 or less are ignored. A slider step from 0.5 to 0.5005
                // issues no command, while a step from 0.5 to 0.51 creates one.
                if (Math.Abs(Model.Brightness - value) > 0.001f)
                    HistoryCommandBuilder.Current.ChangeSelectedLampsBrightness(value, _colorsMap, Model);
            }
        }

        /// <summary>
        /// Matte and Frosted have their own labels; every other glass type value falls through to
        /// the Clear label.
        /// </summary>
        public string GlassType
        {
            get => Model.LampDescriptor.Optical.GlassType switch
            {
                GlassTypes.Matte => UIStrings.Resources.Matte,
                GlassTypes.Frosted => UIStrings.Resources.Frosted,
                _ => UIStrings.Resources.Clear,
            };
        }
        /// <summary>
        /// Only DirectView is singled out; any other emission type is shown as Spotlight.
        /// </summary>
        public string EmissionType
        {
            get => Model.LampDescriptor.Optical.EmissionType switch
            {
                EmissionTypes.DirectView => UIStrings.Resources.DirectView,
                _ => UIStrings.Resources.Spotlight,
            };
        }
        /// <summary>
        /// Line and Tube map to their own labels; any other surface value is shown as Point.
        /// </summary>
        public string LightSurface
        {
            get => Model.LampDescriptor.Optical.LightSurface switch
            {
                LightSurfaces.Line => UIStrings.Resources.Line,
                LightSurfaces.Tube => UIStrings.Resources.Tube,
                _ => UIStrings.Resources.Point,
            };
        }

        /// <summary>
        /// Unlike Brightness, this setter and the other Luminary setters below write straight into
        /// the model and bypass the history command builder.
        /// </summary>
        public string LuminaireDefinitionTest
        {
            get => Model.Luminary.Definition.Test;
            set => Model.Luminary.Definition.Test = value;
        }
        public string LuminaireDefinitionTestLab
        {
            get => Model.Luminary.Definition.Testlab;
            set => Model.Luminary.Definition.Testlab = value;
        }
        public string LuminaireDefinitionDate
        {
            get => Model.Luminary.Definition.Date;
            set => Model.Luminary.Definition.Date = value;
        }
        /// <summary>
        /// Manufacturer is read from Luminary itself rather than from its Definition, unlike the
        /// neighbouring properties.
        /// </summary>
        public string LuminaireManufacturer
        {
            get => Model.Luminary.Manufacturer;
            set => Model.Luminary.Manufacturer = value;
        }
        public string LuminaireDefinitionLumcat
        {
            get => Model.Luminary.Definition.Lumcat;
            set => Model.Luminary.Definition.Lumcat = value;
        }
        public string LuminaireDefinitionLuminaire
        {
            get => Model.Luminary.Definition.Luminaire;
            set => Model.Luminary.Definition.Luminaire = value;
        }
        public string LuminaireDefinitionLampcat
        {
            get => Model.Luminary.Definition.Lampcat;
            set => Model.Luminary.Definition.Lampcat = value;
        }
        public string LuminaireDefinitionLamp
        {
            get => Model.Luminary.Definition.Lamp;
            set => Model.Luminary.Definition.Lamp = value;
        }
        public string LuminaireDefinitionOther
        {
            get => Model.Luminary.Definition.Other;
            set => Model.Luminary.Definition.Other = value;
        }
        public string LuminaireDefinitionStandard
        {
            get => Model.Luminary.Definition.Standard;
            set => Model.Luminary.Definition.Standard = value;
        }

        /// <summary>
        /// The geometry properties are read-only text. The numeric ones use the same "#,###.##"
        /// format as SizeStr but with no scaling, so a width of 600 shows as "600" and a width of 0
        /// shows as empty text.
        /// </summary>
        public string LuminaireGeometryMetricSysValue
        {
            get => Model.Luminary.Geometry.MetricSysValue;
        }
        public string LuminaireGeometryWidth
        {
            get => Model.Luminary.Geometry.Width.ToString("#,###.##");
        }
        public string LuminaireGeometryLength
        {
            get => Model.Luminary.Geometry.Length.ToString("#,###.##");
        }
        public string LuminaireGeometryHeight
        {
            get => Model.Luminary.Geometry.Height.ToString("#,###.##");
        }
        /// <summary>
        /// Maps each listed shape to its resource label; any value not listed falls to the Unknown
        /// label.
        /// </summary>
        public string LuminaireGeometryShape
        {
            get
            {
                switch (Model.Luminary.Geometry.Shape)
                {
                    case LumShapes.Ellipsoid:
                        return UIStrings.Resources.Ellipsoid;
                    case LumShapes.EllipticDisk:
                        return UIStrings.Resources.EllipticDisk;
                    case LumShapes.HorizontalCylinder:
                        return UIStrings.Resources.HorizontalCylinder;
                    case LumShapes.OtherShape:
                        return UIStrings.Resources.OtherShape;
                    case LumShapes.Point:
                        return UIStrings.Resources.Point;
                    case LumShapes.RectangularBox:
                        return UIStrings.Resources.RectangularBox;
                    case LumShapes.Sphere:
                        return UIStrings.Resources.Sphere;
                    case LumShapes.VerticalCylinder:
                        return UIStrings.Resources.VerticalCylinder;
                    default:
                        return UIStrings.Resources.Unknown;
                }
            }
        }

        /// <summary>
        /// The only writable photometry value in this class; like the definition strings, it is set
        /// directly on the model.
        /// </summary>
        public int LuminairePhotometryLampNum
        {
            get => Model.Luminary.Photometry.LampNum;
            set => Model.Luminary.Photometry.LampNum = value;
        }
        /// <summary>
        /// LightFlux, BallastCoeff, Power and MaxCandels all use "#,###.##", so fractions round to
        /// two places: 1234.567 becomes "1,234.57" in an invariant culture, and zero gives empty
        /// text.
        /// </summary>
        public string LuminaireLightFlux
        {
            get => Model.Luminary.LightFlux.ToString("#,###.##");
        }
        public string LuminairePhotometryPhotometryTypeValue
        {
            get => Model.Luminary.Photometry.PhotometryTypeValue;
        }
        public string LuminairePhotometryBallastCoeff
        {
            get => Model.Luminary.Photometry.BallastCoeff.ToString("#,###.##");
        }
        public string LuminairePower
        {
            get => Model.Luminary.Power.ToString("#,###.##");
        }
        public string LuminairePhotometryMaxCandels
        {
            get => Model.Luminary.Photometry.MaxCandels.ToString("#,###.##");
        }

        /// <summary>
        /// Counts logical pixels from the descriptor's address map. This is a different source from
        /// the AddressData.PixelsCount that decides whether the Reverse row is offered.
        /// </summary>
        public int PixelsCount
        {
            get => Model.LampDescriptor.AddressMapInfo.LogicalPixelsCount;
        }
        /// <summary>
        /// Strips every space from the descriptor's colour text, so a value such as "a b c"
        /// displays as "abc".
        /// </summary>
        public string Colors
        {
            get => Model.LampDescriptor.GetColors().Replace(" ", "");
        }
        /// <summary>
        /// ControlTypes.None and any value outside the listed cases both show the None label.
        /// </summary>
        public string Control
        {
            get
            {
                switch (Model.LampDescriptor.Electric.ControlType)
                {
                    case ControlTypes.PWM:
                        return UIStrings.Resources.PWM;
                    case ControlTypes.Analog1_10v:
                        return UIStrings.Resources.Analog1_10v;
                    case ControlTypes.DMX:
                        return UIStrings.Resources.DMX;
                    case ControlTypes.RDM:
                        return UIStrings.Resources.RDM;
                    case ControlTypes.DALI:
                        return UIStrings.Resources.DALI;
                    case ControlTypes.PLC:
                        return UIStrings.Resources.PLC;
                    case ControlTypes.Wireless:
                        return UIStrings.Resources.Wireless;
                    case ControlTypes.None:
                    default:
                        return UIStrings.Resources.None;
                }
            }
        }
        /// <summary>
        /// The text is whatever the ingress protection value's own ToString produces.
        /// </summary>
        public string Ip
        {
            get
            {
                var electric = Model.LampDescriptor.Electric;
                return electric.IngressProtection.ToString();
            }
        }
        /// <summary>
        /// Only the minimum voltage is shown. For a Vmin of 24, the text is "24V" followed directly
        /// by VoltageType's text, with no space between them.
        /// </summary>
        public string Voltage
        {
            get
            {
                var electric = Model.LampDescriptor.Electric;
                return $"{Model.LampDescriptor.Electric.Vmin}V{electric.VoltageType}";
            }
        }
        /// <summary>
        /// In "# ##0.##" the space is a literal, so 1234.5 gives "1 234.5" and 12345 gives "12
        /// 345". For 50 the result is " 50" with a leading space, which Trim removes. Zero shows as
        /// "0" because of the 0 placeholder.
        /// </summary>
        public string Power
        {
            get
            {
                var electric = Model.LampDescriptor.Electric;
                return electric.Watt.ToString("# ##0.##").Trim();
            }
        }
        /// <summary>
        /// Virtual, so a subclass can supply its own flux text. Both property lists bind by
        /// nameof(Flux), so an override shows in either list. It uses the same format and trimming
        /// as Power.
        /// </summary>
        public virtual string Flux
        {
            get
            {
                var optical = Model.LampDescriptor.Optical;
                return optical.LightFlux.ToString("# ##0.##").Trim();
            }
        }
        /// <summary>
        /// Uses the same format and trimming as Power, applied to the physical weight.
        /// </summary>
        public string Weight
        {
            get
            {
                var physicalParams = Model.LampDescriptor.PhysicalParams;
                return physicalParams.Weight.ToString("# ##0.##").Trim();
            }
        }
        /// <summary>
        /// PartNumber shows the vendor's lamp name and Manufacture shows the producer code.
        /// Together with Series, they appear only as read-only rows in the standard list.
        /// </summary>
        public string PartNumber
        {
            get => Model.LampDescriptor.Vendor.LampName;
        }
        public string Manufacture
        {
            get => Model.LampDescriptor.Vendor.ProducerCode;
        }
        public string Series
        {
            get => Model.LampDescriptor.Vendor.Series;
        }

        /// <summary>
        /// A lamp without address data reads as not reversed. Setting the flag on such a lamp does
        /// nothing and creates no command.
        /// </summary>
        public bool IsReverse
        {
            get => Model.AddressData?.IsReverse ?? false;
            set
            {
                if (Model.AddressData == null) return;
                // The reverse command takes a list of address lamps, so the single AddressData is
                // wrapped in a one-element list.
                HistoryCommandBuilder.Current.ChangeLampDataReverse(new List<LCAddressLamp>() { Model.AddressData }, value);
            }
        }

        /// <summary>
        /// Removes the two handlers added in the constructor before the base cleanup runs, so
        /// neither the model nor the colour view model keeps calling into this instance.
        /// </summary>
        public override void Dispose()
        {
            Model.BrightnessChanged -= Model_BrightnessChanged;
            Color.ColorChanged -= ColorChanged;
            base.Dispose();
        }

        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            // Starts from the base-class rows. Some of these are not meant for lamps and are
            // removed by ExceptNotLampsProperties at the end.
            var properties = base.GetStandardPropertyColl();
            // Colour, light-on, dimming, shadow and influence-radius rows are editable only in the
            // scene room; in other rooms they are still listed but disabled.
            bool isEnabledColor = RoomManager.CurrentRoomType == Rooms.Scene;
            // The colour view model is disabled as well as its row, so the popup cannot change the
            // colour outside the scene room.
            Color.IsEnabled = isEnabledColor;
            // The Reverse checkbox is added only in the engineering room, and only when the lamp's
            // address data has more than one pixel. A single-pixel lamp or one with no address
            // data gets no Reverse row.
            if (RoomManager.CurrentRoomType == Rooms.Engineering && Model.AddressData != null && Model.AddressData.PixelsCount > 1)
            {
                properties.Add(new ControlDescription()
                {
                    PropertyName = nameof(IsReverse),
                    DisplayName = UIStrings.Resources.Reversed,
                    Control = ControlEnum.CheckBox,
                    Category = UIStrings.Resources.Addressing
                });
            }
            // The dimming slider runs from 0 to 1 for direct-view lamps and from 0 to 10 for all
            // others, in steps of 0.01. The influence radius runs from 0 to 100 in steps of 1.
            // Both rows display with the "g2" mask.
            properties.AddRange(new ControlDescription[]
            {
                new()
                {
                    // ExceptPropertiesForEngineeringRoom removes all five of these General rows
                    // again in the engineering room. So only rooms that are neither the scene room
                    // nor the engineering room show them disabled.
                    PropertyName = nameof(Color),
                    DisplayName = UIStrings.Resources.Color,
                    Control = ControlEnum.CompositeColorPopup,
                    Category = UIStrings.Resources.General,
                    IsEnabled = isEnabledColor
                },
                new()
                {
                    PropertyName = nameof(IsLightOn),
                    DisplayName = UIStrings.Resources.SwitchOnLight,
                    Control = ControlEnum.CheckBox,
                    Category = UIStrings.Resources.General,
                    IsEnabled = isEnabledColor,
                },
                new()
                {
                    PropertyName = nameof(Brightness),
                    DisplayName = UIStrings.Resources.Dimming,
                    Control = ControlEnum.Slider,
                    Maximum = Model is LCCustomDirectViewLamp ? 1 : 10,
                    Minimum = 0,
                    TickFrequency = 0.01f,
                    Mask = "g2",
                    Category = UIStrings.Resources.General,
                    IsEnabled = isEnabledColor
                },
                new()
                {
                    PropertyName = nameof(CastShadows),
                    DisplayName = UIStrings.Resources.CastShadows,
                    Control = ControlEnum.CheckBox,
                    Category = UIStrings.Resources.General,
                    IsEnabled = isEnabledColor
                },
                new()
                {
                    PropertyName = nameof(MaxInfluenceSphereRadius),
                    Control = ControlEnum.NumericUpDown,
                    TickFrequency = 1,
                    Minimum = 0,
                    Maximum = 1e2f,
                    Mask = "g2",
                    MaskType = MaskEnum.Numeric,
                    IsEnabled = isEnabledColor,
                    DisplayName = UIStrings.Resources.InfluenceSphereRadius,
                    Category = UIStrings.Resources.General
                }
            });
            // Direct-view lamps get none of these read-only Parameters rows. Every other lamp type
            // gets the vendor, optical, pixel, colour, electric and physical rows.
            if (Model is not LCCustomDirectViewLamp)
            {
                properties.AddRange(new ControlDescription[]
                {
                    new()
                    {
                        // All of these rows are display-only. Each bound property has only a
                        // getter, and IsEnabled false keeps the text editors from taking input.
                        PropertyName = nameof(PartNumber),
                        DisplayName = UIStrings.Resources.PartNumber,
                        Control = ControlEnum.TextEdit,
                        IsEnabled = false,
                        Category = UIStrings.Resources.Parameters,
                    },
                    new()
                    {
                        PropertyName = nameof(Manufacture),
                        DisplayName =  UIStrings.Resources.Manufacturer,
                        Control = ControlEnum.TextEdit,
                        IsEnabled = false,
                        Category = UIStrings.Resources.Parameters,
                    },
                    new()
                    {
                        PropertyName = nameof(Series),
                        DisplayName =  UIStrings.Resources.Series,
                        Control = ControlEnum.TextEdit,
                        IsEnabled = false,
                        Category = UIStrings.Resources.Parameters,
                    },
                    new()
                    {
                        PropertyName = nameof(EmissionType),
                        DisplayName = UIStrings.Resources.EmissionType,
                        Control = ControlEnum.TextEdit,
                        IsEnabled = false,
                        Category = UIStrings.Resources.Parameters
                    },
                    new()
                    {
                        PropertyName = nameof(LightSurface),
                        DisplayName = UIStrings.Resources.LightSurface,
                        Control = ControlEnum.TextEdit,
                        IsEnabled = false,
                        Category = UIStrings.Resources.Parameters
                    },
                    new()
                    {
                        PropertyName = nameof(GlassType),
                        DisplayName = UIStrings.Resources.GlassType,
                        Control = ControlEnum.TextEdit,
                        IsEnabled = false,
                        Category = UIStrings.Resources.Parameters
                    },
                    new()
                    {
                        PropertyName = nameof(PixelsCount),
                        DisplayName = UIStrings.Resources.PixelCount,
                        Control = ControlEnum.TextEdit,
                        IsEnabled = false,
                        Category = UIStrings.Resources.Parameters
                    },
                    new()
                    {
                        PropertyName = nameof(Colors),
                        DisplayName = UIStrings.Resources.ColorScheme,
                        Control = ControlEnum.TextEdit,
                        IsEnabled = false,
                        Category = UIStrings.Resources.Parameters
                    },
                    new()
                    {
                        PropertyName = nameof(Control),
                        DisplayName = UIStrings.Resources.Control,
                        Control = ControlEnum.TextEdit,
                        IsEnabled = false,
                        Category = UIStrings.Resources.Parameters
                    },
                    new()
                    {
                        PropertyName = nameof(Ip),
                        DisplayName = UIStrings.Resources.Ip,
                        Control = ControlEnum.TextEdit,
                        IsEnabled = false,
                        Category = UIStrings.Resources.Parameters
                    },
                    new()
                    {
                        PropertyName = nameof(Voltage),
                        DisplayName = UIStrings.Resources.Voltage,
                        Control = ControlEnum.TextEdit,
                        IsEnabled = false,
                        Category = UIStrings.Resources.Parameters
                    },
                    new()
                    {
                        PropertyName = nameof(Power),
                        DisplayName = UIStrings.Resources.Power,
                        Control = ControlEnum.TextEdit,
                        IsEnabled = false,
                        Category = UIStrings.Resources.Parameters
                    },
                    new()
                    {
                        PropertyName = nameof(Flux),
                        DisplayName = UIStrings.Resources.Flux,
                        Control = ControlEnum.TextEdit,
                        IsEnabled = false,
                        Category = UIStrings.Resources.Parameters
                    },
                    new()
                    {
                        PropertyName = nameof(Weight),
                        DisplayName = UIStrings.Resources.Weight,
                        Control = ControlEnum.TextEdit,
                        IsEnabled = false,
                        Category = UIStrings.Resources.Parameters
                    },
                });
            }
            // Engineering-room filtering runs first, then the lamp-wide removals. Both remove rows
            // by name, so a row already dropped by one is simply not found by the other.
            ExceptPropertiesForEngineeringRoom(properties);
            ExceptNotLampsProperties(properties);
            return properties;
        }

        /// <summary>
        /// Drops base-class rows that do not apply to lamps: user scale, reset scale, the
        /// illuminable flag and the set-material command. When a row is absent, FirstOrDefault
        /// yields null, and List.Remove(null) just returns false, so a missing row causes no error.
        /// </summary>
        private void ExceptNotLampsProperties(List<ControlDescription> properties)
        {
            var zScaleProperty = properties.FirstOrDefault(p => p.PropertyName == nameof(UserScale));
            properties.Remove(zScaleProperty);

            var resetScaleProperty = properties.FirstOrDefault(x => x.PropertyName.Equals(nameof(ResetScale)));
            properties.Remove(resetScaleProperty);

            var isIlluminableProperty = properties.FirstOrDefault(x => x.PropertyName.Equals(nameof(Illuminable), StringComparison.InvariantCulture));
            properties.Remove(isIlluminableProperty);

            var setMaterialProperty = properties.FirstOrDefault(x => x.PropertyName.Equals(nameof(SetMaterialCommandText), StringComparison.InvariantCulture));
            properties.Remove(setMaterialProperty);

            // Direct-view lamps also lose the influence-radius and cast-shadow rows. In scene
            // rooms they keep only the colour, light-on and dimming rows under General.
            if (Model is LCCustomDirectViewLamp)
            {
                var maxInfluenceSphereRadiusProperty = properties.FirstOrDefault(p => p.PropertyName == nameof(MaxInfluenceSphereRadius));
                properties.Remove(maxInfluenceSphereRadiusProperty);

                var castShadowsProperty = properties.FirstOrDefault(p => p.PropertyName == nameof(CastShadows));
                properties.Remove(castShadowsProperty);
            }
        }

        /// <summary>
        /// Acts only in the engineering room, where it removes all five General rows added earlier.
        /// What remains is the base rows, the optional Reverse row and, for lamps that are not
        /// direct-view, the Parameters rows.
        /// </summary>
        private void ExceptPropertiesForEngineeringRoom(List<ControlDescription> properties)
        {
            if (RoomManager.CurrentRoomType != Rooms.Engineering) return;

            var colorProperty = properties.FirstOrDefault(p => p.PropertyName == nameof(Color));
            properties.Remove(colorProperty);
            var isLightOnProperty = properties.FirstOrDefault(p => p.PropertyName == nameof(IsLightOn));
            properties.Remove(isLightOnProperty);
            var dimmingProperty = properties.FirstOrDefault(p => p.PropertyName == nameof(Brightness));
            properties.Remove(dimmingProperty);
            var maxInfluenceSphereRadiusProperty = properties.FirstOrDefault(p => p.PropertyName == nameof(MaxInfluenceSphereRadius));
            properties.Remove(maxInfluenceSphereRadiusProperty);
            var castShadowsProperty = properties.FirstOrDefault(p => p.PropertyName == nameof(CastShadows));
            properties.Remove(castShadowsProperty);
        }

        /// <summary>
        /// Builds a fresh list that does not depend on room or lamp type. It holds the same
        /// disabled Parameters rows as the standard list, minus part number, manufacturer and
        /// series, plus a SizeStr row at the end.
        /// </summary>
        protected override List<ControlDescription> GetAddingPropertyColl()
        {
            var list = new List<ControlDescription>();
            list.AddRange(new ControlDescription[]
            {
                new()
                {
                    // Every row in this list has IsEnabled false and binds to a getter-only
                    // property, so nothing here can be edited.
                    PropertyName = nameof(EmissionType),
                    DisplayName = UIStrings.Resources.EmissionType,
                    Control = ControlEnum.TextEdit,
                    IsEnabled = false,
                    Category = UIStrings.Resources.Parameters
                },
                new()
                {
                    PropertyName = nameof(LightSurface),
                    DisplayName = UIStrings.Resources.LightSurface,
                    Control = ControlEnum.TextEdit,
                    IsEnabled = false,
                    Category = UIStrings.Resources.Parameters
                },
                new()
                {
                    PropertyName = nameof(GlassType),
                    DisplayName = UIStrings.Resources.GlassType,
                    Control = ControlEnum.TextEdit,
                    IsEnabled = false,
                    Category = UIStrings.Resources.Parameters
                },
                new()
                {
                    PropertyName = nameof(PixelsCount),
                    DisplayName = UIStrings.Resources.PixelCount,
                    Control = ControlEnum.TextEdit,
                    IsEnabled = false,
                    Category = UIStrings.Resources.Parameters
                },
                new()
                {
                    PropertyName = nameof(Colors),
                    DisplayName = UIStrings.Resources.ColorScheme,
                    Control = ControlEnum.TextEdit,
                    IsEnabled = false,
                    Category = UIStrings.Resources.Parameters
                },
                new()
                {
                    PropertyName = nameof(Control),
                    DisplayName = UIStrings.Resources.Control,
                    Control = ControlEnum.TextEdit,
                    IsEnabled = false,
                    Category = UIStrings.Resources.Parameters
                },
                new()
                {
                    PropertyName = nameof(Ip),
                    DisplayName = UIStrings.Resources.Ip,
                    Control = ControlEnum.TextEdit,
                    IsEnabled = false,
                    Category = UIStrings.Resources.Parameters
                },
                new()
                {
                    PropertyName = nameof(Voltage),
                    DisplayName = UIStrings.Resources.Voltage,
                    Control = ControlEnum.TextEdit,
                    IsEnabled = false,
                    Category = UIStrings.Resources.Parameters
                },
                new()
                {
                    PropertyName = nameof(Power),
                    DisplayName = UIStrings.Resources.Power,
                    Control = ControlEnum.TextEdit,
                    IsEnabled = false,
                    Category = UIStrings.Resources.Parameters
                },
                new()
                {
                    PropertyName = nameof(Flux),
                    DisplayName = UIStrings.Resources.Flux,
                    Control = ControlEnum.TextEdit,
                    IsEnabled = false,
                    Category = UIStrings.Resources.Parameters
                },
                new()
                {
                    PropertyName = nameof(Weight),
                    DisplayName = UIStrings.Resources.Weight,
                    Control = ControlEnum.TextEdit,
                    IsEnabled = false,
                    Category = UIStrings.Resources.Parameters
                },
                new()
                {
                    PropertyName = nameof(SizeStr),
                    DisplayName = UIStrings.Resources.SizeLWH,
                    Control = ControlEnum.TextEdit,
                    Mask = "g2",
                    MaskType = MaskEnum.Numeric,
                    IsEnabled = false,
                    Category = UIStrings.Resources.Parameters
                },
            });
            // A new list is built on each call, so a caller that changes the returned list does
            // not affect later calls.
            return list;
        }

        /// <summary>
        /// Re-raises the model's brightness change as a Brightness notification. This is how a
        /// value applied through the history command, or changed elsewhere on the model, reaches
        /// the slider.
        /// </summary>
        private void Model_BrightnessChanged(object sender, EventArgs e) => NotifyPropertyChanged(nameof(Brightness));

        /// <summary>
        /// Converts the popup's composite colour back to a lamp colour using the descriptor's
        /// colour list, the reverse of the conversion in the constructor. It records the result
        /// through a history command instead of assigning Model.LightColor.
        /// </summary>
        private void ColorChanged(object sender, EventArgs e) =>
            HistoryCommandBuilder.Current.UpdateDefaultLampColor(Color.Model.GetLampColor(Model.LampDescriptor.Colors), _colorsMap, Model);

        ~LampVM()
        {
        }
    }
}
