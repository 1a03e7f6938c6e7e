/*
 * Filters the incoming stock-rest table before loading. Outside Services mode, each rests_SKU row
 * whose period is on or before the ClosedDocumentsDateRests constant, or cannot be parsed as a
 * date, is logged and removed. Rows with an empty period are kept untouched, the server keeps all
 * rows, and outgoing data is returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
    /// <summary>
    /// Стратегия по обработке входящего XML файла обмена остатками
    /// </summary>
    internal class RestsStrategy : DataProcessingStrategy
    {
        #region .ctor

        public RestsStrategy(SyncTransport transport) : base(transport)
        {
        }

        #endregion .ctor


        #region DataProcessingStrategy Members

        /// <summary>
        /// Обработка DataSet, полученного при десериализации файла данных, полученного
        /// от репликатора (JournalDocuments и др.), перед загрузкой в МК
        /// </summary>
        internal override object ProcessingFromXml(object obj)
        {

            // Both conditions are needed: the server skips the filter entirely, and a DataSet
            // without rests_SKU passes through as received.
            if (_transport.CurrentDeMode != DEMode.Services && ((DataSet)obj).Tables["rests_SKU"] != null)
            {
                // Получение даты последнего закрытого документа
                var dateClosedDocuments = _transport.GetConstant<DateTime>("ClosedDocumentsDateRests");
                var rowsToRemove = new List<DataRow>();
                DateTime dateRest;
                // The Where filter is lazy and runs inside the foreach. Rows are only collected
                // there and removed after enumeration ends, because removing them while the query
                // walks Rows would break it.
                var restsSKU =
                    ((DataSet) obj).Tables["rests_SKU"].Rows.Cast<DataRow>().Where(row => !string.IsNullOrEmpty(row["period"].ToString()));

                foreach (var row in restsSKU)
                {
                    bool canConvertDate = DateTime.TryParse(row["period"].ToString(), out dateRest);
                    if (canConvertDate)
                    {
                        // The closed date itself counts as closed: a period equal to it is
                        // removed, while one a day later is kept.
                        if (dateRest <= dateClosedDocuments)
                        {
                            _transport.Log(LogLevel.Debug,
                                           string.Format(
                                               ResourcesManager.Instance().GetMember("solriTor", "RestWillNotBeImportedDateIsClosed", true),
                                               row["skucode"], row["storecode"], row["period"]), null, "solriTor.RestWillNotBeImportedDateIsClosed");
                            rowsToRemove.Add(row);
                        }
                    }
                    else
                    {
                        _transport.Log(LogLevel.Debug,
                                       string.Format("Регистр остатков с датой '{0}' не будет импортирован, так как дата имеет не правильный формат.",
                                                     row["period"]));
                        rowsToRemove.Add(row);
                    }
                    
                }

                // After the removals, AcceptChanges commits the DataSet.
                foreach (var row in rowsToRemove)
                    ((DataSet)obj).Tables["rests_SKU"].Rows.Remove(row);
                ((DataSet)obj).AcceptChanges();
            }

            return obj;
        }

        /// <summary>
        /// Обработка по бизнес-правилам DataSet, сформированного из бизнес-объектов
        /// перед маршализацией в XML для передачи на репликатор
        /// (подготовка к выгрузке документов и справочников для репликатора)
        /// </summary>
        internal override object ProcessingToXml(object obj)
        {
            return obj;
        }

        #endregion DataProcessingStrategy Members

    }
}
