using System.Diagnostics;

namespace AlbeDor.ViewModel.Base
{
    /// <summary>
    /// Opens Windows Explorer on a folder, or on the folder holding a file with that file selected.
    /// </summary>
    public static class ExplorerHelper
    {
        public static void OpenFolderInExplorer(this string path, bool isFile)
        {
            var arguments = isFile ? $"/select,\"{path}\"" : $"\"{path}\"";
            Process.Start(new ProcessStartInfo("explorer.exe", arguments) { UseShellExecute = true });
        }
    }
}
