using System;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SharedInterfaces.Specification
{
    /// <summary>
    /// Интерфейс описывает экземпляр записи в xml
    /// </summary>
    public interface IObmetroLog
    {
        /// <summary>
        /// Действие
        /// </summary>
        string Action { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        long ID { get; set; }

        /// <summary>
        /// Declared read-write, so implementers must provide both a getter and a setter.
        /// </summary>
        long ObmetroLastID { get; set; }

        bool NewNode { get; set; }
    }
}
