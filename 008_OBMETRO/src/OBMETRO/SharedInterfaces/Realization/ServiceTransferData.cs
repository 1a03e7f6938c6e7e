using System;
using System.ServiceModel;
using OBMETRO.SharedInterfaces.Specification;
using c = System.ComponentModel;

using OBMETRO.SharedInterfaces.Realization.FilterPlugin;

namespace OBMETRO.SharedInterfaces.Realization
{ 
    /// <summary>
    /// Результат выполнения операции получения удаленной задачи
    /// </summary>
    public enum ObmetroErrorCode
    {
        /// <summary>
        /// Нет ошибок при выполнении операции
        /// </summary>
        NoError = 0,

        /// <summary>
        /// Неопределенная ошибка
        /// </summary>
        UndefinedError = -1,

        /// <summary>
        /// Данные из разных версий БД / Файл с данными создан для другой базы данных
        /// </summary>
        DifferentVersionDB = -2,

        /// <summary>
        /// Ошибка распаковки файла данных
        /// </summary>
        DecompressError = -3,

        /// <summary>
        /// Ошибка в аргументах консоли
        /// </summary>
        ConsoleArgsError = -4,

        /// <summary>
        /// Ошибка при удаленной задаче
        /// </summary>
        RemoteTaskError = -5,


        #region Ошибки в обработке клиента


        /// <summary>
        /// Ошибка, связанная с правами доступа к временному каталогу. Каталог находится в архиве или нет соответствующего права доступа к каталогу.
        /// </summary>
        ErrorRelatedWithAccessRights = -6,


        #endregion Ошибки в обработке клиента

        #region Коды ошибок для фасадов

        /// <summary>
        /// Ошибка инициализации фасада
        /// </summary>
        FacadeInitError = -100,

        /// <summary>
        /// Таймаут ошибка фасада
        /// </summary>
        FacadeTimeOutError = -101,
        
        /// <summary>
        /// Общая ошибка фасада
        /// </summary>
        FacadeGeneralError = -102,
        #endregion

        #region Коды ошибок для экспорта/импорта

        /// <summary>
        /// Ошибка бизнес-логики экспорта или импорта
        /// </summary>
        BusinessLogicGeneralError = -200,

        /// <summary>
        /// Ошибка при получении данных (например, в таблице отсуствуют столбцы)
        /// </summary>
        GetDataError = -201,

        /// <summary>
        /// Ошибка отправки данных
        /// </summary>
        SendDataError = -202,

        /// <summary>
        /// Ошибка при выполнении скриптов
        /// </summary>
        ExecScriptError = -203,

        /// <summary>
        /// Ошибки в параметрах отправки/получения и "Таблицах" РПЛа
        /// </summary>
        ErrorInConfigFiles = -204,

        /// <summary>
        /// Ошибки в Бизнес правилах
        /// </summary>
        ErrorInBusinessRules = -205,

        /// <summary>
        /// Ошибка просходит,если нет данных для отправки/получения
        /// при инкрементном обмене
        /// </summary>
        NoDataError = -206,

        /// <summary>
        /// Атрибут CompanyID не определен
        /// </summary>
        SynchronizationMTCompanyIdIsEmpty = -400,
        #endregion

        /// <summary>
        /// Состояние неизвестно
        /// </summary>
        StateUnknown = -500
    }

    /// <summary>
    /// Делегат обработки события задачи
    /// </summary>
    public delegate void ObmetroEventHandler(object sender, Task task);

    /// <summary>
    /// Режим работы
    /// </summary>
    public enum DEMode
    {
        #region ядро Obmetro
        /// <summary>
        /// The members have no explicit values and are numbered from 0 in order, so inserting or
        /// reordering changes the number of every later member.
        /// </summary>
        None,        // входная точка в Obmetro
        Confirmation,        // входная точка подтверждения
        Synchronization,    // входная точка синхронизации
        ReplicationForSync, // входная точка синхронизации
        #endregion

        #region MobileTrader
        SynchronizationMT,   // входная точка синхронизации для мобильного трейдера
        SynchronizationSTDB, // входная точка синхронизации для мобильного трейдера 2-уровневая - STDB-архитектура
        #endregion

        #region Обмен с ЦО
        ExchangeCO,          // входная точка обмена с ЦО

        #endregion
        // Members below are named by the engine (cyroBex): each is a mode the core asks for by name
        // (config sections, rule DET names) and that no member above stands for.
        Services,
        InitialImport,
        HistoryLazy,
        Destination,
        Basic,
        Transport,
        // Modes named by the sync transport (012) that no member above stands for.
        OnlyNew,
        DirectSytavioDeMode,
        ProductionConfigurationAndRefData
    }

    /// <summary>
    /// Тип обработка подтверждений
    /// </summary>
    public enum ReplicationQueue
    {
        /// <summary>
        /// новая обработка
        /// </summary>
        OutercodesTable,
        
        /// <summary>
        /// старая обработка
        /// </summary>
        QueueTable,

        /// <summary>
        /// первоочередная выгрузка документов (002, автовыгрузка документов дистрибьюторам)
        /// </summary>
        Priority
    }

    /// <summary>
    /// Режим обработки данных при передаче
    /// </summary>
    public enum ActionType : int
    {
        #region Simple
        /// <summary>
        /// Отправка данных
        /// </summary>
        send,
        /// <summary>
        /// Получение данных
        /// </summary>
        get,
        #endregion

        #region Complex
        /// <summary>
        /// Полная синхронизация (send+get)
        /// </summary>
        full_send,
        /// <summary>
        /// Отправка данных и отключение от клиентского объекта
        /// </summary>
        send_end,
        /// <summary>
        /// Полная синрхронизация (отправка+получение) с отключением от клиентского объекта
        /// </summary>
        full_send_end,
        /// <summary>
        /// Отправка данных с отключением от клиентского объекта, если соединение неудачно
        /// </summary>
        send_fail,
        /// <summary>
        /// Только сформировать
        /// </summary>
        make_only
        #endregion
    };

    /// <summary>
    /// Типы протокола FTP
    /// </summary>
    [Flags]
    public enum FTPClient : long
    {
        /// <summary>
        /// Клиент Kellerman
        /// </summary>
        KellermanFTP =  0x01,

        /// <summary>
        /// Клиент EDT
        /// </summary>
        EDTFtpPro = 0x02,

        /// <summary>
        /// Собственный клиент
        /// </summary>
        StFTP = 0x03
    };

    /// <summary>
    /// Режим подключения к FTP-серверу
    /// </summary>
    public enum FTPConnectMode : long
    {
        /// <summary>
        /// Активный режим. Сервер сам открывает порт
        /// </summary>
        ACTIVE = 0x0398,

        /// <summary>
        /// Пассивный режим. Клиент сам открывает порт
        /// </summary>
        PASV = 0x0399
    };

    /// <summary>
    /// Безопасный протокол передачи
    /// </summary>
    public enum SecurityMechanism : long
    {
        /// <summary>
        /// Используется безопасный протокол TLS
        /// </summary>
        TLS = 0x039B,

        /// <summary>
        /// Используется безопасный протокол SSL
        /// </summary>
        SSL = 0x039A
    }

    /// <summary>
    /// Тип прокси-сервера
    /// </summary>
    public enum ProxyType : long
    {
        /// <summary>
        /// Использовать системные настройки
        /// </summary>
        UseSettingsLocalOS = 0x03A0,

        /// <summary>
        /// Socks4
        /// </summary>
        Socks4 = 0x03A1,

        /// <summary>
        /// Socks5
        /// </summary>
        Socks5 = 0x03A2,

        /// <summary>
        /// HTTP
        /// </summary>
        HTTP = 0x03A3
    }

    /// <summary>
    /// Подтверждение сертификата сервера
    /// </summary>
    public enum SecureFTPServerValidationType : long
    {
        /// <summary>
        /// Для данной сессии отключена серверная проверка
        /// </summary>
        None = 0x03A4,

        /// <summary>
        /// Стандартная проверка срртификата сервера со стороны клиента, без обратных вызовов.
        /// </summary>
        Automatic = 0x03A5,

        /// <summary>
        /// Стандартная проверка сертификата сервера, но игнорирование ошибки, связанной с именем сервера. 
        /// </summary>
        AutomaticNoNameCheck = 0x03A6,

        /// <summary>
        ///  Проверка на стороне клиента серверного сертификата с помощью события SecurePublicKey, которое передает сертификат сервера клиентой.
        /// </summary>
        Callback = 0x03A7
    }

    /// <summary>
    /// Перечень возможных переключений настроек
    /// </summary>
    public enum SettingsAction
    {
        /// <summary>
        /// Использовать на вкладке настройки
        /// </summary>
        UseSettings,
        /// <summary>
        /// Ничего не делать
        /// </summary>
        DoNothing,
        /// <summary>
        /// Обнулить значения
        /// </summary>
        ClearSettings
    }

    /// <summary>
    /// Направление передачи данных через SQLite
    /// </summary>
    public enum SqliteTransferMode
    {
        /// <summary>
        /// Не задано
        /// </summary>
        None = 0,
        /// <summary>
        /// Из учетной системы в локальное хранилище
        /// </summary>
        AccountSystem_To_LocalStorage = 1,
        /// <summary>
        /// Из локального хранилища на клиент МТ3
        /// </summary>
        LocalStorage_To_Mt3Client = 2,
        /// <summary>
        /// Из Chicago на клиент МТ3
        /// </summary>
        Chicago_To_Mt3Client = 3,
        /// <summary>
        /// Из МТ2 на клиент МТ3
        /// </summary>
        Mt2_To_Mt3Client = 4,
        /// <summary>
        /// С клиента МТ3 в учетную систему
        /// </summary>
        Mt3Client_To_AccountSystem = 5,
        /// <summary>
        /// С флеш-накопителя МТ3 в учетную систему
        /// </summary>
        Mt3FlashDrive_To_AccountSystem = 6,
        /// <summary>
        /// С клиента МТ3 в Chicago
        /// </summary>
        Mt3Client_To_Chicago = 7,
        /// <summary>
        /// С клиента МТ3 в МТ2
        /// </summary>
        Mt3Client_To_Mt2 = 8
    }

    /// <summary>
    /// Состояние задачи позе завершения
    /// </summary>
    public enum PerformanceStatus
    {
        /// <summary>
        /// Задача выполняется в данный момент
        /// </summary>
        Start,
        /// <summary>
        /// Задача выполнена
        /// </summary>
        Finish
    }

    /// <summary>
    /// Интервал повторения задачи
    /// </summary>
    public enum Periodicity
    {
        /// <summary>
        /// Только один раз
        /// </summary>
        once,
        /// <summary>
        /// Раз в минуту
        /// </summary>
        minutely,
        /// <summary>
        /// Раз в час
        /// </summary>
        hourly,
        /// <summary>
        /// Раз в день
        /// </summary>
        daily,
        /// <summary>
        /// Раз в месяц
        /// </summary>
        monthly,
        /// <summary>
        /// Никогда
        /// </summary>
        never
    }
    
    /// <summary>
    /// Версия протокола синхронизации
    /// </summary>
    public enum SyncProtocolVersion
    {
        /// <summary>
        /// версия 1.2.1 записывается в таблицы Document*
        /// </summary>
        Version_1_2_1 = 0,
        
        /// <summary>
        /// версия 3.0.1 записывается в таблицу Document
        /// </summary>
        Version_3_0_1 = 1,
        /// <summary>
        /// версия 2.2
        /// </summary>
        Version_2_2 = 2
    }

    /// <summary>
    /// Версия решения Торговый Менеджмент
    /// </summary>
    public enum TradeManagementVersion
    {
        /// <summary>
        /// Торговый менеджмент v11
        /// </summary>
        V_11 = 0,
        /// <summary>
        /// Торговый менеджмент v10.3
        /// </summary>
        V_10_3 = 1
    }
    
    /// <summary>
    /// версия прикладного решения
    /// </summary>
    public enum AccountSystemVersion
    {
        /// <summary>
        /// версия 8.2 прикладного решения,  совместимо с 8.1
        /// </summary>
        V_8_2 = 0,
        /// <summary>
        /// версия 8.1 прикладного решения
        /// </summary>
        V_8_1 = 1,
        /// <summary>
        /// версия 7.7 прикладного решения
        /// </summary>
        V_7_7 = 2,
        /// <summary>
        /// Версия не определена
        /// </summary>
        Undefined = 3
    }

    /// <summary>
    /// Уровень сообщения в логгере
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// отладочное сообщение
        /// </summary>
        Debug = 0,
        /// <summary>
        /// информативное, рядовое
        /// </summary>
        Info = 1,
        /// <summary>
        /// предупреждение
        /// </summary>
        Warn = 2,
        /// <summary>
        /// ошибка
        /// </summary>
        Error = 3,

        /// <summary>
        /// Value 4, directly after Error.
        /// </summary>
        Replica = 4,

        /// <summary>
        /// Value 5.
        /// </summary>
        CheckReplica = 5
    }

    /// <summary>
    /// Делегат обработки информационных сообщений
    /// </summary>
    /// <param name="subjState">Модель вызова публикатора</param>
    public delegate void LogDelegate(ISubjectState subjState);

    /// <summary>
    /// Формат данных для отправки
    /// </summary>
    public enum SyncDataFormat
    {
        /// <summary>
        /// Формат XML
        /// </summary>
        XML,
        /// <summary>
        /// Формат TXT
        /// </summary>
        TXT
    }

    /// <summary>
    /// Формат формирования имени файла рассылки
    /// </summary>
    public enum FileNameFormat
    {
        /// <summary>
        /// Имя_фасада + Имя_отправителя + Для_чего_рассылка.формат
        /// </summary>
        SenderNumDirection,
        /// <summary>
        /// Имя_фасада + Имя_отправителя + Имя_получателя + Для_чего_рассылка.формат
        /// </summary>
        SenderReceiverNum
    }

    /// <summary>
    /// Кодировка для формируемых файлов
    /// </summary>
    public enum SyncEncoding
    {
        /// <summary>
        /// Системная кодировка по умолчанию
        /// </summary>
        Default,
        /// <summary>
        /// UTF8 - кодировка
        /// </summary>
        UTF8,
        /// <summary>
        /// UTF16 - кодировка
        /// </summary>
        UTF16,
        /// <summary>
        /// UTF32 - кодировка
        /// </summary>
        UTF32
    }

    /// <summary>
    /// Способ получение данных (в виде файла либо в ответ на сервисе)
    /// </summary>
    public enum SyncMode
    {
        /// <summary>
        /// Подтверждение (в виде файла либо в виде сервиса)
        /// </summary>
        Confirmation,
        /// <summary>
        /// Данные (в виде файла либо в виде сервиса)
        /// </summary>
        Data,
        /// <summary>
        /// Данные схемы (сторона приема, если данные в виде файлов)
        /// </summary>
        Schema
    }

    /// <summary>
    /// Режим передачи данных
    /// </summary>
    public enum MSSQLTransportMode
    {
        /// <summary>
        /// Передача изменений
        /// </summary>
        GetData,
        /// <summary>
        /// Передача всех данных
        /// </summary>
        GetFullData
    }

    /// <summary>
    /// Выборка данных
    /// </summary>
    public enum SyncDeltaData
    {
        /// <summary>
        /// Все данные (как первоначальный обмен)
        /// </summary>
        All = 0,
        /// <summary>
        /// Только инкрементные
        /// </summary>
        Delta = 1,
        /// <summary>
        /// Данные закрытого периода
        /// </summary>
        ClosedPeriod = 3,
        /// <summary>
        /// Новые записи с момента последней синхронизации, если это инкрементный обмен либо все записи, если первоначальный
        /// </summary>
        New = 4,
        /// <summary>
        /// Данных для синхронизации нет
        /// </summary>
        NoSyncData = 2
    }

    /// <summary>
    /// Разделитель целой и дробной части числа
    /// </summary>
    [c::TypeConverter(typeof(DecimalSeparatorConverter))]
    public enum DecimalSeparator
    {
        /// <summary>
        /// Использовать запятую
        /// </summary>
        Comma,
        /// <summary>
        /// Использовать точку
        /// </summary>
        Point
    }

    /// <summary>
    /// Формат дат в текстовом файле
    /// </summary>
    public enum SyncDateFormat
    {
        /// <summary>
        /// День, месяц, год
        /// </summary>
        ddMMyyyy,
        /// <summary>
        /// Месяц, день, год
        /// </summary>
        MMddyyyy,
        /// <summary>
        /// Год, месяц, день
        /// </summary>
        yyyyMMdd,
        /// <summary>
        /// Год, день, месяц
        /// </summary>
        yyyyddMM
    }

    /// <summary>
    /// Способ формирования пакетов для экспорта
    /// </summary>
    public enum SyncOutputMode
    {
        /// <summary>
        /// По связочным кодам
        /// </summary>
        OuterCode,
        /// <summary>
        /// По диапазону дат
        /// </summary>
        DateInterval,
        /// <summary>
        /// Квитанции выгружает транспорт
        /// </summary>
        TransportMode
    }

    /// <summary>
    /// Логический тип для именно документов
    /// </summary>
    public enum SyncExportFilterDocTypes
    {
        /// <summary>
        /// Все данные
        /// </summary>
        All,
        /// <summary>
        /// Только композит
        /// </summary>
        idComposit
    }

    /// <summary>
    /// Логический тип для сеттинга параметра "Архивные прейскуранты" в MobileTrader
    /// Он связан с атрибутом Archive
    /// </summary>
    [c::TypeConverter(typeof(ArchiveCommandConverter))]
    public enum ArchiveCommand
    {
        /// <summary>
        /// Состояние когда ничего не делать (Archive и Delete при этом не используються)
        /// </summary>
        None=0,

        /// <summary>
        /// Удалять только старые архивные прейскуранты  (0)
        /// </summary>
        Delete=1,

        /// <summary>
        /// Удалять только старые архивы и архивировать текущие прейскуранты (1)
        /// </summary>
        Archive=2
    }

    /// <summary>
    /// Типы событий в интегрируемом решении
    /// </summary>
    public enum AuditEventType
    {
        /// <summary>
        /// Выгрузка данных из ЦО для мобильного торгового 1-го пакета
        /// </summary>
        Audit_Type_DC_to_Distributor = 0,

        /// <summary>
        /// Выгрузка данных из мобильного торгового для ЦО 1-го пакета
        /// </summary>
        Audit_Type_Distributor_to_DC,

        /// <summary>
        /// Выгрузка данных из Chicago для ERP
        /// </summary>
        Audit_Type_Chicago_to_ERP,

        /// <summary>
        /// выгрузка данных из ERP для Chicago
        /// </summary>
        Audit_Type_ERP_to_Chicago,

        /// <summary>
        /// Выгрузка данных  из Chicago для  МТ Ручная
        /// </summary>
        Audit_Type_Chicago_to_MT_Manual,

        /// <summary>
        /// Выгрузка данных из Chicago  для МТ Авто
        /// </summary>
        Audit_Type_Chicago_to_MT_Auto,

        /// <summary>
        /// Выгрузка данных из МТ для Chicago –онлайн прием
        /// </summary>
        Audit_Type_MT_to_Chicago_Online_Res,

        /// <summary>
        /// интеграция через папочки
        /// </summary>
        Audit_Type_Monitoring_ExchangeFolder,

        /// <summary>
        /// прием/отправка Хроника<->ERP через RemoteAPP
        /// </summary>
        Audit_Type_Chicago_to_ERP_remoteApp,

        /// <summary>
        /// ручной запуск watcher приема ERP->Хроника
        /// </summary>
        Audit_Type_ERP_to_Chicago_Obmetro_GUI,

        /// <summary>
        /// консольный запуск (из бат-файла) watcher приема ERP->Хроника
        /// </summary>
        Audit_Type_ERP_to_Chicago_Obmetro_client,

        /// <summary>
        /// ручной запуск scheduler приема ERP->Хроника
        /// </summary>
        Audit_Type_ERP_to_Chicago_Obmetro_Sheduler,

        /// <summary>
        /// ручной запуск watcher отправки Хроника->ERP
        /// </summary>
        AuditType_Chicago_to_ERP_Client,

        /// <summary>
        /// ручной запуск scheduler отправки Хроника->ERP
        /// </summary>
        Audit_Type_Chicago_to_ERP_Sheduler,

        /// <summary>
        /// автозапуск scheduler отправки Хроника->ERP из-под GUI Хроники
        /// </summary>
        Audit_Type_Chicago_to_ERP_GUI,

        /// <summary>
        /// ручной запуск watcher отправки из рпл-кабинета из ТД в  ХРО через RemoteAPP и получение квитирования из ХРО в ТД через RemoteAPP
        /// </summary>
        Audit_Type_ERP_to_Chicago_remoteApp,

        /// <summary>
        /// ручной запуск watcher отправки Хроника->ТД (обе квитанции)
        /// </summary>
        Audit_Type_ERP_to_Chicago_AccountingSystem,

        /// <summary>
        /// автозапуск отправки Хроника->ТД по расписанию watcher-ом
        /// </summary>
        Audit_Type_Chicago_to_ERP_AccountingSystem,

        /// <summary>
        /// прием в базу Хроники
        /// </summary>
        Audit_Type_MT3_Insert_to_ChicagoDB,

        /// <summary>
        /// подбор данных из Хроники
        /// </summary>
        Audit_Type_MT3_Select_from_ChicagoDB,

        /// <summary>
        /// подготовка данных к передаче из ХРоники
        /// </summary>
        Audit_Type_MT3_ProcessingData_from_ChicagoDB,

        /// <summary>
        /// все подтверждения  для ТП в МТ3 из ХРО и Rro в ХРО
        /// </summary>
        Audit_Type_MT3_Send,
        /// <summary>
        /// получение подтверждений
        /// </summary>
        Audit_Type_Get_Confirmations,

        /// <summary>
        /// отправка подтверждений
        /// </summary>
        Audit_Type_Send_Confirmations,

        /// <summary>
        /// обычное событие
        /// </summary>
        Normal
    }

    /// <summary>
    /// Структура каталогов на FTP-сервере
    /// </summary>
    public enum FTPCatalogStruct
    {
        /// <summary>
        /// Подкаталоги сначала по контексту
        /// </summary>
        ContextNodeFirst = 1,

        /// <summary>
        /// Вверх/вниз в первую очередь
        /// </summary>
        UpDownDirFirst = 2
    }
    /// <summary>
    /// Тип значения атрибута
    /// </summary>
    public enum Attrs_ValueType
    {
        /// <summary>
        /// Список с одиночным выбором
        /// </summary>
        SingleList = 0xC03,

        /// <summary>
        /// Список со множественным выбором
        /// </summary>
        MultiList = 0xC04
    }
    /// <summary>
    /// Причина аудита
    /// </summary>
    public enum AuditReason
    {
        /// <summary>
        /// обмена не было
        /// </summary>
        Audit_Reason_Null = 60,

        /// <summary>
        /// Нет связи
        /// </summary>
        Audit_Reason_NoConnect = 61,

        /// <summary>
        /// Сбой системы
        /// </summary>
        Audit_Reason_SystemFail = 62,

        /// <summary>
        /// Ошибка
        /// </summary>
        Audit_Reason_Error = 161,

        /// <summary>
        /// Нет данных в файлах выгрузки
        /// </summary>
        Audit_Reason_NotDataForImport = 2201,

        /// <summary>
        /// нет данных для объекта
        /// </summary>
        Audit_Reason_NoDataForObject = 2202,
        /// <summary>
        /// Без ошибок
        /// </summary>
        Audit_Reason_Success = 63,
        /// <summary>
        /// синхронизация по времени
        /// </summary>
        TimeSync
    }

    /// <summary>
    /// Состояние для аудита
    /// </summary>
    public enum AuditState : long
    {
        /// <summary>
        /// передача по FTP
        /// </summary>
        Audit_State_FTP = 20140429255301,

        /// <summary>
        /// выполнение обмена
        /// </summary>
        Audit_State_Progress = 0x0035,

        /// <summary>
        /// нштатный отказ
        /// </summary>
        Audit_State_Fail = 0x0036,

        /// <summary>
        /// успешное завершение обмена
        /// </summary>
        Audit_State_Success = 0x0037,

        /// <summary>
        /// изменение записи аудита
        /// </summary>
        Modify
    }

    /// <summary>
    /// Тип хранения значений для полей разделённых вертикальной чертой
    /// </summary>
    public enum ColumnTXTSeparator
    {
        /// <summary>
        /// Implicit values 0 to 3 in declaration order.
        /// </summary>
        PointComma,

        PointCommaSplash,

        FixedLength,

        DoubleAt
    };
}
