using System;


namespace OBMETRO.SharedInterfaces.Specification
{
    /// <summary>
    /// Интерфейс плагинов к Obmetro (фасады и экспортеры для обработки)
    /// </summary>
    public interface IPlugin
    {
        #region Параметры конфигурации Plug-In

        /// <summary>
        /// Конфигурирование плагина
        /// </summary> 
        object Configure(object owner);
        #endregion

        #region Инициализация Plug-In
        /// <summary>
        /// Инициализация исполнительной среды Plug-In
        /// </summary>
        /// <param name="host">Ссылка на ReplicationServices исполнительную среду для взаимодействия Plug-In
        /// и клиентского приложения</param>
        void Init(IHostEnviroment host);
      
        #endregion
   
        /// <summary>
        /// Имя фасада/плагина
        /// </summary>
        string Name { get; }
        
        /// <summary>
        /// Тип плагина
        /// </summary>
        string Type { get; }
        
        /// <summary>
        /// Завершение работы Plug-In 
        /// </summary>
        void UnLoad();

        /// <summary>
        /// Версия плагина
        /// </summary>
        object Version { get; }

    }

}
