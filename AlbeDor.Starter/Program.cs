/*
 * Runs the Velopack startup handling, which removes shortcuts before uninstall, then refreshes the
 * Start menu shortcuts and launches AlbeDor.exe or the program named by the first argument,
 * resolved against the working directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using Velopack;

namespace AlbeDor.Starter;

public class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        // Velopack's run step comes first so install and uninstall hook invocations are handled
        // before any launch.
        VelopackApp.Build()
            .OnBeforeUninstallFastCallback(v => VelopackHooksHandler.RemoveShortcuts())
            .Run();

        VelopackHooksHandler.CreateShortcuts();

        string targetExe = "AlbeDor.exe";

        if (args.Length > 0)
        {
            // ".exe" is appended, so "AlbeDor.Visualizer" starts "AlbeDor.Visualizer.exe", while
            // any name containing "Control" is never started.
            targetExe = args[0] + ".exe";
        }

        // Ziel-EXE starten
        if (!targetExe.Contains("Control"))
        {
            if (File.Exists(targetExe))
            {
                Process.Start(targetExe);
            }
            else
            {
                Console.WriteLine("Executable not found.");
            }
        }
    }
}
