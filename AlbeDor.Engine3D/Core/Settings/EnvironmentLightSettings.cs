/*
 * Holds the project's environment lighting: the inherited light values plus presets that can be
 * applied to them. A shared static list of built-in presets is filled once, and each instance
 * keeps its own list of presets saved by the user. PresetsMap joins the two lists, built-ins
 * first. ToPreset copies a preset's values into this object and records it as the last selection,
 * while FixNewPreset snapshots the current values as a new user preset. Load and GetXmlDocument
 * read and write the user presets and the last selection under a Presets element, and every change
 * raises an event and sets IsChanged.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Color;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.CommonEntities.UniParams;
using AlbeDor.Engine3D.Core.Selection;
using AlbeDor.Engine3D.Resources;
using ResourcesUI = AlbeDor.UI.Strings.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using AlbeDor.Engine3D.Renderer.Resources;

namespace AlbeDor.Engine3D.Core.Settings;

public class EnvironmentLightSettings : BaseLightSettings
{
    /// <summary>
    /// Name of the XML element holding the user presets; both Load and GetXmlDocument use it.
    /// </summary>
    private const string XmlPresetName = "Presets";
    /// <summary>
    /// Attribute on the Presets element that records the last selection, either as "d" plus a
    /// built-in index or as a user preset Id.
    /// </summary>
    private const string XmlLastSelected = "LastSelected";
    
    /// <summary>
    /// User presets for this instance only; built-ins are never added here, so removing a built-in
    /// from this list changes nothing.
    /// </summary>
    private readonly List<BaseLightSettings> _addedPresets;

    private static readonly List<BaseLightSettings> DefaultPresets;
    private BaseLightSettings _defaultPreset;
    
    /// <summary>
    /// The preset most recently applied or created. It is saved to XML and restored on Load.
    /// </summary>
    private BaseLightSettings _lastSelected;

    /// <summary>
    /// Static presets for two other windows, built with the same factory as the built-ins but kept
    /// out of DefaultPresets.
    /// </summary>
    public static BaseLightSettings ObjectsWindowLightSettings;
    public static BaseLightSettings LuminariesWindowLightSettings;
    
    public event EventHandler PresetsMapChanged;
    public event EventHandler SelectedPresetChanged;
    
    static EnvironmentLightSettings()
    {
        RGB white = new RGB(255, 255, 255);
        RGB gray = new RGB(128, 128, 128);
        
        ObjectsWindowLightSettings = CreatePresetLightSettings(white, 2000.0F, white, 0.0F, WorldSides.West, 90, "", Core.Settings.SkyboxLocation.AppDirectory, 100, "Objects_Window", true);
        LuminariesWindowLightSettings = CreatePresetLightSettings(gray, 100.0F, gray, 0.0F, WorldSides.West, 45, "", Core.Settings.SkyboxLocation.AppDirectory, 100, "Luminaries_Window", true);

        // The list must exist before InitDefaultPresets fills it. Instance constructors rely on it
        // being complete, since they search it by name.
        DefaultPresets = new List<BaseLightSettings>(100);
        InitDefaultPresets();
    }

    public EnvironmentLightSettings()
    {
        Location = SettingsLocation.Project;

        _addedPresets = new List<BaseLightSettings>();
        // The default is found by its localized name, ignoring case. If no built-in matches, it
        // stays null and ToDefault then does nothing.
        _defaultPreset = DefaultPresets.FirstOrDefault(x => x.Name.Value.Equals(Resources.Resources.Preset_EveningClear, StringComparison.InvariantCultureIgnoreCase));
        
        ToDefault();
    }
    
    public IEnumerable<BaseLightSettings> PresetsMap
    {
        get
        {
            // A fresh list is built on every access, so callers cannot change the stored lists
            // through it.
            List<BaseLightSettings> collection = DefaultPresets.ToList();
            collection.AddRange(_addedPresets);
            return collection;
        }
    }

    public BaseLightSettings GetLastSelected()
    {
        return _lastSelected;
    }

    public override void ToDefault()
    {
        // Clears the user presets, applies the default and raises the map event. IsChanged is
        // cleared last because the event helpers set it to true.
        if (DefaultPresets != null && _defaultPreset != null)
        {
            _addedPresets?.Clear();
            ToPreset(_defaultPreset);
            InvokePresetsMapChanged();
            IsChanged = false;
        }
    }

    public void ToPreset(BaseLightSettings envSettings)
    {
        // Copies values but not ReadOnly or Id. This object keeps its own identity, and the preset
        // is only remembered through _lastSelected.
        TotalIntensity.Value = envSettings.TotalIntensity.Value;
        
        SkyboxResource.Value = envSettings.SkyboxResource.Value;
        SkyboxLocation.Value = envSettings.SkyboxLocation.Value;

        GlobalAmbientIntensity.Value = envSettings.GlobalAmbientIntensity.Value;
        GlobalAmbientColor.Value = envSettings.GlobalAmbientColor;
        DirectionalLightIntensity.Value = envSettings.DirectionalLightIntensity.Value;
        DirectionalLightColor.Value = envSettings.DirectionalLightColor;
        
        LightDirection.Value = envSettings.LightDirection.Value;
        VerticalAngle.Value = envSettings.VerticalAngle.Value;

        Name.Value = envSettings.Name.Value;
		  
        _lastSelected = envSettings;

        InvokeSelectedPresetChanged();
    }

    public void DeletePreset(BaseLightSettings preset)
    {
        // After removal the selection falls back to the last entry in the map. That is the newest
        // remaining user preset, or the None built-in when no user presets remain.
        _addedPresets.Remove(preset);
        _lastSelected = PresetsMap.LastOrDefault();
        
        InvokePresetsMapChanged();
    }

    public void FixNewPreset(string presetName)
    {
        // A blank name gets the default name plus the next free number from GetNextAddedIndex.
        if (string.IsNullOrWhiteSpace(presetName))
        {
            presetName = $"{Resources.Resources.EnvironmentLight_DefaultName} {GetNextAddedIndex()}";
        }
        
        // isDefault is left false, so presets saved by the user are not read-only.
        BaseLightSettings newPreset = CreatePresetLightSettings(GlobalAmbientColor.Value, GlobalAmbientIntensity.Value, 
            DirectionalLightColor.Value, DirectionalLightIntensity.Value, LightDirection.Value, VerticalAngle.Value, 
            SkyboxResource.Value, (SkyboxLocation)SkyboxLocation.Value, TotalIntensity.Value, presetName);
        
        _addedPresets.Add(newPreset);
        _lastSelected = newPreset;

        InvokePresetsMapChanged();
    }

    public override void Load(XmlDocument doc)
    {
        base.Load(doc);
        
        // Any user presets in memory are discarded before reading, even if the document has no
        // Presets element.
        _addedPresets.Clear();
        XmlNode node = doc.SelectSingleNode("Root");
        
        if (node != null && node.HasChildNodes)
        {
            XmlElement? presetsNode = node.ChildNodes.Cast<XmlElement>().FirstOrDefault(a => a.Name == XmlPresetName);
            
            if (presetsNode != null)
            {
                if (presetsNode.HasChildNodes)
                {
                    foreach (XmlElement child in presetsNode.ChildNodes)
                    {
                        if (child.HasChildNodes)
                        {
                            var newPreset = new BaseLightSettings();

                            foreach (XmlElement prop in child.ChildNodes)
                            {
                                // Each child element is matched to a parameter by PropertyName.
                                // Elements with no matching parameter are ignored, and parameters
                                // with no element keep their constructor values.
                                newPreset.List.FirstOrDefault(a => a.PropertyName == prop.Name)?.ReadAttributes(prop.Attributes);
                            }

                            _addedPresets.Add(newPreset);
                        }
                    }
                }       

                // The default preset is the fallback whenever the attribute is missing, malformed
                // or out of range.
                _lastSelected = _defaultPreset;
                
                if (presetsNode.HasAttribute(XmlLastSelected))
                {
                    string value = presetsNode.GetAttribute(XmlLastSelected);

                    // "d2", for example, parses to index 2, which is the third entry in the order
                    // given at the end of InitDefaultPresets.
                    if (value.StartsWith("d"))
                    {
                        string indexText = value.Substring(1, value.Length - 1);
                            
                        if (int.TryParse(indexText, out int index))
                        {
                            if (index >= 0 && index < DefaultPresets.Count)
                            {
                                _lastSelected = DefaultPresets[index];
                            }
                        }
                    }
                    else if (int.TryParse(value, out int id) && _addedPresets.Any(a => a.Id.Value == id))
                    {
                        _lastSelected = _addedPresets.First(a => (int)a.Id == id);
                    }
                }
            }
        }
            
        InvokePresetsMapChanged();
        IsChanged = false;
    }

    protected override XmlDocument GetXmlDocument()
    {
        // Added presets are renumbered 1, 2, 3 in list order on every save. This runs before
        // LastSelected is written, so the saved Id matches what Load will read back. The counter
        // also advances for presets with a null Id.
        XmlDocument doc = base.GetXmlDocument();
        XmlNode root = doc.SelectSingleNode("Root");

        XmlNode presetsNode = doc.CreateElement(XmlPresetName);
        int i = 0;

        foreach (BaseLightSettings preset in _addedPresets)
        {
            i++;
            
            if (preset.Id != null)
            {
                preset.Id.Value = i;
                
                XmlNode node = doc.CreateElement($"{preset.Id}");

                foreach (UniParam param in preset.List)
                {
                    XmlElement item = doc.CreateElement(param.PropertyName);
                    param.WriteAttributes(item);
                    node.AppendChild(item);
                }

                presetsNode.AppendChild(node);
            }
        }
        
        // A positive Id means a user preset renumbered above. Anything else is written as a
        // built-in index, and index 0 is used when it is not found among the built-ins.
        if (_lastSelected.Id.Value > 0)
        {
            ((XmlElement)presetsNode).SetAttribute(XmlLastSelected, _lastSelected.Id.Value.ToString());
        }
        else
        {
            i = Math.Max(0, DefaultPresets.ToList().IndexOf(_lastSelected));
            ((XmlElement)presetsNode).SetAttribute(XmlLastSelected, $"d{i}");
        }

        root.AppendChild(presetsNode);
        
        return doc;
    }

    /// <summary>
    /// Builds a new map from each built-in's localized name to its skybox resource on every access.
    /// A value is null if no built-in has that exact name.
    /// </summary>
    public static Dictionary<string, string> Presets => new()
    {
        { Resources.Resources.Preset_TheDayIsClear, DefaultPresets.FirstOrDefault(x => x.Name.Value.Equals(Resources.Resources.Preset_TheDayIsClear))?.SkyboxResource.Value },
        { Resources.Resources.Preset_DayCloudy, DefaultPresets.FirstOrDefault(x => x.Name.Value.Equals(Resources.Resources.Preset_DayCloudy))?.SkyboxResource.Value },
        { Resources.Resources.Preset_EveningClear, DefaultPresets.FirstOrDefault(x => x.Name.Value.Equals(Resources.Resources.Preset_EveningClear))?.SkyboxResource.Value },
        { Resources.Resources.Preset_NightClearFullMoon, DefaultPresets.FirstOrDefault(x => x.Name.Value.Equals(Resources.Resources.Preset_NightClearFullMoon))?.SkyboxResource.Value },
        { Resources.Resources.Preset_StarlightNight, DefaultPresets.FirstOrDefault(x => x.Name.Value.Equals(Resources.Resources.Preset_StarlightNight))?.SkyboxResource.Value },
        { Resources.Resources.Preset_None, DefaultPresets.FirstOrDefault(x => x.Name.Value.Equals(Resources.Resources.Preset_None))?.SkyboxResource.Value }
    };


    /// <summary>
    /// Finds the highest number that follows the default name among user presets and adds one. For
    /// names "&lt;default&gt; 0" and "&lt;default&gt; 3" it returns 4; with no matches it returns
    /// 0. int.TryParse accepts the leading space left after the default name is removed.
    /// </summary>
    private int GetNextAddedIndex()
    {
        int result = -1;

        foreach (BaseLightSettings preset in _addedPresets)
        {
            string name = preset.Name.Value;

            if (name.StartsWith(Resources.Resources.EnvironmentLight_DefaultName) &&
                int.TryParse(name.Replace(Resources.Resources.EnvironmentLight_DefaultName, string.Empty), out int num))
            {
                result = Math.Max(result, num);
            }
        }

        result++;

        return result;
    }

    private static void InitDefaultPresets()
    {
        RGB whiteColor = new RGB(255, 255, 255);
        
        // цвет в полночь
        RGB colorAtMidnight = new RGB(14, 22, 36); //#0E1624
        
        RGB colorMedium2 = new RGB(0, 0, 0); //#000000
        RGB nightAmbientStarlight = new RGB(28, 28, 22); //#1c1c16 
        RGB nightAmbientMoon = new RGB(12, 12, 12); //#0C0C0C

        RGB golden = new RGB(255, 255, 255); //#FFFFFF
        RGB sunSet = new RGB(20, 11, 8); //#140B08

        BaseLightSettings noneEnvironmentLS = CreatePresetLightSettings(colorMedium2, 0, colorMedium2, 0, WorldSides.South, 45, string.Empty, Core.Settings.SkyboxLocation.AppDirectory, 100, Resources.Resources.Preset_None, true);
            
        // Clear day, bright sun at noon
        BaseLightSettings theDayIsClearLS = CreatePresetLightSettings(whiteColor, 12000, golden, 100000, WorldSides.South, 25, "Pictures/Skyboxes/Day.png", Core.Settings.SkyboxLocation.AppDirectory, 100, Resources.Resources.Preset_TheDayIsClear, true);

        BaseLightSettings dayCloudyLS = CreatePresetLightSettings(whiteColor, 2000, whiteColor, 0, WorldSides.West, 90, "Pictures/Skyboxes/Cloudy.png", Core.Settings.SkyboxLocation.AppDirectory, 100, Resources.Resources.Preset_DayCloudy, true);

        // Sunset time
        BaseLightSettings eveningClearLS = CreatePresetLightSettings(colorAtMidnight, 50, sunSet, 50, WorldSides.South, 5, "Pictures/Skyboxes/Evening.png", Core.Settings.SkyboxLocation.AppDirectory, 100, Resources.Resources.Preset_EveningClear, true);
            
        // Clear night, full moon
        BaseLightSettings nightClearFullMoonLS = CreatePresetLightSettings(nightAmbientMoon, 0.0F, nightAmbientStarlight, 1.0F, WorldSides.South, 45, "Pictures/Skyboxes/Night.png", Core.Settings.SkyboxLocation.AppDirectory, 100, Resources.Resources.Preset_NightClearFullMoon, true);

        // Clear night, starlight
        BaseLightSettings starlightNightLS = CreatePresetLightSettings(colorMedium2, 0, colorMedium2, 0, WorldSides.East, 0, "Pictures/Skyboxes/Night.png", Core.Settings.SkyboxLocation.AppDirectory, 100, Resources.Resources.Preset_StarlightNight, true);
                        
        // This order fixes the "d" indices written to and read from XML. Reordering it changes
        // which built-in a saved project refers to.
        DefaultPresets.AddRange(new []{theDayIsClearLS, dayCloudyLS, eveningClearLS, nightClearFullMoonLS, starlightNightLS, noneEnvironmentLS});
    }

    private static BaseLightSettings CreatePresetLightSettings(RGB ambientColor, float ambIllum, RGB directLightColor, float directIntensity,
        Enum lightDirect, int verticalAngle, string resource, SkyboxLocation resourceLocation, int totalIntensity, string name, bool isDefault = false)
    {
        // isDefault becomes ReadOnly, which marks the built-ins.
        return new BaseLightSettings()
        {
            Name = { Value = name },
            GlobalAmbientIntensity = { Value = ambIllum },
            TotalIntensity = { Value = totalIntensity },
            GlobalAmbientColor = { Value = ambientColor },
            DirectionalLightIntensity = { Value = directIntensity },
            DirectionalLightColor = { Value = directLightColor },
            LightDirection = { Value = lightDirect },
            VerticalAngle = { Value = verticalAngle },
            SkyboxResource = { Value = resource },
            SkyboxLocation = { Value = resourceLocation },
            ReadOnly = { Value = isDefault }
        };
    }

    /// <summary>
    /// Both helpers raise their event, then set IsChanged. Callers that must stay unchanged, such
    /// as ToDefault and Load, reset the flag afterwards.
    /// </summary>
    private void InvokeSelectedPresetChanged()
    {
        SelectedPresetChanged?.Invoke(this, EventArgs.Empty);
        IsChanged = true;
    }
        
    private void InvokePresetsMapChanged()
    {
        PresetsMapChanged?.Invoke(this, EventArgs.Empty);
        IsChanged = true;
    }
}
