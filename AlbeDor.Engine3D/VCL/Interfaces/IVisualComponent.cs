/*
 * Component with a settable visibility flag and a parameters setter.
 */
using AlbeDor.Engine3D.VCL.Base;

namespace AlbeDor.Engine3D.VCL.Interfaces;

#nullable enable

public interface IVisualComponent
{
        bool Visible { get; set; }

        void SetParameters(VisualComponentArgs vcArgs);
}
