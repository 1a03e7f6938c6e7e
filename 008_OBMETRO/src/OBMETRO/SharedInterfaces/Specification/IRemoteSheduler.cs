using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SharedInterfaces.Specification
{
    using System; using System.Data; using System.ServiceModel;

    /// <summary>
    /// Интерфейс запуска задач на удаленном планировщике
    /// </summary>
    public interface IRemoteSheduler
    {
        /// <summary>
        /// Получение удаленной задачи
        /// </summary>
        /// <param name="task">Ссылка на задачу</param>
        /// <param name="contextNodeId">Идентификатор филиала создающего удаленную задачу</param>
        /// <param name="settings">Строка с набором настроек для подключения</param>
        /// <returns>В случае неуспешного получения выдается исключение</returns>
        bool GetRemTask(Task task, long contextNodeId, string settings);
    }
}
