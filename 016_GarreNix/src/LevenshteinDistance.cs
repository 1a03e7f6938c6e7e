using System;

namespace GarreNix
{
    /// <summary>
    /// Расстояние Левенштейна — метрика, измеряющая по модулю разницу между двумя последовательностями символов
    /// </summary>
    /// <remarks>
    /// расстояние Левенштейна — минимальное количество операций вставки одного символа,
    /// удаления одного символа и замены одного символа на другой, необходимых для превращения 
    /// одной строки в другую.
    /// Пример
    /// LevenshteinDistance.Compute("кот", "скат") = 2
    /// В этом случае ответ 2, так как можно получить второе слово из первого вставкой на первое
    /// место буквы «с» и заменой буквы «о» на букву «а».
    /// Ссылка:
    /// http://habrahabr.ru/post/114997/
    /// </remarks>
    public static class LevenshteinDistance
    {
        /// <summary>
        /// Fills a DP table where d[i, j] is the edit distance between the first i chars of s and
        /// the first j of t; memory is (n+1)*(m+1) ints, e.g. 4x5 for "кот" and "скат".
        /// </summary>
        public static int ComputeDistance(string s, string t)
        {
            var n = s.Length;
            var m = t.Length;
            var d = new int[n + 1, m + 1];
            // An empty side costs one insertion per char of the other, so the answer is just the
            // other length.
            if (n == 0)
                return m;
            if (m == 0)
                return n;

            // Row and column zero hold the cost of deleting or inserting every char of the prefix.
            for (var i = 0; i <= n; d[i, 0] = i++){}

            for (var j = 0; j <= m; d[0, j] = j++){}

            for (var i = 1; i <= n; i++)
                for (var j = 1; j <= m; j++)
                {
                    var cost = (t[j - 1] == s[i - 1]) ? 0 : 1;
                    // Minimum of deletion, insertion and substitution (free when the chars match).
                    d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + cost);
                }

            return d[n, m];
        }
    }
}
