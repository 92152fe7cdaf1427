/*
 * Entry point that takes a file path and handles it.
 */
namespace AlbeDor.ViewModel.Services;
public interface IFileService
{
    void HandleFile(string filePath);
}
