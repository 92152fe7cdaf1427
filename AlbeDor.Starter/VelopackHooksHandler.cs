/*
 * Writes Start menu shortcuts into an AlbeDor folder under the user's Programs folder, each
 * pointing at an executable in LocalApplicationData\AlbeDor\current, and deletes the matching
 * links before uninstall; both methods swallow every exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Velopack.Windows;

namespace AlbeDor.Starter;

/// <summary>
/// Velopack lifecycle hooks — creates and removes the Start menu shortcuts
/// for the installed applications.
/// </summary>
public static class VelopackHooksHandler
{
    /// <summary>
    /// Holds the .lnk file name, the executable inside the current install folder, and the
    /// description stored in the link.
    /// </summary>
    private record LcShortcut(string LinkName, string ExeName, string Description);

    /// <summary>
    /// Names both the Start menu subfolder and the install folder under LocalApplicationData.
    /// </summary>
    private const string AuthorsDir = "AlbeDor";

    public static void CreateShortcuts()
    {
        try
        {
            List<LcShortcut> shortcuts = [
                new("AlbeDor.Visualizer 2.4.lnk", "AlbeDor.Visualizer.exe", "AlbeDor Visualizer"),
                new("AlbeDor.Control 2.4.lnk",   "AlbeDor.Control.exe",    "AlbeDor Control"),
                new("AlbeDor 2.4.lnk",           "AlbeDor.exe",            "AlbeDor")];

            string startMenuRoot = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Programs), AuthorsDir);
            // Does nothing if the folder already exists, so every launch rewrites the same three
            // links.
            Directory.CreateDirectory(startMenuRoot);

            foreach (var shortcut in shortcuts)
            {
                string target = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    AuthorsDir, "current", shortcut.ExeName);
                string linkPath = Path.Combine(startMenuRoot, shortcut.LinkName);

                // The working directory becomes the executable's folder, for example
                // LocalApplicationData\AlbeDor\current.
                new ShellLink
                {
                    Target = target,
                    WorkingDirectory = Path.GetDirectoryName(target),
                    Description = shortcut.Description
                }.Save(linkPath);
            }
        }
        catch (Exception)
        {
            // shortcuts are optional — never block the launcher
        }
    }

    public static void RemoveShortcuts()
    {
        try
        {
            string startMenuRoot = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Programs), AuthorsDir);
            // "AlbeDor*.lnk" matches all three created names; the folder itself stays, and a
            // missing folder throws, which is ignored.
            foreach (string lnk in Directory.GetFiles(startMenuRoot, "AlbeDor*.lnk"))
            {
                File.Delete(lnk);
            }
        }
        catch (Exception)
        {
        }
    }
}
