/*
 * File handler. CanLoad checks an extension, and LoadFile takes a path.
 */
namespace AlbeDor.ViewModel.Services;

public interface IFileLoader
{
    bool CanLoad(string fileExtension);
    void LoadFile(string filePath);
}
