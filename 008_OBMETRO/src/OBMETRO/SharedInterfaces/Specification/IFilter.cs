namespace OBMETRO.SharedInterfaces.Specification
{
    /// <summary>
    /// Тип фильтра
    /// </summary>
    public enum FilterType
    {
        /// <summary>
        /// Шаблон
        /// </summary>
        Template = 1,

        /// <summary>
        /// Операция
        /// </summary>
        Operation = 2
    }

    /// <summary>
    /// Интерфейс фильтра
    /// </summary>
    public interface IFilter
    {
        /// <summary>
        /// Тип фильтра
        /// </summary>
        FilterType Type { get; set; }

        /// <summary>
        /// Значение фильтра
        /// </summary>
        string Value { get; set; }
    }
}
