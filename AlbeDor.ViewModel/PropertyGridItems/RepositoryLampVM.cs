/*
 * Wraps a RepositoryLamp model so a property grid can edit it. Most properties read and write the
 * model directly and raise a change notice, while file paths, scale, measurement units and the
 * colour selection live only in this view model. GetVisualAppearenceMap builds the grid's rows
 * from the current Shape, FbxFilePath and LightSurface, which decide which rows appear and which
 * are enabled. Setting any of those three raises Refresh so a listener can ask for the rows again.
 * The chosen colours reach the model only when SetLampColors is called. Each file picker also
 * saves the folder it used into the application settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows;
using AlbeDor.Core.Services.RepositoryManager;
using AlbeDor.CommonEntities.Color;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Enums.LampData;
using AlbeDor.Global;
using AlbeDor.Mathematics;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.PropertyGridItems.Base;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using AlbeDor.Model.Settings;
using AlbeDor.UI.Strings;
using System.Windows.Forms;

namespace AlbeDor.ViewModel.PropertyGridItems
{
    /// <summary>
    /// Serves as the grid's data source: every row's PropertyName produced by
    /// GetVisualAppearenceMap is the name of a property on this class.
    /// </summary>
    public class RepositoryLampVM : Notifier, IVisualAppearence
    {
        private readonly IInteractionService _interactionService;
        /// <summary>
        /// Receives the folder of each file picked through the three selectors, as the IES, model
        /// and image resource folders.
        /// </summary>
        private readonly ApplicationSettings _applicationSettings;

        /// <summary>
        /// Kept here rather than in the model, and starts null until a file is picked.
        /// </summary>
        private string _iesFilePath;

        /// <summary>
        /// Non-empty once a 3D model file has been picked; this is what enables Scale and
        /// MeasurementUnits and disables Length, Width and Height in the grid.
        /// </summary>
        private string _fbxFilePath;

        /// <summary>
        /// The fixed set of seven colour options shown by the multi-select row; SelectedColors
        /// holds references to these same instances.
        /// </summary>
        private readonly List<ColorItemVm> _colors;

        /// <summary>
        /// Holds the items the multi-select control has ticked, typed as object because the control
        /// fills it; SetLampColors expects every item to be a ColorItemVm.
        /// </summary>
        private ObservableCollection<object> _selectedColors;

        /// <summary>
        /// Raised after FbxFilePath, LightSurface or Shape changes, because those values change
        /// which rows the grid should show or enable.
        /// </summary>
        public event EventHandler Refresh;

        public RepositoryLampVM(RepositoryLamp model, IInteractionService interactionService, ApplicationSettings applicationSettings)
        {
            Model = model;
            _interactionService = interactionService;
            _applicationSettings = applicationSettings;

            // Each option pairs a colour code with its localized title; the three white entries
            // share one title with the colour temperature appended, e.g. the White title followed
            // by " 3000K".
            _colors = new List<ColorItemVm>
            {
                new(ColorCodes.Red, Resources.Red),
                new(ColorCodes.Green, Resources.Green),
                new(ColorCodes.Blue, Resources.Blue),
                new(ColorCodes.Amber, Resources.Amber),
                new(ColorCodes.White3000, Resources.White + " 3000K"),
                new(ColorCodes.White4000, Resources.White + " 4000K"),
                new(ColorCodes.White5000, Resources.White + " 5000K")
            };
            // The initial selection is the first three options (red, green and blue) and does not
            // come from the model's stored colours.
            SelectedColors = new ObservableCollection<object>
            {
                _colors[0],
                _colors[1],
                _colors[2]
            };
        }

        /// <summary>
        /// The lamp being edited; most property setters write straight into it, so changes apply to
        /// the model at once.
        /// </summary>
        public RepositoryLamp Model { get; }

        public string Manufacture
        {
            get { return Model.ManufactureName; }
            set
            {
                Model.ManufactureName = value;
                NotifyPropertyChanged(nameof(Manufacture));
            }
        }

        public int PixelCount
        {
            get { return Model.PixelCount; }
            set
            {
                Model.PixelCount = value;
                NotifyPropertyChanged(nameof(PixelCount));
            }
        }
        public string Series
        {
            get { return Model.Series; }
            set
            {
                Model.Series = value;
                NotifyPropertyChanged(nameof(Series));
            }
        }

        public string Name
        {
            get { return Model.Name; }
            set
            {
                Model.Name = value;
                NotifyPropertyChanged(nameof(Name));
            }
        }


        /// <summary>
        /// Changing it raises a change notice but not Refresh, because no row's visibility or
        /// enabled state depends on the IES path.
        /// </summary>
        public string IesFilePath
        {
            get { return _iesFilePath; }
            set
            {
                _iesFilePath = value;
                NotifyPropertyChangedOnUI(nameof(IesFilePath));
            }
        }

        /// <summary>
        /// Besides the change notice it raises Refresh, since a non-empty path enables the Scale
        /// and units rows and disables the three dimension rows.
        /// </summary>
        public string FbxFilePath
        {
            get { return _fbxFilePath; }
            set
            {
                _fbxFilePath = value;
                NotifyPropertyChanged(nameof(FbxFilePath));
                Refresh?.Invoke(this, EventArgs.Empty);
            }
        }

		public LampApplicationTypes ApplicationType
		{
			get { return Model.ApplicationType; }
			set
			{
				Model.ApplicationType = value;
				NotifyPropertyChanged(nameof(ApplicationType));
			}
        }

        public MountingTypes MountingType
        {
            get { return Model.MountingType; }
            set
            {
                Model.MountingType = value;
                NotifyPropertyChanged(nameof(MountingType));
            }
        }

        public LampKinds LampKind
        {
            get { return Model.LampKind; }
            set
            {
                Model.LampKind = value;
                NotifyPropertyChanged(nameof(LampKind));
            }
        }


        public EmissionTypes EmissionType
        {
            get { return Model.EmissionType; }
            set
            {
                Model.EmissionType = value;
                NotifyPropertyChanged(nameof(EmissionType));
            }
        }

        /// <summary>
        /// Changing the light surface also adjusts dependent values before asking the grid to
        /// rebuild.
        /// </summary>
        public LightSurfaces LightSurface
        {
            get { return Model.LightSurface; }
            set
            {
                Model.LightSurface = value;

                // A point source is forced to spotlight emission, whose row is then disabled. A
                // line keeps its current values. Any other surface resets PixelCount to 1,
                // matching IsPixelCountEnabled, which disables the pixel count row for those
                // surfaces.
                switch (value)
                {
                    case LightSurfaces.Point:
                        // Goes through the EmissionType setter so the grid also gets a change
                        // notice for that property, not only the model.
                        EmissionType = EmissionTypes.Spotlight;
                        break;
                    case LightSurfaces.Line:
                        break;
                    default:
                        PixelCount = 1;
                        break;
                }

                // Refresh fires before the LightSurface change notice, so a listener rebuilding
                // rows already sees the new surface and the adjusted dependent values.
                Refresh?.Invoke(this, EventArgs.Empty);
                NotifyPropertyChanged(nameof(LightSurface));
            }
        }

        public GlassTypes GlassType
        {
            get { return Model.GlassType; }
            set
            {
                Model.GlassType = value;
                NotifyPropertyChanged(nameof(GlassType));
            }
        }



        public float IesOrientation
        {
            get { return Model.IesOrientation; }
            set
            {
                Model.IesOrientation = value;
                NotifyPropertyChanged(nameof(IesOrientation));
            }
        }
        /// <summary>
        /// The stored flux never goes below 1: setting 0.5 or a negative value stores 1, while 250
        /// is stored as is. The change notice is raised in both cases.
        /// </summary>
        public float LightFlux
        {
            get { return Model.LightFlux; }
            set
            {
                if (value < 1)
                {
                    Model.LightFlux = 1;
                }
                else
                {
                    Model.LightFlux = value; 
                }
                NotifyPropertyChanged(nameof(LightFlux));
            }
        }

        public VoltageType VoltageType
        {
            get { return Model.VoltageType; }
            set
            {
                Model.VoltageType = value;
                NotifyPropertyChanged(nameof(VoltageType));
            }
        }

        public float Vmin
        {
            get { return Model.Vmin; }
            set
            {
                Model.Vmin = value;
                NotifyPropertyChanged(nameof(Vmin));
            }
        }

        public float Vmax
        {
            get { return Model.Vmax; }
            set
            {
                Model.Vmax = value;
                NotifyPropertyChanged(nameof(Vmax));
            }
        }

        public float Power
        {
            get { return Model.Power; }
            set
            {
                Model.Power = value;
                NotifyPropertyChanged(nameof(Power));
            }
        }

        public ControlTypes ControlType
        {
            get { return Model.ControlType; }
            set
            {
                Model.ControlType = value;
                NotifyPropertyChanged(nameof(ControlType));
            }
        }

        public IngressProtections IPType
        {
            get { return Model.IPType; }
            set
            {
                Model.IPType = value;
                NotifyPropertyChanged(nameof(IPType));
            }
        }

        /// <summary>
        /// Raises Refresh because the 3D model, scale and units rows exist only when the shape is
        /// Model3D.
        /// </summary>
        public LampShape Shape
        {
            get { return Model.Shape; }
            set
            {
                Model.Shape = value;
                NotifyPropertyChanged(nameof(Shape));
                Refresh?.Invoke(this, EventArgs.Empty);
            }
        }

        public float Length
        {
            get { return Model.Length; }
            set
            {
                Model.Length = value;
                NotifyPropertyChanged(nameof(Length));
            }
        }

        public float Width
        {
            get { return Model.Width; }
            set
            {
                Model.Width = value;
                NotifyPropertyChanged(nameof(Width));
            }
        }

        public float Height
        {
            get { return Model.Height; }
            set
            {
                Model.Height = value;
                NotifyPropertyChanged(nameof(Height));
            }
        }


        public float Weight
        {
            get { return Model.Weight; }
            set
            {
                Model.Weight = value;
                NotifyPropertyChanged(nameof(Weight));
            }
        }

        /// <summary>
        /// Shows only the first entry of the model's image list and returns null when that list is
        /// empty; the setter replaces the whole list with a single-entry list holding the new path.
        /// </summary>
        public string Image
        {
            get { return Model.Images.FirstOrDefault(); }
            set
            {
                Model.Images = new List<string> { value };
                NotifyPropertyChanged(nameof(Image));
            }
        }

        // Scale при загрузке 3Д модели. 
        private float _scale = 1;
        /// <summary>
        /// Values are clamped to at least 0.001, so entering 0 or -2 stores 0.001 while 2.5 stays
        /// 2.5.
        /// </summary>
        public float Scale
        {
            get { return _scale; }
            set
            {
                var scale = LCMath.Clamped(value, 0.001f, float.MaxValue);
                _scale = scale;
                NotifyPropertyChanged(nameof(Scale));
            }
        }


        /// <summary>
        /// Defaults to meters; like Scale it applies to an imported 3D model and is not stored in
        /// the model.
        /// </summary>
        private MeasureUnits _measureUnits = MeasureUnits.Meters;
        public MeasureUnits MeasurementUnits
        {
            get { return _measureUnits; }
            set
            {
                _measureUnits = value;
                NotifyPropertyChanged(nameof(MeasurementUnits));
            }
        }

        public ObservableCollection<object> SelectedColors
        {
            get => _selectedColors;
            set
            {
                _selectedColors = value;
                NotifyPropertiesChanged(nameof(SelectedColors));
            }
        }

        /// <summary>
        /// Turns the current selection into the model's colour string. Each selected item is cast
        /// to ColorItemVm, so any other object in the collection raises an InvalidCastException.
        /// Each item's code becomes a LampColor, and the texts are joined with single spaces, so
        /// three selected items give three space-separated tokens and an empty selection gives an
        /// empty string.
        /// </summary>
        public void SetLampColors()
        {
            var chars = _selectedColors.Select(x => new LampColor(((ColorItemVm)x).ColorCode).ToString());
            var colorStr = string.Join(' ', chars);
            Model.Colors = colorStr;
        }

        /// <summary>
        /// Builds the rows in display order, grouped by Category into parameters, type and
        /// additional sections. Enabled flags and optional rows are computed from the current state
        /// when the method is called, so the result is stale after Shape, LightSurface or
        /// FbxFilePath change until it is built again.
        /// </summary>
        public List<ControlDescription> GetVisualAppearenceMap(VisualAppearenceTypes type)
        {
            var collection = new List<ControlDescription>();

            // The button opens SelectIesFile, whose result shows up in this row through the
            // IesFilePath property.
            collection.Add(new ControlDescription
            {
                PropertyName = nameof(IesFilePath),
                DisplayName = Resources.Ies,
                ActionTitle = Resources.Select,
                Action = SelectIesFile,
                Control = ControlEnum.ButtonWithLabel,
                IsEnabled = true,
                Category = Resources.Parameters
            });

            // SelectImageFile sets Image, which replaces the model's image list with the chosen
            // file.
            collection.Add(new ControlDescription
            {
                PropertyName = nameof(Image),
                DisplayName = Resources.Image,
                ActionTitle = Resources.Select,
                Action = SelectImageFile,
                Control = ControlEnum.ButtonWithClearLabel,
                // Не отображать image_Empty в контроле, если нет картинки
                IsEnabled = !string.IsNullOrEmpty(Image),
                Category = Resources.Parameters
            });

            // The model file picker appears only for the Model3D shape; with any other shape the
            // row is absent rather than disabled.
            if (Shape == LampShape.Model3D)
            {
                collection.Add(new ControlDescription
                {
                    PropertyName = nameof(FbxFilePath),
                    DisplayName = Resources._3DModel,
                    ActionTitle = Resources.Select,
                    Action = SelectFbxFile,
                    Control = ControlEnum.ButtonWithLabel,
                    IsEnabled = true,
                    Category = Resources.Parameters
                });
            }

            collection.Add(new ControlDescription
            {
                PropertyName = nameof(Manufacture),
                DisplayName = Resources.Manufacturer,
                Control = ControlEnum.TextEdit,
                IsEnabled = true,
                Category = Resources.Parameters
            });

            collection.Add(new ControlDescription
            {
                PropertyName = nameof(Series),
                DisplayName = Resources.Series,
                Control = ControlEnum.TextEdit,
                IsEnabled = true,
                Category = Resources.Parameters
            });

            collection.Add(new ControlDescription
            {
                PropertyName = nameof(Name),
                DisplayName = Resources.Name,
                Control = ControlEnum.TextEdit,
                IsEnabled = true,
                Category = Resources.Parameters
            });

			collection.Add(new ControlDescription
			{
				PropertyName = nameof(Shape),
				DisplayName = Resources.Shape,
				Control = ControlEnum.ComboBoxEnum,
				ItemSource = Helper.GetEnumValues<LampShape>(),
				IsEnabled = true,
				Category = Resources.Parameters
			});

            if (Shape == LampShape.Model3D)
            {
                // The "g3" numeric mask shows up to three significant digits, and the Scale setter
                // still enforces the 0.001 lower bound on whatever the editor sends.
                collection.Add(new ControlDescription
                {
                    PropertyName = nameof(Scale),
                    DisplayName = Resources.Scale,
                    Control = ControlEnum.TextEditorWithMask,
                    Mask = "g3",
                    MaskType = MaskEnum.Numeric,
                    Category = Resources.Parameters,
                    // Если не выбрана 3д модель,
                    // масштабирование не доступно
                    IsEnabled = !string.IsNullOrEmpty(FbxFilePath)
                });

                collection.Add(new ControlDescription
                {
                    PropertyName = nameof(MeasurementUnits),
                    DisplayName = Resources.InterpretUnitsAs,
                    Control = ControlEnum.ComboBoxEnum,
                    ItemSource = Helper.GetEnumValues<MeasureUnits>(),
                    Category = Resources.Parameters,
                    // Если не выбрана 3д модель,
                    // масштабирование не доступно
                    IsEnabled = !string.IsNullOrEmpty(FbxFilePath)
                });
            }

            // Если выбрана 3д модель,
            // свойства длины ширины и высоты не доступны
            collection.Add(new ControlDescription
            {
                PropertyName = nameof(Length),
                DisplayName = Resources.Length,
                Mask = "g3",
                Minimum = 0.0009f,
			    Maximum = 1e6f,
			    TickFrequency = 0.001f,
				Control = ControlEnum.NumericUpDown,
                IsEnabled = string.IsNullOrEmpty(FbxFilePath),
                Category = Resources.Parameters
            });
            collection.Add(new ControlDescription
            {
                PropertyName = nameof(Width),
                DisplayName = Resources.Width,
                Mask = "g3",
                Minimum = 0.0009f,
			    Maximum = 1e6f,
			    TickFrequency = 0.001f,
				Control = ControlEnum.NumericUpDown,
                IsEnabled = string.IsNullOrEmpty(FbxFilePath),
                Category = Resources.Parameters
            });
            collection.Add(new ControlDescription
            {
                PropertyName = nameof(Height),
                DisplayName = Resources.Height,
                Mask = "g3",
                Minimum = 0.0009f,
			    Maximum = 1e6f,
			    TickFrequency = 0.001f,
				Control = ControlEnum.NumericUpDown,
                IsEnabled = string.IsNullOrEmpty(FbxFilePath),
                Category = Resources.Parameters
            });

            #region Тип

            // Disabled for point sources because the LightSurface setter already forces spotlight
            // emission for them.
            collection.Add(new ControlDescription
            {
                PropertyName = nameof(EmissionType),
                DisplayName = Resources.EmissionType,
				Control = ControlEnum.ComboBoxEnum,
                ItemSource = Helper.GetEnumValues<EmissionTypes>(),
                // Если выбран точечный источник света -> недостутно
                IsEnabled = LightSurface != LightSurfaces.Point,
                Category = Resources.Type
            });

            collection.Add(new ControlDescription
            {
                PropertyName = nameof(LightSurface),
                DisplayName = Resources.LightSurface,
                Control = ControlEnum.ComboBoxEnum,
                ItemSource = Helper.GetEnumValues<LightSurfaces>(),
                IsEnabled = true,
                Category = Resources.Type
            });

            // Limited to 1 to 1000 whole pixels and editable only for line and point surfaces;
            // other surfaces keep the value 1 set by the LightSurface setter.
            collection.Add(new ControlDescription
            {
                PropertyName = nameof(PixelCount),
                DisplayName = Resources.PixelCount,
                Control = ControlEnum.NumericUpDown,
                Minimum = 1,
                Maximum = 1000,
                Mask = "g0",
                TickFrequency = 1,
                IsEnabled = IsPixelCountEnabled(),
                Category = Resources.Type
            });
            
            // The multi-select control uses _colors as its options and writes ticked items into
            // SelectedColors; the model string changes only when SetLampColors runs.
            collection.Add(new ControlDescription
            {
                PropertyName = nameof(SelectedColors),
                DisplayName = Resources.Color,
                ItemSource = _colors,
                Control = ControlEnum.MultiComboBox,
                IsEnabled = true,
                Category = Resources.Type
            });

            collection.Add(new ControlDescription
            {
                PropertyName = nameof(Power),
                DisplayName = Resources.Power,
                Mask = "g0",
                Minimum = 1,
                Maximum = 1000,
                TickFrequency = 1,
                Control = ControlEnum.NumericUpDown,
                IsEnabled = true,
                Category = Resources.Type
            });
            // Shown read-only; the LightFlux setter still keeps the stored value at 1 or above
            // whenever it is set in code.
            collection.Add(new ControlDescription
            {
                PropertyName = nameof(LightFlux),
                DisplayName = Resources.Flux,
                Minimum = 0f,
			    Maximum = 1e6f,
				TickFrequency = 1,
				Control = ControlEnum.NumericUpDown,
                IsEnabled = false,
                Category = Resources.Type
            });
			#endregion

            #region Дополнительные параметры

            collection.Add(new ControlDescription
			{
				PropertyName = nameof(ApplicationType),
				DisplayName = Resources.ApplicationType,
				Control = ControlEnum.ComboBoxEnum,
				ItemSource = Helper.GetEnumValues<LampApplicationTypes>(),
				IsEnabled = true,
				Category = Resources.AdditionalCategory
			});

			collection.Add(new ControlDescription
			{
				PropertyName = nameof(MountingType),
				DisplayName = Resources.MountingType,
				Control = ControlEnum.ComboBoxEnum,
				ItemSource = Helper.GetEnumValues<MountingTypes>(),
				IsEnabled = true,
				Category = Resources.AdditionalCategory
			});

			collection.Add(new ControlDescription
			{
				PropertyName = nameof(LampKind),
				DisplayName = Resources.LampType,
				Control = ControlEnum.ComboBoxEnum,
				ItemSource = Helper.GetEnumValues<LampKinds>(),
				IsEnabled = true,
				Category = Resources.AdditionalCategory
			});

            collection.Add(new ControlDescription
            {
                PropertyName = nameof(GlassType),
                DisplayName = Resources.GlassType,
                Control = ControlEnum.ComboBoxEnum,
                ItemSource = Helper.GetEnumValues<GlassTypes>(),
                IsEnabled = true,
                Category = Resources.AdditionalCategory
            });

            collection.Add(new ControlDescription
			{
				PropertyName = nameof(VoltageType),
				DisplayName = Resources.Voltage,
				Control = ControlEnum.ComboBoxEnum,
				ItemSource = Helper.GetEnumValues<VoltageType>(),
				IsEnabled = true,
				Category = Resources.AdditionalCategory
			});

			// The display name is a fixed label rather than a localized resource, so it reads the
			// same in every language.
			collection.Add(new ControlDescription
			{
				PropertyName = nameof(Vmin),
				DisplayName = "Vmin",
				Mask = "g0",
				Minimum = 1,
                Maximum = 1000,
                TickFrequency = 1,
				Control = ControlEnum.NumericUpDown,
				IsEnabled = true,
				Category = Resources.AdditionalCategory
			});

			collection.Add(new ControlDescription
			{
				PropertyName = nameof(Vmax),
				DisplayName = "Vmax",
				Mask = "g0",
				Minimum = 1,
                Maximum = 1000,
                TickFrequency = 1,
				Control = ControlEnum.NumericUpDown,
				IsEnabled = true,
				Category = Resources.AdditionalCategory
			});

			// Shown but read-only, so the control type keeps whatever value the model already
			// holds.
			collection.Add(new ControlDescription
			{
				PropertyName = nameof(ControlType),
				DisplayName = Resources.Control,
				Control = ControlEnum.ComboBoxEnum,
				ItemSource = Helper.GetEnumValues<ControlTypes>(),
				IsEnabled = false,
				Category = Resources.AdditionalCategory
			});

			collection.Add(new ControlDescription
			{
				PropertyName = nameof(IPType),
				DisplayName = Resources.Ip,
				Control = ControlEnum.ComboBoxEnum,
				ItemSource = Helper.GetEnumValues<IngressProtections>(),
				IsEnabled = true,
				Category = Resources.AdditionalCategory
			});

            // Weight allows three significant digits and a range of 0.0009 to 100, a smaller upper
            // bound than the 1e6 used by the dimension rows.
            collection.Add(new ControlDescription
			{
				PropertyName = nameof(Weight),
				DisplayName = Resources.Weight,
				Mask = "g3",
                Minimum = 0.0009f,
			    Maximum = 100,
			    TickFrequency = 0.001f,
				Control = ControlEnum.NumericUpDown,
				IsEnabled = true,
				Category = Resources.AdditionalCategory
			});

			#endregion

			return collection;
        }

        /// <summary>
        /// True only for line and point surfaces; the LightSurface setter relies on the same split
        /// when it resets PixelCount to 1 for every other surface.
        /// </summary>
        private bool IsPixelCountEnabled()
        {
	        return LightSurface == LightSurfaces.Line || LightSurface == LightSurfaces.Point;
        }


        /// <summary>
        /// Opens a picker for .ies and .ldt files. RestoreDirectory puts the process working
        /// directory back after the dialog closes. Cancelling leaves the path and settings
        /// unchanged.
        /// </summary>
        private void SelectIesFile()
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "All supported|*.ies; *.ldt";
            openFileDialog.RestoreDirectory = true;

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                IesFilePath = openFileDialog.FileName;

                // Saves only the folder: picking lamps\a.ies stores lamps as the IES resource
                // folder.
                if (!string.IsNullOrEmpty(openFileDialog.FileName))
                    _applicationSettings.IesResourcesFolderPath.Value = Path.GetDirectoryName(openFileDialog.FileName);
            }

        }

        /// <summary>
        /// Accepts .fbx and .3ds files; setting FbxFilePath raises Refresh, so a rebuilt grid
        /// enables Scale and units and disables the dimension rows.
        /// </summary>
        private void SelectFbxFile()
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "All supported|*.fbx; *.3ds";
            openFileDialog.RestoreDirectory = true;

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                FbxFilePath = openFileDialog.FileName;

                if (!string.IsNullOrEmpty(openFileDialog.FileName))
                    _applicationSettings.ModelsResourcesFolderPath.Value = Path.GetDirectoryName(openFileDialog.FileName);
            }
        }

        /// <summary>
        /// Only .png files are offered, and a confirmed choice replaces the model's image list with
        /// that single path before its folder is saved as the image resource folder.
        /// </summary>
        private void SelectImageFile()
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "All supported|*.png;";
            openFileDialog.RestoreDirectory = true;

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Image = openFileDialog.FileName;

                if (!string.IsNullOrEmpty(openFileDialog.FileName))
                    _applicationSettings.ImagesResourcesFolderPath.Value = Path.GetDirectoryName(openFileDialog.FileName);
            }
        }

        /// <summary>
        /// An immutable pairing of a colour code with its display title; the multi-select control
        /// shows these and SetLampColors reads ColorCode from them.
        /// </summary>
        public class ColorItemVm
        {
            public ColorItemVm(ColorCodes colorCode, string title)
            {
                ColorCode = colorCode;
                Title = title;
            }

            public ColorCodes ColorCode { get; }
            public string Title { get; }
        }
    }
}
