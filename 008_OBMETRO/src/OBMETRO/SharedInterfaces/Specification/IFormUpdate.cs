namespace OBMETRO.SharedInterfaces.Specification
{
    /// <summary>
    /// Интерфейс обеспечивает пересчет интерфейсной формы. 
    /// Интерфейс позволяет определить,
    /// были ли изменены настройки у формы во время
    /// выполнения задачи, что нужно использовать сеттинг конфига или нет и
    /// делает возможным использовать атрибуты, отменить или сохранить изменения
    /// </summary>
    public interface IFormUpdate
    {
        /// <summary>
        /// Показывает изменились ссеттинги или нет
        /// </summary>
        bool ChangedSettings { get; set; }

        /// <summary>
        /// Показывает, нужно ли использовать параметры сеттингов
        /// из конфиг файла или изменения пользователя
        /// </summary>
        bool CheckSettings { get; set; }

        /// <summary>
        ///  Активировать вкладку cо значением атрибута
        /// </summary>
        /// <param name="attrib">Атрибут</param>
        void ShowSettingsByAttribute(System.Attribute attrib);

        /// <summary>
        /// В случае вызова обновляет параметры сеттингов
        /// </summary>
        /// <returns>Флаг</returns>
        bool SaveChanges();

        /// <summary>
        /// Отменяет руками сделанные изменения
        /// </summary>
        void CancelChanges();
    }
}
