/*
 * A tool that reads a luminaire file path into a LumDescriptor.
 */
using AlbeDor.CommonEntities.Drawable;

namespace AlbeDor.CommonEntities.Interfaces;

public interface ILuminaryConverter : ITool
{
    LumDescriptor ImportFile(string path);
}
