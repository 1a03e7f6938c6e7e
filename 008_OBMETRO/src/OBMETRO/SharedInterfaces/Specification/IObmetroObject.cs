using System;
using System.Collections.Generic;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SharedInterfaces.Specification
{
    /// <summary>
    /// Интерфейс описывает экземпляр макета в xml
    /// </summary>
    public interface IObmetroObject
    {
        /// <summary>
        /// Список полей в макете
        /// </summary>
        List<ObmetroField> Fields { get; set; }

        /// <summary>
        /// Таблица в базе данных
        /// </summary>
        string TableName { get; set; }

        /// <summary>
        /// Действие для таблицы
        /// </summary>
        ObmetroObjectAction Action { get; set; }

        /// <summary>
        /// В режиме конфигурации - Замещать или Дополнять,
        ///  в режиме - Режим обработки таблицы - только обработанные или только необработанные
        /// </summary>
        bool Replicated { get; set; }
    }
}
