/*
 * Drives a skybox picker whose entries are presets plus additional parameters that produce their
 * value on demand. Selecting an additional parameter runs its Action and, on a non-empty result,
 * stores that result and raises SkyboxChanged with the parameter's location. Selecting a preset
 * raises SkyboxChanged with the preset's value. Text shows an additional parameter's latest value,
 * or the selected name otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.CommonEntities.UniParams;
using AlbeDor.Engine3D.Core.Settings;

namespace AlbeDor.ViewModel.ParamVM
{
  public class SkyBoxParamVM : UniParamVM
  {
    private readonly AdditionalParam[] _params;

    public override ControlParamEnum Type => ControlParamEnum.SkyBox;
    public event Action<SkyboxLocation, string> SkyboxChanged;
    public Dictionary<string, string> ItemSource { get; }

    public SkyBoxParamVM(Dictionary<string, string> presets, params AdditionalParam[] additionalParams)
    {
      _params = additionalParams;
      // Names must be unique across the additional parameters and the presets, since both
      // ToDictionary calls throw on a duplicate key.
      ItemSource = additionalParams.ToDictionary(u => u.Name, v => v.Value).Concat(presets).ToDictionary(v => v.Key, u => u.Value);
    }

    private string  _selectedItem;

    public string SelectedItem
    {
      get => _selectedItem;
      set
      {
        // The name is matched case-insensitively, and a null value matches nothing.
        var netSkyboxParam = _params.FirstOrDefault(x => x.Name.Equals(value, StringComparison.InvariantCultureIgnoreCase));
        if (value != null && netSkyboxParam != null)
        {
          var result = netSkyboxParam.Action.Invoke();
          // If the Action returns null or empty, the selection and value stay as they were, though
          // the change notification below still fires.
          if (!string.IsNullOrEmpty(result))
          {
            netSkyboxParam.Value = result;
            _selectedItem = value;
            SkyboxChanged?.Invoke(netSkyboxParam.Type, netSkyboxParam.Value);
          }
        }
        else if (value != null && ItemSource.ContainsKey(value))
        {
          _selectedItem = value;
          // Preset selections always report SkyboxLocation.AppDirectory, with the preset's value.
          SkyboxChanged?.Invoke(SkyboxLocation.AppDirectory, ItemSource[_selectedItem]);
        }
        NotifyPropertiesChanged(new string[] { nameof(SelectedItem), nameof(Text) });
      }
    }

    public string Text
    {
      get
      {
        var netSkyboxParam = _params.FirstOrDefault(x => x.Name.Equals(_selectedItem, StringComparison.InvariantCultureIgnoreCase));

        if (SelectedItem != null && netSkyboxParam != null)
        {
          return netSkyboxParam.Value;
        }
        return SelectedItem;
      }
    }

    public class AdditionalParam
    {
      public SkyboxLocation Type { get; set; }
      public string Name { get; set; }
      public string Value { get; set; }
      public Func<string> Action { get; set; }
    }
  }
}
