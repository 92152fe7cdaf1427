/*
 * Input mask kinds, numeric or date-time. This is a separate type from the Utils MaskEnum, which
 * has RegEx instead.
 */
using System;

namespace AlbeDor.ViewModel.ParamVM;

public enum MaskEnum : byte
{
    Numeric,
    DateTime
}
