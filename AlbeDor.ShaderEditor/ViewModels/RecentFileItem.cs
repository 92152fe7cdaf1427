/*
 * Immutable entry naming a recently used file with its path and timestamp.
 */
namespace AlbeDor.ShaderEditor.ViewModels;

public record RecentFileItem(string Name, string Filename, DateTime Timestamp);
