/*
 * Signals a failed scene import, putting the given reason after a fixed message.
 */
using System;


namespace AlbeDor.Core.Services.Importer.Exceptions
{
    public class ImportSceneFromFileException : Exception
    {
        public ImportSceneFromFileException(string reason) : base("Can't import scene from file. Reason: " + reason) { }
    }
}
