namespace OBMETRO.SharedInterfaces.Specification
{
    /// <summary>
    /// Таблицы доступные для синхронизации без привязки к предметной области
    /// </summary>
    public interface INotObmetroTable
    {
        /// <summary>
        /// Имя таблицы для экспорта
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Описание таблицы для экспорта
        /// </summary>
        string Description { get; set; }
    }

    /// <summary>
    /// Группа объектов, которым для обработки DET, подаётся набор связочных кодов
    /// </summary>
    public interface IGroup
    {
        /// <summary>
        /// Таблицы номенклатуры в связке ТД-ХРО
        /// </summary>
        IObmetroObjects ObmetroObjects { get; } 
        
        /// <summary>
        /// Таблицы не требующие аудита, требующие общей синхронизации в рамках процедуры обработки
        /// </summary>
        IObmetroObjects NotObmetroObjects { get; }

        /// <summary>
        /// Имя группы
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Описание группы
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Нужно доставлять связанные объекты или нет
        /// </summary>
        bool IsDeliver { get; set; }

    }

    /// <summary>
    /// Объекты синхронизации можеть приходить в перечисленных типах
    /// </summary>
    public enum BusinessObjectDET
    {
        /// <summary>
        /// Данные для репликации
        /// </summary>
        Repl,

        /// <summary>
        /// Отдельные списки синхронизации
        /// </summary>
        Sync,

        /// <summary>
        /// Все данные
        /// </summary>
        All,

        /// <summary>
        /// Для мобильной торговли
        /// </summary>
        MT
    }
}
