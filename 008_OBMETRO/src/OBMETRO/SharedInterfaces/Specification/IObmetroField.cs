using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SharedInterfaces.Specification
{
    /// <summary>
    /// Интерфейс описывает экземпляр атрибута в xml
    /// </summary>
    public interface IObmetroField
    {
        /// <summary>
        /// Имя поля
        /// </summary>
        string FieldName { get; set; }
    }
}
