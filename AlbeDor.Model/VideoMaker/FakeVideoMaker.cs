/*
 * Implements IVideoMaker with properties that only hold what is assigned to them. ProgressChanged
 * is never raised. IsCanceled has no setter or initializer, so it always reads false.
 */
using System;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Render;
using AlbeDor.Model.VideoMaker;

namespace AlbeDor.Control.Services;

public class FakeVideoMaker : IVideoMaker
{
    public bool success { get; set; }
#pragma warning disable CS0067
    /// <summary>
    /// CS0067, the warning for an event that is never used, is suppressed because no code here
    /// raises ProgressChanged.
    /// </summary>
    public event EventHandler<int>? ProgressChanged;


    public bool IsCanceled { get; }

    public int Width { get; set; }
    public int Height { get; set; }
    public int Fps { get; set; }
    public RenderResolution Resolution { get; set; }

#pragma warning restore CS0067
    public void Make(Scenario scenario, long startTick, long endTick, string folderPath, string fileName = "Unnamed")
    {
        throw new NotImplementedException();
    }

    public string GetFilePath(string folderPath, string fileName)
    {
        throw new NotImplementedException();
    }

    public void Cancel()
    {
        throw new NotImplementedException();
    }
}
