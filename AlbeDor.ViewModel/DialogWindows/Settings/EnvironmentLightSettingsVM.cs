/*
 * Edits environment lighting through a live EnvironmentLightSettings object and a list of preset
 * wrappers built from its PresetsMap. Choosing a preset hands its model to ToPreset, and while a
 * preset is selected each SettingChanged event runs OnSettingChanged, which copies the live values
 * back into that preset's model, so edits land in the selected preset. Skybox choices come from a
 * SkyBoxParamVM: its file and colour actions pick or copy an image or pick a colour, and its
 * SkyboxChanged event writes location and resource into the live settings. Activate builds the
 * list and attaches the change handler, and Deactivate detaches it again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Input;
using AlbeDor.CommonEntities.Color;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Engine3D.Core.Settings;
using AlbeDor.Global;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.ParamVM;
using AlbeDor.ViewModel.Services;
using Resources = AlbeDor.UI.Strings.Resources;
using DialogResult = System.Windows.Forms.DialogResult;

namespace AlbeDor.ViewModel.DialogWindows.Settings
{
    public class EnvironmentLightSettingsVM : BaseSettingsVM
    {
        /// <summary>
        /// The base settings cast to the environment type; null when the base holds another type,
        /// in which case SkyboxParam_SkyboxChanged returns early.
        /// </summary>
        private readonly EnvironmentLightSettings _envLightSettings;
        /// <summary>
        /// Second settings type, fixed to LightSettings in the constructor; SaveSettings saves it
        /// after _type, and LoadDefaultSettings resets it.
        /// </summary>
        private readonly SettingsType _typeForMiniEngine;
        private readonly IInteractionService _interactionService;

        /// <summary>
        /// Preset whose model receives live edits through OnSettingChanged; while null, edits stay
        /// only in the live settings.
        /// </summary>
        private EnvironmentLightSettingsItemVM _selectedPreset;

        SkyBoxParamVM _skyboxParam;
        public EnvironmentLightSettingsVM(SettingsType type, ISettingsService settingsService, 
            IInteractionService interactionService) : 
            base(type, settingsService)
        {
            _interactionService = interactionService;
            _envLightSettings = _settings as EnvironmentLightSettings;
            _typeForMiniEngine = SettingsType.LightSettings;
            Presets = new ObservableCollection<EnvironmentLightSettingsItemVM>();

            // The file entry is typed ProjectDirectory because OnSelectFile returns a name inside
            // the Skyboxes folder under sc.ProjectSettingsPath, which is where GetSkyboxPath
            // resolves that location.
            var skyboxManageFromFile = new SkyBoxParamVM.AdditionalParam()
            {
                Name = Resources.SelectFile,
                Value = string.Empty,
                Type = SkyboxLocation.ProjectDirectory,
                Action = OnSelectFile,                
            };

            var skyboxManageByColor = new SkyBoxParamVM.AdditionalParam()
            {
                Name = Resources.SelectColor,
                Value = string.Empty,
                Type = SkyboxLocation.Color,
                Action = OnSelectColor,
            };

            // The entries are passed in list order: colour, separator, file, second separator;
            // both separators share the Value "Separator" and carry no Action.
            var skyboxManageSeparator = new SkyBoxParamVM.AdditionalParam()
            {
                Name = "Separator",
                Value = "Separator",
                Type = SkyboxLocation.Color,
                Action = null,
            };

            var skyboxManageSeparator2 = new SkyBoxParamVM.AdditionalParam()
            {
                Name = "Separator2",
                Value = "Separator",
                Type = SkyboxLocation.Color,
                Action = null,
            };

            // The built-in presets map is offered as the selectable skyboxes; SelectedPreset later
            // looks up a preset's resource among its values to pick the matching key.
            _skyboxParam = new SkyBoxParamVM(
                EnvironmentLightSettings.Presets,
              [skyboxManageByColor, skyboxManageSeparator, skyboxManageFromFile, skyboxManageSeparator2]);

            _skyboxParam.DisplayName = "Skybox";
            _skyboxParam.SkyboxChanged += SkyboxParam_SkyboxChanged;
            Collection.Add(_skyboxParam);           
        }

        /// <summary>
        /// True for both file-based locations, AppDirectory and ProjectDirectory; false for Color
        /// or any other value.
        /// </summary>
        public bool IsSkyBoxFromFile
        {
            get
            {
                return (SkyboxLocation)_envLightSettings.SkyboxLocation.Value == SkyboxLocation.AppDirectory ||
                    (SkyboxLocation)_envLightSettings.SkyboxLocation.Value == SkyboxLocation.ProjectDirectory;
            }
        }

        public string SkyboxPath
        {
            get
            {
                return GetSkyboxPath();
            }
        }

        /// <summary>
        /// Writes the chosen location and resource into the live settings; if that raises
        /// SettingChanged, OnSettingChanged copies them on into the selected preset. The two
        /// notifications refresh the bindings derived from these values.
        /// </summary>
        private void SkyboxParam_SkyboxChanged(SkyboxLocation location, string filePath)
        {
            if (_envLightSettings == null)
            {
                return;
            }

            _envLightSettings.SkyboxLocation.Value = location;
            _envLightSettings.SkyboxResource.Value = filePath;
            NotifyPropertyChanged(nameof(SkyboxPath));
            NotifyPropertyChanged(nameof(IsSkyBoxFromFile));
        }

        /// <summary>
        /// Returns the file name to store as SkyboxResource, or an empty string if the dialog is
        /// cancelled. A file already directly in the Skyboxes folder is used in place, because its
        /// directory and the folder are compared as full paths, ignoring case. Any other file is
        /// copied into the folder under a name from LCFileManager.GetUniqueFileName, and only the
        /// new file name is returned.
        /// </summary>
        private string OnSelectFile()
        {
            string hdrImagePath = string.Empty;
            string rootFolder = Path.Combine(sc.ProjectSettingsPath, "Skyboxes");
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = Resources.FileDialog_image_filter_skybox;
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                if (string.Equals(Path.GetDirectoryName(Path.GetFullPath(fileDialog.FileName)), Path.GetFullPath(rootFolder), StringComparison.OrdinalIgnoreCase))
                {
                    hdrImagePath = Path.GetFileName(fileDialog.FileName);
                }
                else
                {
                    string newFilePath = LCFileManager.GetUniqueFileName(rootFolder, Path.GetFileName(fileDialog.FileName));
                    // The folder must exist before File.Copy, which fails when the target
                    // directory is missing.
                    LCFileManager.CreateIfNotExist(rootFolder, FileAttributes.Directory);
                    File.Copy(fileDialog.FileName, newFilePath);
                    hdrImagePath = Path.GetFileName(newFilePath);
                }
            }
            return hdrImagePath;
        }
        /// <summary>
        /// hexColor is set inside the callback but read once ShowSetColorDialog returns, so it is
        /// non-empty only if the callback ran before that return. Only red, green and blue are
        /// passed on, so the resulting colour is fully opaque.
        /// </summary>
        private string OnSelectColor()
        {
            string hexColor = string.Empty;
            _interactionService.ShowSetColorDialog(CompositeColor.BlackColor, false, false, (color) =>
            {
                hexColor = Helper.ToHexString(System.Drawing.Color.FromArgb(color.Red, color.Green, color.Blue));
            });
            return hexColor;
        }

        /// <summary>
        /// Each read builds a new RelayCommand. Saving is always enabled, and SavePreset itself
        /// does nothing when no preset is selected.
        /// </summary>
        public ICommand SavePresetCommand
        {
            get { return new RelayCommand(SavePreset, CanSavePreset); }
        }

        /// <summary>
        /// Enabled only while a preset is selected whose ReadOnly flag is false, which lets
        /// DeletePreset use _selectedPreset without a null check.
        /// </summary>
        public ICommand DeletePresetCommand
        {
            get { return new RelayCommand(DeletePreset, (_) => IsReadonlyPresetSelected); }
        }

        public ObservableCollection<EnvironmentLightSettingsItemVM> Presets { get; }

        /// <summary>
        /// While a new preset is loaded, both handlers are detached. ToPreset therefore cannot run
        /// OnSettingChanged and copy half-loaded live values into a model, and setting SelectedItem
        /// cannot write the skybox back through SkyboxParam_SkyboxChanged. Assigning null detaches
        /// only SettingChanged and leaves the live values as they are.
        /// </summary>
        public EnvironmentLightSettingsItemVM SelectedPreset
        {
            get => _selectedPreset;
            set
            {
                if (_selectedPreset != value)
                {
                    _envLightSettings.SettingChanged -= OnSettingChanged;
                    _selectedPreset = value;
                    if (_selectedPreset != null)
                    {
                        _skyboxParam.SkyboxChanged -= SkyboxParam_SkyboxChanged;
                        _envLightSettings.ToPreset(_selectedPreset.Model);
                        // For AppDirectory the stored resource is a value of the built-in map, so
                        // its key is selected; with no match FirstOrDefault gives the default
                        // pair, whose Key is null. Other locations select the resource string
                        // itself.
                        if ((SkyboxLocation)_selectedPreset.Model.SkyboxLocation.Value == SkyboxLocation.AppDirectory)
                        {
                            KeyValuePair<string, string> embeddedCollection = EnvironmentLightSettings.Presets.FirstOrDefault(x => x.Value == _selectedPreset.Model.SkyboxResource.Value);
                            _skyboxParam.SelectedItem = embeddedCollection.Key;
                        }
                        else
                        {
                            _skyboxParam.SelectedItem = _selectedPreset.Model.SkyboxResource.Value;
                        }                       
                        _skyboxParam.SkyboxChanged += SkyboxParam_SkyboxChanged;
                        _envLightSettings.SettingChanged += OnSettingChanged;
                    }
                    NotifyPropertyChanged(nameof(SelectedPreset));
                    NotifyPropertyChanged(nameof(IsReadonlyPresetSelected));
                    NotifyPropertyChanged(nameof(SkyboxPath));
                    NotifyPropertyChanged(nameof(IsSkyBoxFromFile));
                }
            }
        }

        /// <summary>
        /// True only when a selected preset has a ReadOnly value of false; the cast requires that
        /// value to be a bool.
        /// </summary>
        public bool IsReadonlyPresetSelected => _selectedPreset != null && !(bool)_selectedPreset.Model.ReadOnly;

        /// <summary>
        /// Calls sc.Save first for the dialog's own type and then for LightSettings.
        /// </summary>
        public override void SaveSettings()
        {
            sc.Save(_type);
            sc.Save(_typeForMiniEngine);
        }

        /// <summary>
        /// Rebuilds the wrappers, then selects the one whose model == the object GetLastSelected
        /// returns. Because the wrappers are new, the setter runs its full path and reattaches
        /// OnSettingChanged; with no match SelectedPreset becomes null.
        /// </summary>
        internal void Activate()
        {
            UpdatePresets();
            NotifyPropertyChanged(nameof(Presets));
            SelectedPreset = Presets.FirstOrDefault(x => x.Model == _envLightSettings.GetLastSelected());
        }

        /// <summary>
        /// With no preset selected, the last selected preset is handed to ToPreset, as the setter
        /// does on a choice. The change handler is detached in either case.
        /// </summary>
        internal void Deactivate()
        {
            if (_selectedPreset == null)
            {
                _envLightSettings.ToPreset(_envLightSettings.GetLastSelected());
            }

            _envLightSettings.SettingChanged -= OnSettingChanged;
        }

        /// <summary>
        /// After the base reset, the preset list is rebuilt and reselected as in Activate. The
        /// LightSettings object is reset as well, but only when sc.GetSettings returns one.
        /// </summary>
        protected override void LoadDefaultSettings()
        {
            base.LoadDefaultSettings();
            UpdatePresets();
            SelectedPreset = Presets.FirstOrDefault(x => x.Model == _envLightSettings.GetLastSelected());
            var miniEnvironment = sc.GetSettings(SettingsType.LightSettings);
            miniEnvironment?.ToDefault();
        }

        /// <summary>
        /// Creates new wrappers on every call, so the previous SelectedPreset is no longer in
        /// Presets; callers reselect by model afterwards.
        /// </summary>
        private void UpdatePresets()
        {
            Presets.Clear();
            foreach (BaseLightSettings environmentLightSetting in _envLightSettings.PresetsMap)
            {
                var envItem = new EnvironmentLightSettingsItemVM()
                {
                    Model = environmentLightSetting,
                };

                Presets.Add(envItem);
            }
        }

        /// <summary>
        /// Removes the preset from the settings, then its wrapper from the list. Reselecting
        /// through the setter reattaches the handlers for the new choice.
        /// </summary>
        private void DeletePreset(object o)
        {
            _envLightSettings.DeletePreset(_selectedPreset.Model);
            Presets.Remove(_selectedPreset);
            NotifyPropertyChanged(nameof(Presets));
            SelectedPreset = Presets.FirstOrDefault(x => x.Model == _envLightSettings.GetLastSelected());
        }

        private bool CanSavePreset(object obj)
        {
            return true;
        }

        /// <summary>
        /// Builds a fresh numbered name from the selected preset's name and passes it to
        /// FixNewPreset. The list is then rebuilt and the last selected preset is chosen again.
        /// </summary>
        private void SavePreset(object o)
        {
            if (_selectedPreset == null)
            {
                return;
            }

            string name = GetName(_selectedPreset.Name);
            _envLightSettings.FixNewPreset(name);
            UpdatePresets();
            SelectedPreset = Presets.FirstOrDefault(x => x.Model == _envLightSettings.GetLastSelected());
        }

        /// <summary>
        /// Returns the base name with the next free numeric suffix. The greedy regex splits off a
        /// trailing underscore and digits, so "A_B_2" gives base "A_B". Each preset name that
        /// starts with the base adds its suffix, if any. Example: "Studio_3" with presets "Studio",
        /// "Studio_1" and "Studio_3" gives ids 1 and 3 and returns "Studio_4". The prefix test also
        /// counts "Studios_7", and with no numbered match the result is "Studio_1".
        /// </summary>
        public string GetName(string name)
        {
            string originalName;
            Regex regex = new Regex(@"(?<name>.*)_(?<id>[0-9]*$)");
            if (regex.IsMatch(name))
            {
                originalName = regex.Match(name).Groups["name"].Value;
            }
            else
            {
                originalName = name;
            }

            List<string> sameNameList = Presets.Select(x => x.Name).Where(x => x.StartsWith(originalName)).ToList();
            List<int> ids = new List<int>();
            foreach (var itemName in sameNameList)
            {
                if (int.TryParse(regex.Match(itemName).Groups["id"].Value, out int id))
                {
                    ids.Add(id);
                }
            }

            int idToSet = ids.Any() ? ids.Max() + 1 : 1;
            return $"{originalName}_{idToSet}";
        }

        /// <summary>
        /// Mirrors the ten edited fields from the live settings into the selected preset's model,
        /// so the list entry and a later save see the edits. RaiseUpdateName runs after Name is
        /// copied so the displayed name follows it.
        /// </summary>
        private void OnSettingChanged(object sender, System.EventArgs e)
        {
            if (_selectedPreset != null)
            {
                _selectedPreset.Model.Name.Value = _envLightSettings.Name.Value;
                _selectedPreset.Model.DirectionalLightColor.Value = _envLightSettings.DirectionalLightColor.Value;
                _selectedPreset.Model.DirectionalLightIntensity.Value = _envLightSettings.DirectionalLightIntensity.Value;
                _selectedPreset.Model.GlobalAmbientColor.Value = _envLightSettings.GlobalAmbientColor.Value;
                _selectedPreset.Model.GlobalAmbientIntensity.Value = _envLightSettings.GlobalAmbientIntensity.Value;
                _selectedPreset.Model.LightDirection.Value = _envLightSettings.LightDirection.Value;
                _selectedPreset.Model.TotalIntensity.Value = _envLightSettings.TotalIntensity.Value;
                _selectedPreset.Model.VerticalAngle.Value = _envLightSettings.VerticalAngle.Value;
                _selectedPreset.Model.SkyboxLocation.Value = _envLightSettings.SkyboxLocation.Value;
                _selectedPreset.Model.SkyboxResource.Value = _envLightSettings.SkyboxResource.Value;
                _selectedPreset.RaiseUpdateName();
                NotifyPropertyChanged(nameof(SkyboxPath));
                NotifyPropertyChanged(nameof(IsSkyBoxFromFile));
            }

        }

        /// <summary>
        /// For Color the resource is returned unchanged, since it holds the colour string.
        /// AppDirectory resolves against the application base directory. Any other location,
        /// including ProjectDirectory, resolves against the Skyboxes folder under
        /// sc.ProjectSettingsPath; for example, ProjectDirectory with "sky.hdr" gives that folder
        /// plus "sky.hdr".
        /// </summary>
        private string GetSkyboxPath()
        {
            string skyboxPath;
            if ((SkyboxLocation)_envLightSettings.SkyboxLocation.Value == SkyboxLocation.Color)
            {
                skyboxPath = _envLightSettings.SkyboxResource.Value; 
            }
            else
            {
                string rootLocation;
                if ((SkyboxLocation)_envLightSettings.SkyboxLocation.Value == SkyboxLocation.AppDirectory)
                {
                    rootLocation = AppDomain.CurrentDomain.BaseDirectory;
                }
                else
                {
                    rootLocation = Path.Combine(sc.ProjectSettingsPath, "Skyboxes");
                }

                skyboxPath = Path.Combine(rootLocation, _envLightSettings.SkyboxResource.Value);
            }

            return skyboxPath;
        }
    }
}
