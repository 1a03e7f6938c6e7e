/*
 * Checks whether a version falls within a pair of bounds, and gives a fixed date through an
 * extension method. Between counts a version as inside when it compares at or above the lower
 * bound and at or below the upper bound. CompareParts ignores any component that both bounds leave
 * unset (-1), and any exception makes the result false.
 */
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
            try
            {
                //Фильтрация если ничего кроме первой части не заполнено
                if (CompareParts(checkVer, ver1, ver1, ver2) >= 0 && CompareParts(checkVer, ver2, ver1, ver2) <= 0)
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        private static int CompareParts(Version a, Version b, Version ver1, Version ver2)
        {
            if (a.Major != b.Major) return a.Major.CompareTo(b.Major);
            if (!(ver1.Minor == -1 && ver2.Minor == -1) && a.Minor != b.Minor) return a.Minor.CompareTo(b.Minor);
            // Example: bounds 1.2 and 1.5 leave Build unset, so 1.4.7 compares on Major and Minor
            // only and lies inside.
            if (!(ver1.Build == -1 && ver2.Build == -1) && a.Build != b.Build) return a.Build.CompareTo(b.Build);
            if (!(ver1.Revision == -1 && ver2.Revision == -1) && a.Revision != b.Revision) return a.Revision.CompareTo(b.Revision);
            return 0;
        }
        
        public static DateTime MinDbValue(this DateTime dateTime)
        {
            // The receiver is ignored, and each call builds the same constant.
            return new DateTime(1973, 1, 1, 12, 0, 0);
        }
    }
}
