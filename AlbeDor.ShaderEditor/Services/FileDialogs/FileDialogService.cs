/*
 * Wraps the TopLevel's storage provider to pick one file to open or a location to save to. Both
 * methods return null without a TopLevel; otherwise they await the platform picker.
 */
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using System.Threading.Tasks;

namespace AlbeDor.ShaderEditor.Services.FileDialogs;

public class FileDialogService
{
	private TopLevel? _topLevel;

	public FileDialogService(TopLevel? topLevel)
	{
		_topLevel = topLevel;
	}

	public async Task<IStorageFile?> OpenFileDialog(string title)
	{
		if (_topLevel == null)
		{
			return null;
		}

		var files = await _topLevel.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
		{
			Title = title,
			AllowMultiple = false,
		});

		// An empty result gives null; with multiple selection off, only the first entry is used.
		return files.Count > 0 ? files[0] : null;
	}

	public async Task<IStorageFile?> SaveFileDialog(string filename)
	{
		if (_topLevel == null)
		{
			return null;
		}

		// Saving suggests the given name, defaults to the frag extension and asks before
		// overwriting.
		var file = await _topLevel.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions()
		{
			Title = "Save as",
			ShowOverwritePrompt = true,
			DefaultExtension = "frag",
			SuggestedFileName = filename
		});

		return file;
	}
}
