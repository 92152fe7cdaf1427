/*
 * Presents an address device port in the property grid: port number, assigned universe and DMX
 * size. Universe and DMX size changes go through HistoryCommandBuilder, while the port number is
 * written straight to the model. The view refreshes UniverseUid when the model raises
 * UniverseChanged, and Dispose removes that handler before disposing the base.
 */
using AlbeDor.Global;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Enums;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.PropertyGridItems.Base;
using AlbeDor.ViewModel.Utils;
using UI_Strings = AlbeDor.UI.Strings;


namespace AlbeDor.ViewModel.PropertyGridItems.Addressing;

public class AddressPortVM<T> : TreeVM<T> where T : LCAddressDevicePort
{
  private readonly bool _isDmxEditable;

  public AddressPortVM(T model, bool isDmxEditable) : base(model)
  {
    Model.UniverseChanged += ModelOnUniverseChanged;
    // Decides whether the DmxSize combo box in the grid is enabled.
    _isDmxEditable = isDmxEditable;
  }

  private void ModelOnUniverseChanged()
  {
    NotifyPropertyChanged(nameof(UniverseUid));
  }

  public override void Dispose()
  {
    Model.UniverseChanged -= ModelOnUniverseChanged;
    base.Dispose();
  }

  public int PortNumber
  {
    get => Model.PortNumber;
    set => Model.PortNumber = value;
  }

  public int UniverseUid
  {
    // Reads -1 when the port has no universe.
    get => Model.Universe?.UId ?? -1;
    set
    {
      // The setter raises no change itself; the model's UniverseChanged event drives the refresh.
      HistoryCommandBuilder.Current.SetUniverseToPort(value, Model);
    }
  }

  public DmxSizeTypes DmxSize
  {
    get => Model.DmxSize;
    set => SetDmxSize(value);
  }

  protected override List<ControlDescription> GetStandardPropertyColl()
  {
    return new List<ControlDescription>()
    {
      new(){
        // The port number is edited in steps of 1 within 0 to 256, and the universe is a
        // whole-number text field.
        PropertyName = nameof(PortNumber),
        TickFrequency = 1,
        DisplayName = UI_Strings.Resources.Entity_AddressDevicePort,
        Category = UI_Strings.Resources.General,
        Control = ControlEnum.NumericUpDown,
        Minimum = 0,
        Maximum = 256,
        IsEnabled = true
        },
      new(){
        PropertyName = nameof(UniverseUid),
        DisplayName = UI_Strings.Resources.Entity_Universe,
        Category = UI_Strings.Resources.General,
        Control = ControlEnum.TextEditorWithMask,
        MaskType = MaskEnum.Numeric,
        Mask="g0",
        IsEnabled = true
      },
      new ()
      {
        PropertyName = nameof(DmxSize),
        DisplayName = UI_Strings.Resources.DmxSize,
        Control = ControlEnum.ComboBoxEnum,
        ItemSource = Helper.GetEnumValues<DmxSizeTypes>(),
        Category = UI_Strings.Resources.General,
        IsEnabled = _isDmxEditable
      }


    };
  }
  private void SetDmxSize(DmxSizeTypes dmxSize)
  {
    HistoryCommandBuilder.Current.ChangeAddressPortDmxSize(Model, dmxSize);
  }
}
