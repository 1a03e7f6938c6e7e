namespace OBMETRO.Sheduler
{
    /// <summary>
    /// Kind of a request of a mobile terminal, as MTRequests registers it per route.
    /// </summary>
    public enum ExchangeType
    {
        /// <summary>
        /// Обмен изменениями (dexOnline)
        /// </summary>
        Difference,
        /// <summary>
        /// Полная выгрузка на МТ (dexBeforeDownload)
        /// </summary>
        FullDownload,
        /// <summary>
        /// Завершение полной выгрузки (dexAfterDownload)
        /// </summary>
        FullDownloadComplete,
        /// <summary>
        /// Восстановление после выгрузки с МТ 2.0 (dexAfterUpload)
        /// </summary>
        ServiceUpload
    }
}
