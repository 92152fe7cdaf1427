using AlbeDor.ViewModel.Base;
using System;

namespace AlbeDor.ViewModel.Utils
{
    /// <summary>
    /// Определяет кнопку панели в "Парметры" с действием: ActionType - кнопку, Action - действие
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ButtonsPanelItem<T> where T : Enum
    {
        public T ActionType { get; set; }
        public RelayCommand Action { get; set; }
    }
}
