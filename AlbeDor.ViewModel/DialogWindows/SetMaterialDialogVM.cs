/*
 * Lets the user edit a material in a dialog without changing the LCMaterial passed in. The
 * constructor copies the material's name, shininess and texture paths, and turns its 0–1 float
 * colour vectors into byte colours wrapped in CompositeColorVM. The UI edits these through
 * bindable properties and the file commands. GetNewMaterial then builds a fresh LCMaterial from
 * the edited values. Whenever a texture path is set, its folder is written into project settings
 * so the next file dialog can start there. While AmbientConstrain is on, each diffuse colour
 * change is copied into the ambient colour.
 */
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Color;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Settings;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace AlbeDor.ViewModel.DialogWindows
{
    public class SetMaterialDialogVM : BaseDialogViewModel
    {
        /// <summary>
        /// Source material, read by the constructor and again by GetNewMaterial, which takes its
        /// specular texture unchanged because the dialog does not edit it.
        /// </summary>
        private readonly LCMaterial _material;
        private readonly IInteractionService _interactionService;
        private readonly ProjectSettings _projectSettings;
        private string _diffuseTextureFilePath;        
        private string _opacityTextureFilePath;
        private int _shines;
        private bool _ambientConstrain;
        public string Name { get; set; }
        public CompositeColorVM DiffuseColor { get; }
        public CompositeColorVM AmbientColor { get; }
        public CompositeColorVM SpecularColor { get; }
        public int Shines 
        {
            get => _shines;
            set
            {
                _shines = value;
                NotifyPropertyChanged(nameof(Shines));
            }
        }
        /// <summary>
        /// The setter keeps the path, the displayed file name and the remembered folder in step; a
        /// null or empty value clears both the name and the folder.
        /// </summary>
        public string DiffuseTextureFilePath 
        { 
            get => _diffuseTextureFilePath;
            set
            {
                _diffuseTextureFilePath = value;
                DiffuseTextureFileName = string.IsNullOrEmpty(value) ? string.Empty : Path.GetFileName(value);
                if(string.IsNullOrEmpty(_diffuseTextureFilePath))
                    LastOpenedDiffuseTextureFolderPath = string.Empty;
                else
                    LastOpenedDiffuseTextureFolderPath = Path.GetDirectoryName(_diffuseTextureFilePath);                
                NotifyPropertyChanged(nameof(DiffuseTextureFilePath));
                NotifyPropertyChanged(nameof(DiffuseTextureFileName));
            }
        }
        /// <summary>
        /// Has no field of its own: it reads and writes the project settings entry directly, so the
        /// folder lives in that settings object rather than in this view model.
        /// </summary>
        public string LastOpenedDiffuseTextureFolderPath
        {
            get => _projectSettings.DiffuseTextureFolderPath.Value;
            set => _projectSettings.DiffuseTextureFolderPath.Value = value;
        }
        public string OpacityTextureFilePath
        {
            get => _opacityTextureFilePath;
            set
            {
                _opacityTextureFilePath = value;
                OpacityTextureFileName = string.IsNullOrEmpty(value) ? string.Empty : Path.GetFileName(value);
                if (string.IsNullOrEmpty(_opacityTextureFilePath))
                    LastOpenedOpacityTextureFolderPath = string.Empty;
                else
                    LastOpenedOpacityTextureFolderPath = Path.GetDirectoryName(_opacityTextureFilePath);
                NotifyPropertyChanged(nameof(OpacityTextureFilePath));
                NotifyPropertyChanged(nameof(OpacityTextureFileName));
                // OpacityBrush is computed from the path, so it must be announced as changed too,
                // or a bound preview keeps showing the old image.
                NotifyPropertyChanged(nameof(OpacityBrush));
            }
        }
        public string LastOpenedOpacityTextureFolderPath
        {
            get => _projectSettings.OpacityTextureFolderPath.Value;
            set => _projectSettings.OpacityTextureFolderPath.Value = value;
        }
        /// <summary>
        /// Returns null when no opacity file is set; otherwise each read loads a new ImageBrush
        /// from the path, treated as an absolute URI.
        /// </summary>
        public Brush OpacityBrush
        {
            get
            {
                if (string.IsNullOrEmpty(_opacityTextureFilePath))
                    return null;
                return new ImageBrush(new BitmapImage(new Uri(_opacityTextureFilePath)));
            }
        }
        /// <summary>
        /// Turning the constraint on copies the diffuse colour into ambient straight away through
        /// DiffuseChanged; turning it off leaves ambient as it is.
        /// </summary>
        public bool AmbientConstrain
        {
            get => _ambientConstrain;
            set
            {
                _ambientConstrain = value;
                DiffuseChanged();
                NotifyPropertyChanged(nameof(AmbientConstrain));
            }
        }        
        public string DiffuseTextureFileName { get; private set; }
        public string OpacityTextureFileName { get; private set; }
        public Command SetDiffuseFileCmd { get; }
        public Command SetOpacityFileCmd { get; }
        public Command ClearDiffuseFileCmd { get; }
        public Command ClearOpacityFileCmd { get; }

        private readonly string[] _fileExtensions = new[] { ".jpg", ".png", ".bmp", ".tga", ".gif", ".tif", ".tiff" };
        public SetMaterialDialogVM(LCMaterial material, IInteractionService interactionService, ISettingsService settingsService)
        {
            _material = material;
            _interactionService = interactionService;
            // The cast requires the settings service to return a ProjectSettings for
            // SettingsType.Project; any other type throws InvalidCastException here.
            _projectSettings = (ProjectSettings)settingsService.GetSettings(SettingsType.Project);
            Name = material.Name;
            // The int cast truncates a fractional shininess, e.g. 12.7 becomes 12.
            Shines = (int)material.Shiness;
            // The backing fields are assigned directly so the setters don't run: opening the
            // dialog neither overwrites the remembered folders nor raises notifications. A
            // material with no texture leaves both path and name null.
            _diffuseTextureFilePath = _material.DiffuseTexture?.FullPath;
            _opacityTextureFilePath = _material.OpacityTexture?.FullPath;
            DiffuseTextureFileName = _material.DiffuseTexture?.GetFileName();
            OpacityTextureFileName = _material.OpacityTexture?.GetFileName();

            // One list of special colour entries is shared by all three colour view models.
            List<LampColor> lampColors = new List<LampColor>()
            {
                new LampColor(ColorCodes.ByAci),
                new LampColor(ColorCodes.ByBlock),
                new LampColor(ColorCodes.ByLayer)
            };

            // Each 0–1 component is scaled to a byte by multiplying by 255 and truncating, e.g.
            // 0.5 gives 127.5, stored as 127.
            CompositeColor diffuseColor = new CompositeColor((byte)(material.Diffuse.X * 255), (byte)(material.Diffuse.Y * 255), (byte)(material.Diffuse.Z * 255));
            DiffuseColor = new CompositeColorVM(diffuseColor, interactionService, lampColors);

            CompositeColor ambientColor = new CompositeColor((byte)(material.Ambient.X * 255), (byte)(material.Ambient.Y * 255), (byte)(material.Ambient.Z * 255));
            AmbientColor = new CompositeColorVM(ambientColor, interactionService, lampColors);
            // The constraint starts on only when diffuse and ambient match on opening. The field
            // is set rather than the property, so no copy is made here.
            _ambientConstrain = diffuseColor.Equals(ambientColor);

            CompositeColor specularColor = new CompositeColor((byte)(material.Specular.X * 255), (byte)(material.Specular.Y * 255), (byte)(material.Specular.Z * 255));
            SpecularColor = new CompositeColorVM(specularColor, interactionService, lampColors);

            SetDiffuseFileCmd = new Command(SetDiffuseFileAction);
            SetOpacityFileCmd = new Command(SetOpacityFileAction);
            ClearDiffuseFileCmd = new Command(() => DiffuseTextureFilePath = string.Empty);
            ClearOpacityFileCmd = new Command(() => OpacityTextureFilePath = string.Empty);

            // Only diffuse changes are observed; editing the ambient colour never flows back to
            // diffuse.
            DiffuseColor.ColorChanged += DiffuseColor_ColorChanged;
        }

        /// <summary>
        /// Byte colours are divided by 255 to return to 0–1 floats, e.g. 127 becomes about 0.498,
        /// so opening and saving can shift a value slightly. W is always 0. A texture is created
        /// only when its file exists on disk, so a cleared or missing path yields null.
        /// </summary>
        public LCMaterial GetNewMaterial()
        {
            Vector4 ambient = new Vector4(AmbientColor.Model.Red / 255f, AmbientColor.Model.Green / 255f, AmbientColor.Model.Blue / 255f, 0);
            Vector4 diffuse = new Vector4(DiffuseColor.Model.Red / 255f, DiffuseColor.Model.Green / 255f, DiffuseColor.Model.Blue / 255f, 0);
            Vector4 specular = new Vector4(SpecularColor.Model.Red / 255f, SpecularColor.Model.Green / 255f, SpecularColor.Model.Blue / 255f, 0);
            LCTexture diffuseTexture = null;
            if (File.Exists(DiffuseTextureFilePath))
            {
                diffuseTexture = new LCTexture(DiffuseTextureFileName);
                diffuseTexture.SetFolderPathName(Path.GetDirectoryName(DiffuseTextureFilePath));
            }
            LCTexture opacityTexture = null;
            if (File.Exists(OpacityTextureFilePath))
            {
                opacityTexture = new LCTexture(OpacityTextureFileName);
                opacityTexture.SetFolderPathName(Path.GetDirectoryName(OpacityTextureFilePath));
            }
            return new LCMaterial(Name, ambient, diffuse, specular, Shines, diffuseTexture, opacityTexture, _material.SpecularTexture);
        }

        private void SetDiffuseFileAction()
        {
            // The dialog starts from the current file path when one is set, otherwise from the
            // folder remembered in project settings.
            string folderPath = string.IsNullOrEmpty(DiffuseTextureFilePath) ? LastOpenedDiffuseTextureFolderPath : DiffuseTextureFilePath;
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = Resources.FileDialog_image_filter_opacity;;
            dialog.InitialDirectory = folderPath;
            var result = dialog.ShowDialog();
            // The path is assigned only on OK; going through the property setter also updates the
            // displayed name and the remembered folder.
            if(result == System.Windows.Forms.DialogResult.OK && dialog.CheckFileExists)
            {
                OnSetDiffuseFile(dialog.FileName);
            }
        }
        private void OnSetDiffuseFile(string filePath)
        {
            DiffuseTextureFilePath = filePath;
        }
        private void SetOpacityFileAction()
        {
            string folderPath = string.IsNullOrEmpty(OpacityTextureFilePath) ? LastOpenedOpacityTextureFolderPath : OpacityTextureFilePath;
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = Resources.FileDialog_image_filter_opacity;;
            dialog.InitialDirectory = folderPath;
            var result = dialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK && dialog.CheckFileExists)
            {
                OnSetOpacityFile(dialog.FileName);
            }
        }
        private void OnSetOpacityFile(string filePath)
        {
            OpacityTextureFilePath = filePath;
        }
        /// <summary>
        /// Returns an empty array for a null or empty path, or when reading fails; a failure is
        /// also logged as a warning.
        /// </summary>
        private byte[] GetFileBytes(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return new byte[0];
            try
            {
                return File.ReadAllBytes(filePath);
            }
            catch(Exception ex)
            {
                LogManager.GetCurrentClassLogger().Warn(ex);
                return new byte[0];
            }
        }
        private void DiffuseColor_ColorChanged(object sender, EventArgs e)
        {
            DiffuseChanged();
        }
        /// <summary>
        /// Copies the colour by value, going through ToString and FromString instead of assigning
        /// DiffuseColor.Model itself to AmbientColor.
        /// </summary>
        private void DiffuseChanged()
        {
            if (AmbientConstrain)
                AmbientColor.Model = CompositeColor.FromString(DiffuseColor.Model.ToString());
        }
    }
}
