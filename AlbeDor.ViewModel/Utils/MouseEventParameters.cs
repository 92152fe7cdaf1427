using AlbeDor.CommonEntities.Input;
using System.Numerics;

namespace AlbeDor.ViewModel.Utils
{
    /// <summary>
    /// Параметры события ввода мыши
    /// </summary>
    public class MouseEventParameters
    {
        /// <summary>
        /// Тип события ввода
        /// </summary>
        public InputEventType EventType { get; set; }
        /// <summary>
        /// Флаг нажатия кнопки мыши:
        /// true - кнопка нажата
        /// false - кнопку отпустили
        /// </summary>
        public bool Down { get; set; }
        /// <summary>
        /// Позиция курсора мыши в момент события ввода
        /// </summary>
        public Vector2 MousePosition { get; set; }

        /// <summary>
        /// Значение дельты колёсика мыши при вращении
        /// </summary>
        public int Wheel { get; set; }

        /// <summary>
        /// Код нажатой клавиши
        /// </summary>
        public int KeyCode { get; set; }
        /// <summary>
        /// Флаг прокрутки карты
        /// </summary>
        public bool IsLoopBack { get; set; }
    }
}
