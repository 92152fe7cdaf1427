/*
 * Holds app-wide preferences and a static service that loads them once from the settings JSON file
 * and writes them back on request. Get caches its first result, so all callers share one mutable
 * object, which they change before calling Save. Read and write errors are swallowed, leaving
 * defaults or the old file in place.
 */
using AlbeDor.ShaderEditor.ViewModels;
using System.Collections.Generic;

namespace AlbeDor.ShaderEditor.Services.Settings;

using System.IO;
using System.Text.Json;

public class Settings
{
	public string Theme { get; set; } = "dark";
	public string Language { get; set; } = "en";
	public List<RecentFileItem> RecentFiles { get; set; } = new();
}

public static class SettingsService
{
	private static Settings? s_settings;

	public static Settings Get()
	{
		if (s_settings == null)
		{
			// Cached before reading, so a missing or unreadable file leaves the defaults in place
			// and is never read again.
			s_settings = new Settings();

			try
			{
				string settingsFileName = Utils.SpecialFolders.SettingsFilename;
				if (File.Exists(settingsFileName))
				{
					s_settings = JsonSerializer.Deserialize<Settings>(File.ReadAllText(settingsFileName)) ?? new Settings();
				}
			}
			catch
			{
			}
		}

		return s_settings;
	}

	public static void Save()
	{
		// Calling Save before any Get writes a default Settings object over the stored file.
		if (s_settings == null)
		{
			s_settings = new Settings();
		}

		try
		{
			Directory.CreateDirectory(Utils.SpecialFolders.SettingsPath);
			File.WriteAllText(Utils.SpecialFolders.SettingsFilename, JsonSerializer.Serialize(s_settings));
		}
		catch
		{
		}
	}
}
