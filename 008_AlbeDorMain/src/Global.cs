using AlbeDor.Model;

namespace AlbeDor.Main;

/// <summary>
/// Process-wide holder for the parsed command line; set once in App.OnStartup before the
/// bootstrapper runs.
/// </summary>
public static class Global
{
    public static CommandParameters CommandParameters { get; set; }
}
