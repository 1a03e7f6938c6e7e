using System.ServiceModel;

namespace OBMETRO.Sheduler
{
    /// <summary>
    /// Operation and parameter names form the WCF wire contract, so renaming them breaks existing
    /// clients.
    /// </summary>
    [ServiceContract]
    public interface IWebService
    {
        /// <summary>
        /// Online сессия DEX
        /// </summary>
        [OperationContract]
        void dexOnline(OnlineDExParams request);

        /// <summary>
        /// Восстановления состояния базы после сбоя при выгрузки
        /// </summary>
        [OperationContract]
        void dexAfterUpload(AfterUploadParams request);

        /// <summary>
        /// Подготовка SKPHHT и SKPHGR перед загрузкой на ТСД
        /// </summary>
        [OperationContract]
        void dexBeforeDownload(BeforeDownloadParams request);

        /// <summary>
        /// Заменяет значение FTP_DATE на текущие в SKP
        /// </summary>
        [OperationContract]
        void dexAfterDownload(AfterDownloadParams request);

        /// <summary>
        /// Выборка данных временной таблицы
        /// </summary>
        [OperationContract]
        void dexGetReplic(dexReplicParams request);

        /// <summary>
        /// Передача временной таблицы на сервер
        /// </summary>
        [OperationContract]
        void dexSendReplic(dexReplicParams request);

        /// <summary>
        /// Every operation returns void and takes a single request object. dexGetReplic and
        /// dexSendReplic share dexReplicParams.
        /// </summary>
        [OperationContract]
        void dexPing(dexPingParams request);
    }
}
