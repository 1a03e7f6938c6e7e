namespace OBMETRO.SyncTransport.Realization
{
    using System.Data;
    using OBMETRO.SharedInterfaces.Realization;
    using System;

    /// <summary>
    /// Запись подтверждений.
    /// </summary>
    public abstract class ConformationWriter
    {
        /// <summary>
        /// Транспорт.
        /// </summary>
        protected SyncTransport _transport;
        /// <summary>
        /// Created on first use and then reused by every later write from this writer.
        /// </summary>
        private DataProcessingContext _processingContext;

        public ConformationWriter(SyncTransport transport)
        {
            _transport = transport;
        }

        /// <summary>
        /// Закрывает файл подтверждения
        /// </summary>
        /// <returns>Возвращает true</returns>
        public abstract bool CloseFile();

        /// <summary>
        /// Обрабатывает набор данных подтверждений перед записью.
        /// </summary>
        /// <param name="dataSet">Набор данных.</param>
        /// <returns>Возвращает true, если обработка прошла успешно</returns>
        public virtual bool WriteConformation(DataSet dataSet)
        {
            try
            {
                if (_processingContext == null)
                    _processingContext = new DataProcessingContext(_transport);
                // Init runs on every write, keyed by the set's DataSetName, so each call picks the
                // configuration of the set being written.
                _processingContext.Init(dataSet.DataSetName);
                // The processed result goes only to the local parameter; callers keep their own
                // reference to the set they passed in.
                dataSet = (DataSet)_processingContext.ProcessingToXml(dataSet);
                return true;
            }
            catch (System.Exception e)
            {
                _transport.Log(LogLevel.Error,
             ResourcesManager.Instance().GetMember("solriTor", "ConformationsProcessingError"), e);
                // False tells derived writers to skip output for this set.
                return false;
            }
        }

        /// <summary>
        /// Инициализация класса записи подтверждений.
        /// </summary>
        /// <param name="XmlFile">Имя файла подтверждения. </param>
        public abstract void Init(string XmlFile);

    }
}
