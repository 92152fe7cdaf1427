namespace Talneto.ControlX.Entities.Devices.Enums
{
    /// <summary>
    /// Стадия подключения адаптера
    /// </summary>
    public enum ConnectionStatus
    {
        /// <summary>
        /// Адаптер полностью отключен
        /// </summary>
        WAIT_RECONECT = 0,
        
        /// <summary>
        /// Устройство нашлось в сети
        /// </summary>
        DEVICE_FIND = 1,

        /// <summary>
        /// Инициализация адаптера
        /// </summary>
        INIT_ADAPTER = 2,

        /// <summary>
        /// Адаптер подключен и готов к передачи данных
        /// </summary>
        CONNECTED = 3
    }
}
