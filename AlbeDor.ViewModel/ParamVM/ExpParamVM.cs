/*
 * Exposes an ExpParam for binding, copying Step and InputParameter once at construction and
 * rounding Value to the model's Precision on read.
 */
using System;
using AlbeDor.CommonEntities.UniParams;

namespace AlbeDor.ViewModel.ParamVM
{
  public class ExpParamVM : UniParamVM
  {
    private ExpParam _model;

    public ExpParamVM(ExpParam model) : base(model)
    {
      _model = model;
      Step = _model.Step;
      InputParameter = _model.InputParameter;
    }

    public float Step { get; set; }
    public float InputParameter { get; set; }

    public override object Value
    {
      // For example, 2.71828 with Precision 3 reads as 2.718.
      get { return Math.Round(_model.Value, _model.Precision); }
      set => base.Value = value;
    }
  }
}
