/*
 * Keeps the main and preview window layout and the editor font size as reactive properties on one
 * shared instance, and persists them as JSON in the layout file. Construction first loads the file
 * into the properties, falling back to defaults on any failure, and then watches all seven
 * properties. Once changes pause for 500 ms, the current values are copied into the settings
 * object and written to disk. LayoutManagerExtension binds views to these properties two-way, so
 * window moves and resizes flow back here and get saved.
 */
using Avalonia;
using AlbeDor.ShaderEditor.Services.Utils;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using System;
using System.IO;
using System.Reactive.Linq;
using System.Text.Json;

namespace AlbeDor.ShaderEditor.Services.Settings;

public partial class LayoutManager : ReactiveObject
{
	public static LayoutManager Instance { get; } = new LayoutManager();

	/// <summary>
	/// Set by LoadLayout in the constructor; SaveLayout skips writing while it is null.
	/// </summary>
	private LayoutSettings? _settings;

	[Reactive]
	private bool _isMaximized;

	[Reactive]
	private bool _previewIsMaximized;

	[Reactive]
	private Size _size = new Size(900, 900);

	[Reactive]
	private PixelPoint _location = new PixelPoint(200, 200);

	[Reactive]
	private Size _previewSize = new Size(900, 900);

	[Reactive]
	private PixelPoint _previewLocation = new PixelPoint(200, 200);

	/// <summary>
	/// Field initializers are always replaced by LoadLayout; with no file, EditorFontSize goes from
	/// 12 to the LayoutSettings default of 14.
	/// </summary>
	[Reactive]
	private int _editorFontSize = 12;

	private LayoutManager()
	{
		// Loading comes before subscribing, so the first value WhenAnyValue emits already holds
		// the loaded layout. That first emission alone causes one save about 500 ms after
		// construction.
		this.LoadLayout();

		// Throttle waits until no property has changed for 500 ms, so a drag that fires many
		// Location changes leads to one save.
		this.WhenAnyValue(
				viewModel => viewModel.Location,
				viewModel => viewModel.Size,
				viewModel => viewModel.IsMaximized,
				viewModel => viewModel.EditorFontSize,
				viewModel => viewModel.PreviewIsMaximized,
				viewModel => viewModel.PreviewLocation,
				viewModel => viewModel.PreviewSize)
			.Throttle(TimeSpan.FromMilliseconds(500))
			.Do(_ => this.SaveLayout())
			.Subscribe();
	}

	private void SaveLayout()
	{
		if (_settings == null)
		{
			return;
		}

		_settings.WindowX = this.Location.X;
		_settings.WindowY = this.Location.Y;
		// The cast truncates fractional sizes: a width of 900.7 is stored as 900.
		_settings.WindowWidth = (int)this.Size.Width;
		_settings.WindowHeight = (int)this.Size.Height;
		_settings.IsMaximized = this.IsMaximized;
		_settings.EditorFontSize = this.EditorFontSize;

		_settings.PreviewWindowX = this.PreviewLocation.X;
		_settings.PreviewWindowY = this.PreviewLocation.Y;
		_settings.PreviewWindowWidth = (int)this.PreviewSize.Width;
		_settings.PreviewWindowHeight = (int)this.PreviewSize.Height;
		_settings.PreviewIsMaximized = this.PreviewIsMaximized;

		string filename = SpecialFolders.LayoutFilename;
		string content = JsonSerializer.Serialize(_settings, new JsonSerializerOptions());

		// Creating the text file replaces any existing layout file. Its directory is created
		// first if it does not exist yet.
		string? directory = Path.GetDirectoryName(filename);
		if (!string.IsNullOrEmpty(directory))
		{
			Directory.CreateDirectory(directory);
		}

		using var writer = File.CreateText(filename);
		writer.Write(content);
	}

	private void LoadLayout()
	{
		try
		{
			string content = File.ReadAllText(SpecialFolders.LayoutFilename);
			// A file holding JSON null falls back to defaults; a missing or malformed file throws
			// and is caught below.
			_settings = JsonSerializer.Deserialize<LayoutSettings>(content) ?? new LayoutSettings();
		}
		catch
		{
			_settings = new LayoutSettings();
		}

		// These assignments raise change notifications, but nothing is subscribed yet, so no save
		// is triggered.
		this.IsMaximized = _settings.IsMaximized;
		this.Size = new Size(_settings.WindowWidth, _settings.WindowHeight);
		this.Location = new PixelPoint(_settings.WindowX, _settings.WindowY);

		this.PreviewIsMaximized = _settings.PreviewIsMaximized;
		this.PreviewSize = new Size(_settings.PreviewWindowWidth, _settings.PreviewWindowHeight);
		this.PreviewLocation = new PixelPoint(_settings.PreviewWindowX, _settings.PreviewWindowY);

		this.EditorFontSize = _settings.EditorFontSize;
	}
}
