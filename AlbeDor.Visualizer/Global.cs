/*
 * Holds the parsed command-line parameters for the whole visualizer process.
 */
using AlbeDor.Model;

namespace AlbeDor.Visualizer;

public static class Global
{
    public static CommandParameters CommandParameters { get; set; }
}
