namespace OBMETRO.SharedInterfaces.Specification
{
    /// <summary>
    /// Интерфейс обработки сообщения
    /// </summary>
    public interface IObserver
    {
        /// <summary>
        /// Сигнал о наличии сообщения
        /// </summary>
        void Update();
    }
}
