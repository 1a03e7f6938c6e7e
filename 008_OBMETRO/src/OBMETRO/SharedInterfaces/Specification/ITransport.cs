namespace OBMETRO.SharedInterfaces.Specification
{
    /// <summary>
    /// Интерфейс транспортного объекта. Предоставляет методы приема и передачи данных
    /// </summary>
    public interface ITransport
    {
        /// <summary>
        /// Получение данных, автономная запись в канал входящих сообщений
        /// </summary>
        /// <param name="objects">Объект для взаимодействия с канлом входящих сообщений</param>
        /// <returns>Объект полученных данных</returns>
        object GetData(object objects);

        /// <summary>
        /// Отправка данных
        /// </summary>
        /// <param name="buffer">Объект отправляемых данных</param>
        /// <returns>true, если данные отправлены успешно, иначе false</returns>
        bool SendData(object buffer);
    }
}
