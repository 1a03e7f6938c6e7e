namespace OBMETRO.SharedInterfaces.Specification
{
    /// <summary>
    /// Интерфейс публикации сообщения
    /// </summary>
    public interface IPublishSubject
    {
        /// <summary>
        /// Подключить обработку сообщения
        /// </summary>
        /// <param name="observer"></param>
        void Attach(IObserver observer);

        /// <summary>
        /// Отключить обработку сообщения
        /// </summary>
        /// <param name="observer"></param>
        void Detach(IObserver observer);

        /// <summary>
        /// Текущее сообщение
        /// </summary>
        /// <returns>Сообщение</returns>
        ISubjectState GetState();
        
        /// <summary>
        /// Изменить сообщение
        /// </summary>
        /// <param name="state">Новое сообщение</param>
        void SetState(ISubjectState state);

        /// <summary>
        /// Результат выполнения задачи публикатора
        /// </summary>
        /// <param name="state">состояние</param>
        /// <returns></returns>
        object GetResult(ISubjectState state);

        /// <summary>
        /// Сообщение серверу для отправки результата операции клиенту
        /// </summary>
        /// <param name="result">результат операции</param>
        void ResponseMessage(object result);

        /// <summary>
        /// Сообщение серверу для отправки результата операции клиенту и удаление из очереди.
        /// </summary>
        /// <param name="result">результат операции</param>
        /// <param name="needDelKey">ключ удаления</param>
        void ResponseMessage(object result, string needDelKey);

        /// <summary>
        /// Сборка, отправка сообщения серверу от клиента.
        /// </summary>
        /// <param name="state">сообщение</param>
        void ToNotify(ISubjectState state);
    }
}
