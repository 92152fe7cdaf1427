/*
 * Names the kind of raster change that a command carries, plus a Default value.
 */
namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public enum RasterChanges
{
    Default,
    Move,
    Rotate,
    Flip,
    Paste,
    Delete
}
