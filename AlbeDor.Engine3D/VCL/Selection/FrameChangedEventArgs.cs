/*
 * Declares the frame-changed delegate and byte drawing styles for boxes and frames. Boxes add a
 * GridFace style that frames lack.
 */
using AlbeDor.Engine3D.CameraManagement;
using AlbeDor.Engine3D.Entities;

namespace AlbeDor.Engine3D.VCL.Selection;

#nullable enable

public delegate void FrameChangedEventHandler(object sender, FrameChangedEventArgs args);

public enum VisualBoxType : byte
{
        Corners,
        Lines,
        Filled,
        GridFace
}

public enum VisualFrameType : byte
{
        Corners,
        Lines,
        Filled
}
