/*
 * Serializable record of the saved layout: position, size and maximized state of both windows,
 * plus the editor font size. Its initializers give the defaults for values that the JSON lacks.
 */
namespace AlbeDor.ShaderEditor.Services.Settings;

public class LayoutSettings
{
	public bool IsMaximized { get; set; } = false;
	public int WindowHeight { get; set; } = 900;
	public int WindowWidth { get; set; } = 900;
	public int WindowX { get; set; } = 200;
	public int WindowY { get; set; } = 200;

	public bool PreviewIsMaximized { get; set; } = false;
	public int PreviewWindowHeight { get; set; } = 900;
	public int PreviewWindowWidth { get; set; } = 900;
	public int PreviewWindowX { get; set; } = 200;
	public int PreviewWindowY { get; set; } = 200;

	public int EditorFontSize { get; set; } = 14;
}
