/*
 * Renders a scenario over a tick range to a video file in a folder, at a chosen size, frame rate
 * and resolution. It reports progress and supports cancellation.
 */
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Render;

namespace AlbeDor.Model.VideoMaker;

public interface IVideoMaker
{
    /// <summary>
    /// Сигнализирует об изменении готовности видео.
    /// </summary>
    event EventHandler<int> ProgressChanged;

    bool IsCanceled { get; }

    int Width { get; set; }
    int Height { get; set; }
    int Fps { get; set; }
    RenderResolution Resolution { get; set; }

    /// <summary>
    /// When fileName is omitted, it defaults to Unnamed.
    /// </summary>
    void Make(Scenario scenario, long startTick, long endTick, string folderPath, string fileName = "Unnamed");

    string GetFilePath(string folderPath, string fileName);

    void Cancel();

    bool success { get; set; }
}
