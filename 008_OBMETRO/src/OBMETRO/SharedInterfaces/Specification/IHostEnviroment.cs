namespace OBMETRO.SharedInterfaces.Specification
{
    /// <summary>
    /// Интерфейс для взаимодействия сервиса с разными подключаемыми модулями и фасадами
    /// </summary>
    public interface IHostEnviroment
    {
        /// <summary>
        /// Объект заведует сообщениями через ReplicationServices
        /// </summary>
        IPublishSubject publisher { get; }
    }
}
