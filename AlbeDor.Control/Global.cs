/*
 * Holds command-line parameters parsed at startup for application-wide reading.
 */
using AlbeDor.Model;

namespace AlbeDor.Control;

public static class Global
{
    public static CommandParameters CommandParameters { get; set; }
}
