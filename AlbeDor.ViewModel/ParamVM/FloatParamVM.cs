/*
 * Exposes a FloatParam for a numeric editor, copying its bounds once at construction and deriving
 * the display mask from the model's precision.
 */
using System;
using System.Windows.Controls;
using AlbeDor.CommonEntities.UniParams;
using UI_Strings = AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.ParamVM
{
  public class FloatParamVM : UniParamVM
  {
    private FloatParam _model;

    public FloatParamVM(FloatParam model) : base(model)
    {
      TickFrequency = 1.0;
      _model = model;
      // Precision 2 gives the format "g2".
      Mask = $"g{model.Precision}";
      Maximum = _model.Maximum;
      Minimum = _model.Minimum;
    }

    public float Maximum { get; set; }
    public float Minimum { get; set; }
    public MaskEnum MaskType { get; set; }
    public string Mask { get; set; }
    public double TickFrequency { get; set; }

    public string Range
    {
      // With bounds 0 and 10, this reads as the localized Range label followed by ": (0-10)".
      get { return $"{UI_Strings.Resources.Range}: ({Minimum}-{Maximum})"; }
    }
  }
}
