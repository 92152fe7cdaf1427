/*
 * Combo item that shows an enum value by its friendly name from GetEnumFriendlyName and exposes
 * the value itself.
 */
using AlbeDor.Global;
using System;

namespace AlbeDor.ViewModel.MenuVM
{
    public class ComboEnumItemVM: ComboItemVM
    {
        public ComboEnumItemVM(Enum value, bool isEnable = true): base(value.GetEnumFriendlyName(), isEnable)
        {
            Value = value;
        }
        public Enum Value { get; }
    }
}
