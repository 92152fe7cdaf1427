using System.ComponentModel;

namespace Talneto.LocalizationService.Core.Interfaces
{
    /// <summary>
    /// Strings of the current language by key; switching the language raises a change of the
    /// indexer, so bindings to "[key]" read the new text.
    /// </summary>
    public interface ILocalizer : INotifyPropertyChanged
    {
        string this[string key] { get; }

        void SwitchLanguage(string language);
    }
}
