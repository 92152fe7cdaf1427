/*
 * Serves include requests during shader compilation by opening the named file from the engine's
 * Shaders source folder, relative to the working directory, and closing the stream afterwards.
 */
using System;
using System.IO;
using SharpDX;
using SharpDX.D3DCompiler;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

public class IncludeFx : Include
{
    #region Public Structure Fields

    public IDisposable Shadow { get; set; }

    #endregion

    #region Public Structure Methods

    /// <summary>
    /// The include type and parent stream are ignored, so every include resolves against the
    /// Shaders folder, then its include subfolder; a file in neither throws FileNotFoundException.
    /// </summary>
    public Stream Open(IncludeType type, string fileName, Stream parentStream)
    {
        string includeFileName = "../../../../Source/AlbeDor.Engine3D/Shaders/" + fileName;

        if (!File.Exists(includeFileName))
        {
            includeFileName = "../../../../Source/AlbeDor.Engine3D/Shaders/include/" + fileName;
        }

        if (!File.Exists(includeFileName))
            throw new FileNotFoundException(fileName);

        return new FileStream(includeFileName, FileMode.Open, FileAccess.Read);
    }

    public void Close(Stream stream)
    {
        stream.Close();
        stream.Dispose();
    }

    public void Dispose()
    {
    }

    #endregion
}
