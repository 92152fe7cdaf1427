/*
 * Byte setting for when luminaire housings are shown. Each Description is the member's own name
 * through nameof.
 */
using System.ComponentModel;

namespace AlbeDor.Engine3D.Core.Settings;

#nullable enable

public enum ShowLuminariesHousing : byte
{
        [Description(nameof(Always))]
        Always = 0,

        [Description(nameof(Never))]
        Never = 1,

        [Description(nameof(Adaptive))]
        Adaptive = 2,
}
