namespace OBMETRO.SharedInterfaces.Specification
{
    /// <summary>
    /// Интерфейс плагинов для преобразования данных из одной системы в другую (сервисы бизнес-логики)
    /// </summary>
    public interface IMappingPlugin
    {
        
        /// <summary>
        /// Сортировка данных
        /// </summary>
        /// <param name="Data">Данные</param>
        /// <param name="Rules">Правило сортировки</param>
        /// <param name="MapMode">Тип сортировки</param>
        /// <returns>возвращаются отсортированные данные</returns>
        object SortData(object Data, object Rules, MappingMode MapMode);
        
        /// <summary>
        /// Преобразование данных
        /// </summary>
        /// <param name="Data">Базовые данные</param>
        /// <param name="MapMode">Режим преобразования</param>
        /// <returns>Возвращаются преобразованные данные</returns>
        object TransformData(object Data, MappingMode MapMode);

        #region Параметр выходного набора объекта

        /// <summary>
        ///  Установка выходных данных
        /// </summary> 
        void SetDstDataSet(object Data);
        #endregion
    }
}
