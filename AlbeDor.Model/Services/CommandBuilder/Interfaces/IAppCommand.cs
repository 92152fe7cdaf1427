namespace AlbeDor.Model.Services.CommandBuilder.Interfaces
{
    /// <summary>
    /// Contract for an undoable editing step: Execute applies the change, Undo reverses it, and
    /// IsCorrect defaults to true unless a command overrides it.
    /// </summary>
    public interface IAppCommand
    {
        bool CommandChangesProject { get; }
        string DisplayName { get; set; }
        /// <summary>
        /// Метод описывает исполнение команды
        /// </summary>
        void Execute();

        /// <summary>
        /// Метод описывает отмену выполнения команды
        /// </summary>
        void Undo();

        /// <summary>
        /// Команда корректна
        /// </summary>
        bool IsCorrect { get => true; }
    }
}
