/*
 * Vector2Param view model that keeps the base pass-through Value and adds an overridable display
 * mask, defaulting to "n", and a tick frequency of 1.
 */
using System.Numerics;
using System.Runtime.CompilerServices;
using AlbeDor.CommonEntities.UniParams;

namespace AlbeDor.ViewModel.ParamVM
{
  public class Vector2ParamVM : UniParamVM
  {
    private Vector2Param _model;

    public virtual string Mask { get; set; } = "n";
    public double TickFrequency { get; set; } = 1.0;

    public Vector2ParamVM(Vector2Param model) : base(model)
    {
      _model = model;
    }

    public MaskEnum MaskType { get; set; }


  }
}
