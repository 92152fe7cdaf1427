/*
 * Exposes an IntParam for a numeric editor with a fixed whole-number mask "g0", a step of 1 and
 * bounds copied once from the model.
 */
using System;
using AlbeDor.CommonEntities.UniParams;
using UI_Strings = AlbeDor.UI.Strings;
namespace AlbeDor.ViewModel.ParamVM
{
  public class IntParamVM : UniParamVM
  {
    private IntParam _model;

    public string Mask { get; set; } = "g0";
    public double TickFrequency { get; set; } = 1.0;

    public IntParamVM(IntParam model) : base(model)
    {
      _model = model;
      Maximum = _model.Maximum;
      Minimum = _model.Minimum;
    }

    public int Maximum { get; set; }
    public int Minimum { get; set; }
    public MaskEnum MaskType { get; set; }

    /// <summary>
    /// Bounds -5 and 5 render as "(-5-5)" after the localized label.
    /// </summary>
    public string Range
    {
      get { return $"{UI_Strings.Resources.Range}: ({Minimum}-{Maximum})"; }
    }

  }
}
