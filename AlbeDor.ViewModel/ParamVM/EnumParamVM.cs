/*
 * Wraps an enum parameter for binding: ItemSource maps every value of the model's enum type to its
 * friendly name for a picker, and the constructor routes the model's current value through the
 * Value setter.
 */
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Global;
using AlbeDor.CommonEntities.UniParams;
using System;

namespace AlbeDor.ViewModel.ParamVM
{
  public class EnumParamVM : UniParamVM
  {
    private EnumParam _model;

    public EnumParamVM(EnumParam model) : base(model)
    {
      _model = model;
      ItemSource = Enum.GetValues(_model.EnumType).Cast<System.Enum>().ToDictionary(a => a, a => a.GetEnumFriendlyName());
      this.Value = model.Value;
    }

    public System.Collections.Generic.Dictionary<System.Enum, string> ItemSource { get; set; }
  }
}
