using System;
using System.Collections.Generic;
using System.Data;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
    /// <summary>
    /// Стратегия обработки входящих документов
    /// </summary>
    internal class DebtsStrategy : DataProcessingStrategy
    {
        #region .ctor

        public DebtsStrategy(SyncTransport transport) : base(transport)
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
            // Only acts when the deserialized set holds a debts_debt table; otherwise the object
            // is returned untouched.
            if (((DataSet) obj).Tables["debts_debt"] != null)
            {
                // Collects every doccode from the file, including rows later dropped, so the
                // outercode-to-id lookup below covers the whole file.
                var outercodes = new DataTable();
                var outercodesColumn = new DataColumn("outercode");
                outercodes.Columns.Add(outercodesColumn);
                // Rows are removed after the loop, because removing from a DataTable while
                // enumerating its Rows throws.
                var rowsToRemove = new List<DataRow>();

                foreach (DataRow rowDebts in ((DataSet) obj).Tables["debts_debt"].Rows)
                {
                    var newRow = outercodes.NewRow();
                    newRow["outercode"] = rowDebts["doccode"];
                    outercodes.Rows.Add(newRow);

                    var docInfo = rowDebts["docinfo"];
                    // Когда отчет о долгах формируется в базе клиента, в XML файл попадает поле doccode и поле docinfo.
                    // Поле docinfo является значением внешнего кода документа с типом дебета
                    // Если docinfo не заполнено, то нужно перемещать дебет в таблицу Main.DocJournal
                    if (docInfo == null || docInfo == DBNull.Value || string.IsNullOrEmpty((string)docInfo))
                    {
                        // Перед тем как понести дебет в Main.DocJournal проверяем является ли docCode внешним кодом
                        // длинна внешнего кода должна быть меньше либо равна длине внешнего кода, заданного в настройках
                        var docCode = rowDebts["doccode"];
                        // A non-string doccode would make the cast throw, so the column is
                        // expected to hold strings.
                        if (docCode != null && docCode != DBNull.Value && !string.IsNullOrEmpty((string)docCode))
                        {
                            // Если длинна docCode больше граничного значения то это внутренний код
                            // Внутренний код документов выгружать не нужно, так как по нему нельзя сделать поиск уже выгруженного дебета
                            if (docCode.ToString().Length > _transport.GetOutercodeLength())
                            {
                                // Codes longer than the configured outercode length are treated as
                                // internal codes; such debts cannot be matched to an already
                                // exported document and are dropped.
                                _transport.Log(LogLevel.Debug,
                                               string.Format(ResourcesManager.Instance().GetMember("solriTor", "FieldValueCodeIsTooLong", true),
                                                             docCode, "doccode", _transport.GetOutercodeLength()));
                                rowsToRemove.Add(rowDebts);
                            }
                            else
                            {
                                // docId of null, DBNull or a long zero means no DocJournal
                                // document has this outercode.
                                var docId = GetFieldValue("DocJournal", "outercode", "id", rowDebts["doccode"], ((DataSet) obj).Tables["debts_debt"], "doccode");
                                // Если длинна внешнего кода из файла обмена меньше либо равна чем граничная,
                                // происходит запрос к таблице Main.DocJournal на наличие документа с таким внешним кодом
                                if (docId == null || docId == DBNull.Value || (docId is long && Convert.ToInt64(docId) == 0))
                                {
                                    // Copying doccode into docinfo marks the debt as one to be
                                    // moved into Main.DocJournal.
                                    rowDebts["docinfo"] = docCode;
                                }
                                //Иначе документ есть в базе и дебет перемещать в Main.DocJournal не нужно
                            }
                        }
                    }
                }

                // Получаем id документов DocJournal по внешним кодам из файла обмена
                var outercodesIds = (DataTable)GetFieldValue("DocJournal", "outercode", "id", outercodes);
                // Под именем DebtsOutercodesIds сохраняем набор данных,
                // в котором для каждого outercode-а из файла обмена есть id документа
                ((DataSet)obj).ExtendedProperties.Add("DebtsOutercodesIds", outercodesIds);

                // Removal happens after the DebtsOutercodesIds lookup, so that table still lists
                // codes of the dropped rows.
                foreach (var row in rowsToRemove)
                {
                    ((DataSet)obj).Tables["debts_debt"].Rows.Remove(row);
                }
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
