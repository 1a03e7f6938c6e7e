using System.Collections.Generic;
using Wintellect.PowerCollections;
using System.Linq;

namespace OBMETRO.SyncTransport.Realization
{
    using System.Data;
    using OBMETRO.SharedInterfaces.Realization;

    internal abstract class DataProcessingStrategy
    {
        /// <summary>
        /// Looked-up tables are cached per source table together with a string key built from the
        /// lookup table name, the lookup and current column names and the result column.
        /// </summary>
        private Dictionary<Pair<DataTable, string>, DataTable> _cache;

        internal SyncTransport _transport;

        internal abstract object ProcessingFromXml(object obj);

        internal abstract object ProcessingToXml(object obj);

        internal DataProcessingStrategy(SyncTransport transport)
        {
            _cache = new Dictionary<Pair<DataTable, string>, DataTable>();
            _transport = transport;
        }

        /// <summary>
        /// Получает значение поля по заданным параметрам.
        /// </summary>
        /// <param name="tableName">Имя таблицы, в которой будет осуществлён поиск.</param>
        /// <param name="colName">Имя искомого столбца.</param>
        /// <param name="resColName">Имя результирующего столбца таблицы.</param>
        /// <param name="Value">Значение, по которому будет осуществлятся поиск.</param>
        /// <returns>Значение полученного поля из заданного столбца.</returns>
        public object GetFieldValue(string tableName, string colName, string resColName, object Value)
        {
            return _transport.GetFieldValue(tableName, colName, resColName, Value, false);
        }

        /// <summary>
        /// Получить значение константы.
        /// </summary>
        /// <param name="CodeKey">Именной код константы.</param>
        /// <returns>Значение константы.</returns>
        public T GetConstant<T>(string CodeKey)
        {
            return _transport.GetConstant<T>(CodeKey);
        }

        public object GetFieldValue(string tableName, string colName, string resColName, object Value, DataTable currTable, string currColumnName)
        {
            List<Triple<string, string, object>> listColumnTripleValue = new List<Triple<string, string, object>>();
            listColumnTripleValue.Add(new Triple<string, string, object>(colName, currColumnName, Value));
            return GetFieldValue(tableName, resColName, currTable, listColumnTripleValue);
        }

        /// <summary>
        /// Получение значения из lookup таблицы.
        /// </summary>
        /// <param name="tableName">Название таблицы.</param>
        /// <param name="resColName">Название целевой колонки.</param>
        /// <param name="currTable">Текущая таблица.</param>
        /// <param name="tripleColumnsAndValue">Список триплетов, где первое значение - название колонки из lookup таблицы, 
        /// вторая - название колонки из текущей таблице, а третье - значение, которое у нас есть из исходной таблицы в текущую.</param>
        public object GetFieldValue(string tableName, string resColName, DataTable currTable, List<Triple<string, string, object>> tripleColumnsAndValue)
        {
            Pair<DataTable, string> pair;
            DataTable dt = null;
            // Вычисление ключа для кеша
            string key = tripleColumnsAndValue.Aggregate(string.Empty, (current, pairCol) => current + pairCol.Second);
            string cacheKey = tripleColumnsAndValue.Aggregate(tableName + "\0", (current, pairCol) => current + pairCol.First + "\0" + pairCol.Second + "\0") + resColName;
            pair = new Pair<DataTable, string>(currTable, cacheKey);
            // An empty key disables the cache, so the lookup runs on every call.
            if (key != string.Empty)
            {
                // Compares by DataTable reference and key text.
                foreach (KeyValuePair<Pair<DataTable, string>, DataTable> kvp in _cache)
                {
                    if (kvp.Key.First == currTable && kvp.Key.Second == cacheKey)
                    {
                        dt = kvp.Value;
                        break;
                    }
                }
            }
            if (dt == null)
            {
                dt = new DataTable(tableName);
                // Формирование структуры таблицы
                foreach (DataColumn dataColumn in tripleColumnsAndValue.Select(pairCol => new DataColumn(pairCol.First)))
                {
                    dt.Columns.Add(dataColumn);
                }
                // Заполнение таблицы
                foreach (DataRow currTableRow in currTable.Rows)
                {
                    DataRow newTableRow = dt.NewRow();
                    foreach (Triple<string, string, object> pairColNameAndValue in tripleColumnsAndValue)
                    {
                        newTableRow[pairColNameAndValue.First] = currTableRow[pairColNameAndValue.Second];
                    }
                    dt.Rows.Add(newTableRow);
                }
                // Only the first triple's lookup column is passed as the search column, even when
                // several triples are given.
                dt = (DataTable)_transport.GetFieldValue(tableName, tripleColumnsAndValue[0].First, resColName, dt, false);
                if (key != string.Empty)
                    _cache.Add(pair, dt);
            }
            // Фильтрация по значениям из колонок
            string filter = string.Empty;
            foreach (Triple<string, string, object> pair2 in tripleColumnsAndValue)
            {
                if (filter != string.Empty)
                    filter += " AND ";
                // Dates are compared as strings after DateTime.Parse, so both sides depend on the
                // current culture's format.
                if (dt.Columns[pair2.First].DataType == typeof(System.DateTime))
                    filter += string.Format("Convert({0}, 'System.String')  = '{1}'",
                       pair2.First, System.DateTime.Parse(pair2.Third.ToString()));
                else
                    filter += string.Format("{0} = '{1}'", pair2.First, ObmetroHelper.SQLEscape(pair2.Third.ToString()));
            }
            // Применение фильтра
            DataRow[] currRow = dt.Select(filter);
            // Вовзращает найденное значение или 0, если объект не найден
            return (currRow.Length > 0) ? currRow[0][resColName] : 0L;
        }
    }
}
