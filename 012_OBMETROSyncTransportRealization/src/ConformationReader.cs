using System.Data;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
    /// <summary>
    /// Base for readers of an exchange confirmation receipt. Init opens the receipt XML,
    /// GetConformation returns its data as a DataSet, and CloseFile releases the file.
    /// </summary>
    public abstract class ConformationReader
    {
        public ConformationReader(SyncTransport transport)
        {
            _transport = transport;
        }

        /// <summary>
        /// Предоставляет DataSet, с обработанной квитанцией
        /// </summary>
        /// <param name="obj">Объект с которым синхронизируемся</param>
        /// <returns>данные</returns>
        public abstract DataSet GetConformation(object obj);

        /// <summary>
        /// Инициализация данных
        /// </summary>
        /// <param name="XmlFile">Файл xml с квитанцией</param>
        public abstract void Init(string XmlFile);

        /// <summary>
        /// Закрывает файл с квитанцией
        /// </summary>
        /// <returns></returns>
        public abstract bool CloseFile();
      
        /// <summary>
        /// Set once by the constructor and then available to derived readers.
        /// </summary>
        protected SyncTransport _transport;
    }
}
