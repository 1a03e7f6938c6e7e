namespace OBMETRO.SharedInterfaces.Realization
{
    /// <summary>
    /// Интерфейс, 
    /// 1.обеспечивающий конфигурацию фасадов/плагинов перед их использованием, 
    /// 2.возвращающий экземпляр фасада/плагина в зависимости от запрошенного режима,
    /// 3.выполняющий инициализацию плагина
    /// </summary>
    public interface IInstanceable
    {
        ///<summary>
        /// Возвращает объект в зависимости от запрошенного режима
        ///</summary>
        ///<param name="nodeId">Идентификатор филиала приемника данных</param>
        /// <param name="mode">Флаг подключения компонента</param>
        ///<returns>Ссылка на созданный объект</returns>
        IInstanceable Instance(string nodeId, DEMode mode);
    }
}
