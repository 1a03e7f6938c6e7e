using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Extensions
{
    /// <summary>
    /// Класс получения строкового представления объекта в текущей локализации
    /// </summary>
    public static class LocalizedEnumExtensions
    {
        /// <summary>
        /// Получить набор названий в текущей локализации
        /// </summary>
        /// <param name="enumValues"></param>
        /// <returns></returns>
        public static IEnumerable<string> GetLocalizedNames(this IEnumerable enumValues)
        {
            foreach (var value in enumValues)
            {
                // The converter is looked up per element because the sequence is non-generic and
                // may mix types; a null element throws here.
                var cnv = TypeDescriptor.GetConverter(value.GetType());
                var s = cnv.ConvertTo(value, value.GetType()).ToString();
                // Falls back to the plain ToString name when the converter yields nothing, so
                // every element produces exactly one string.
                if (string.IsNullOrEmpty(s))
                    yield return value.ToString();
                else
                    yield return s;
            }
        }
    }
}
