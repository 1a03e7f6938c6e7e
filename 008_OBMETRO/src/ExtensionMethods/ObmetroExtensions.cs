using System;

namespace ExtensionMethods
{
    public static class ObmetroExtensions
    {
        /// <summary>
        /// Определяет попадает ли текущая версия в интервал
        /// </summary>
        /// <param name="checkVer">Текущая версия</param>
        /// <param name="ver1">Нижняя граница</param>
        /// <param name="ver2">Верхняя граница</param>
        /// <returns></returns>
        public static bool Between(this Version checkVer, Version ver1, Version ver2)
        {
            // Any exception, such as a null bound, makes the check return false instead of
            // propagating.
            try
            {
                //Фильтрация если ничего кроме первой части не заполнено
                if (checkVer.Major >= ver1.Major && checkVer.Major <= ver2.Major)
                {
                    if (((checkVer.Minor >= ver1.Minor && checkVer.Minor <= ver2.Minor) 
                        || (ver1.Minor == -1 && ver2.Minor == -1))
                        && ((checkVer.Build >= ver1.Build && checkVer.Build <= ver2.Build) 
                        || (ver1.Build == -1 && ver2.Build == -1))
                        && ((checkVer.Revision >= ver1.Revision && checkVer.Revision <= ver2.Revision) 
                        || (ver1.Revision == -1 && ver2.Revision == -1)))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
            return false;
        }
        
        /// <summary>
        /// Ignores the instance and always returns the same fixed date; callers use it as the
        /// lowest date value for the database.
        /// </summary>
        public static DateTime MinDbValue(this DateTime dateTime)
        {
            return new DateTime(1973, 1, 1, 12, 0, 0);
        }
    }
}
