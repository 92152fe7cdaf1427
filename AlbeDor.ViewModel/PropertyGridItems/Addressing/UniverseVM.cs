/*
 * Presents an address universe in the property grid with an editable unique ID and a read-only DMX
 * size. The ID is written straight to the model once the addressing manager confirms that no
 * universe already uses it.
 */
using AlbeDor.Global;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.ViewModel.PropertyGridItems.Base;
using AlbeDor.ViewModel.Utils;
using UI_Strings = AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.PropertyGridItems.Addressing;

public class UniverseVM<T> : TreeVM<T> where T : LCAddressUniverse
{
  private readonly IAddressingManager _addressingManager;

  public UniverseVM(T model, IAddressingManager addressingManager) : base(model)
  {
    _addressingManager = addressingManager;
  }

  public int UId
  {
    get => Model.UId;
    set
    {
      // A taken ID is dropped silently, which leaves the old ID and raises no change.
      if (_addressingManager.UniverseUidExists(value)) return;
      Model.UId = value;
      NotifyPropertyChanged(nameof(UId));
    }
  }

  public DmxSizeTypes DmxSize => Model.DmxSize;

  protected override List<ControlDescription> GetStandardPropertyColl()
  {
    return new List<ControlDescription>
    {
      new() {
        // The ID editor allows 1 up to int.MaxValue in steps of 1, and DmxSize is shown but
        // disabled.
        PropertyName = nameof(UId),
        DisplayName = UI_Strings.Resources.UId,
        Category = UI_Strings.Resources.General,
        Control = ControlEnum.NumericUpDown,
        TickFrequency = 1,
        Minimum = 1,
        Maximum = int.MaxValue,
        IsEnabled = true
        },
      new (){
        PropertyName = nameof(DmxSize),
        DisplayName = UI_Strings.Resources.DmxSize,
        Control = ControlEnum.ComboBoxEnum,
        ItemSource = Helper.GetEnumValues<DmxSizeTypes>(),
        Category = UI_Strings.Resources.General,
        IsEnabled = false
      }
    };
  }
}
