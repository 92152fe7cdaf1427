namespace AlbeDor.Model.Services.Updating;

/// <summary>
/// Updating runs in three steps: CheckForUpdates, DownloadUpdates, then InstallUpdates.
/// InstallUpdates restarts the application, so save work first. HasUpdatesChanged reports changes
/// to HasUpdates.
/// </summary>
public interface IUpdatingService
{
    /// <summary>
    /// Проверяет наличие обновлений. Если есть, то скачивает.
    /// Если обновление состоялось в процессе, то вернет true.
    /// </summary>
    /// <returns></returns>
    Task<bool> CheckForUpdates();

    /// <summary>
    /// Скачивает обновление.
    /// </summary>
    /// <param name="progress"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<bool> DownloadUpdates(Action<int> progress = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Перезапускает приложение и устанавливает обновление.
    /// </summary>
    void InstallUpdates(string[] args);

    /// <summary>
    /// Определяет наличие доступных обновлений.
    /// </summary>
    bool HasUpdates { get; }

    /// <summary>
    /// Версия приложения, на которое есть обновления.
    /// </summary>
    string AvailableVersion { get; }

    /// <summary>
    /// Сигнализирует о наличии доступных обновлений.
    /// </summary>
    event EventHandler<bool> HasUpdatesChanged;
}
