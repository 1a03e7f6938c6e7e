namespace UI.Controls
{
    /// <summary>Для передачи структура параметров FTP.</summary>
    public struct FtpSettings
    {
        /// <summary>Сервер</summary>
        public string Server { get; set; }
        /// <summary>Порт</summary>
        public int Port { get; set; }
        /// <summary>Порт range</summary>
        public int HigtPort { get; set; }
        /// <summary>Порт range</summary>
        public int LowPort { get; set; }
        /// <summary>Пользователь</summary>
        public string User { get; set; }
        /// <summary>Пароль</summary>
        public string Password { get; set; }
        /// <summary>Пароль для шифрования</summary>
        public string ArchivePassword { get; set; }        
        /// <summary>Тайм-аут</summary>
        public int Timeout { get; set; }        
        /// <summary>
        /// Исходящая директория. Если параметр задан, то определяется контекст репликации по имени папки и программа перемещает файлы в папку для отправки
        /// в зависимости от контекста. Если параметр не задан то никаких действий не предпринимается с файлами при отправке.
        /// </summary>
        public string UpDir { get; set; }        
        /// <summary>
        /// Входящая директория. Если задается, то сначала происходит переход в папку, и 
        /// определяется контекст репликации по имени папки, а уже после этого определяется список файлов. Если параметр не задан то перехода в папку не происходит и контекст не определяется.
        /// </summary>
        public string DownDir { get; set; } 
        /// <summary>Использовать FTPS</summary>
        public bool UseFTPS { get; set; }
        /// <summary>Использовать неявное FTPS соединение</summary>
        public bool IsImplicitFTPS { get; set; }
        /// <summary>Использовать сертефикат клиента (только для тестов)</summary>
        public bool UseClientValid { get; set; }

        #region Опыты с сервером.
        /// <summary>Перепосылать через интервал после посылки, даже если сервер сообщил, что принял. - мкс</summary>
        public int reSendPeriod { get; set; }
        /// <summary>Интервал проверки готовности к отправке в ТоргИК/УНФ30, мксек</summary>        
        public int SleepTime { get; set; }
        /// <summary>Таймер на сохранения исходящего в PKExchange в сек</summary>
        public int ObmetroInSavePeriod { get; set; }
        /// <summary>Формат имени файла</summary>
        public OBMETRO.SharedInterfaces.Realization.FileNameFormat FileNameFormat { get; set; }

        /// <summary>Не делать долгую отправку файла</summary>
        public bool LazySend { get; set; }
        /// <summary>Получать новые входящие репликации в ТоргИК/УНФ30</summary>
        public bool ReceiveObmetroNew { get; set; }
        /// <summary>Получать конфигурационые файлы ТоргИК/УНФ30</summary>
        public bool ReceiveConfigFiles { get; set; }
        /// <summary>Отслеживать, чтоб данные не затирались в ТоргИК/УНФ30</summary>
        public bool SaveLocalFile { get; set; }
        
        #endregion


        /// <summary>FTP клиент</summary>
        public OBMETRO.SharedInterfaces.Realization.FTPClient FtpClient { get; set; }
        /// <summary>Пароль приватного ключа</summary>
        public string PasswordPK { get; set; }
        /// <summary>Логин прокси сервера</summary>
        public string ProxyUser { get; set; }
        /// <summary>Пароль прокси сервера</summary>
        public string ProxyPassword { get; set; }
        /// <summary>Порт прокси сервера</summary>
        public int ProxyPort { get; set; }
        /// <summary>Адрес прокси сервера</summary>
        public string ProxyServer { get; set; }
        /// <summary>Количество попыток подключения и отправки файла</summary>
        public int CountAttempts { get; set; }
        /// <summary> Период хранения файлов</summary>        
        public int RetentionPeriod { get; set; }
        /// <summary>Структура репликации</summary>
        public OBMETRO.SharedInterfaces.Realization.FTPCatalogStruct FTPCatalogStruct { get; set; }
        /// <summary>Тип соединения</summary>
        public OBMETRO.SharedInterfaces.Realization.FTPConnectMode ConnectMode { get; set; }
        /// <summary>Периодичность запроса входящих файлов</summary>
        public int KeepAlivePeriodSec { get; set; }
        /// <summary>KeepAlive В ПРОСТОЕ</summary>
        public bool KeepAliveIdle { get; set; }
        /// <summary>KeepAlive ВО ВРЕМЯ ПЕРЕДАЧИ</summary>
        public bool KeepAliveTransfer { get; set; }
        /// <summary>Использовать каталог контекста репликации</summary>
        public bool UseReplicationContextDir { get; set; }
    }
}
