/*
 * Loads confirmation rows from text files, one file per table of the given data set, into that
 * set, and then passes the set through a processing context. Init must run first, because it
 * stores the folder and creates the processing context that GetConformation uses. In each file,
 * the first non-blank line is a header that names the columns. Every later non-blank line becomes
 * one row, with each field matched to a column by its header name, so the column order in the file
 * can differ from the table's. Tables with no file are left unchanged.
 */
using System.Collections.Generic;

namespace OBMETRO.SyncTransport.Realization
{
    using System.Data;
    using System.IO;
    using OBMETRO.SharedInterfaces.Realization;

    /// <summary>
    /// Чтение подтверждений из текстового файла.
    /// </summary>
    internal class ConformationReaderTXT : ConformationReader
    {
        /// <summary>
        /// Folder set by Init; each table is read from "&lt;folder&gt;\&lt;table name&gt;.txt".
        /// </summary>
        private string _path;
        /// <summary>
        /// Created on the first Init only and used after all tables have been read.
        /// </summary>
        private DataProcessingContext _processingContext;

        /// <summary>
        /// Конструктор класса <see cref="ConformationReaderTXT"/> учетной системой и задачей.
        /// </summary>
        /// <param name="transport">Транспорт.</param>
        public ConformationReaderTXT(SyncTransport transport)
            : base(transport)
        {
        }

        /// <summary>
        /// Открывает файл выгрузки и устанавливает указатель на первую запись. 
        /// </summary>
        /// <param name="obj">Набор данных</param>
        /// <returns> Возвращает набор данных, которого получили из текстового файла подтверждения. </returns>
        public override DataSet GetConformation(object obj)
        {
            DataSet dataSet = (DataSet)obj;
            int j;

            // Читаем все таблицы
            foreach (DataTable dataTable in dataSet.Tables)
            {
                // Если файл существует
                if (File.Exists(_path + @"\" + dataTable.TableName + ".txt"))
                {
                    // Counts the non-blank lines read from this file; a count of zero marks the
                    // header line.
                    j = 0;
                    string[] s = new string[5], s1 = new string[dataTable.Columns.Count];

                    // Открываем текстовый файл с заранее выбранной кодировкой
                    using (StreamReader r = new StreamReader(_path + @"\" + dataTable.TableName + ".txt", _transport.SettingsGetUniqueInstance().GetEncoding()))
                    {
                        // Читаем построчно
                        while (!r.EndOfStream)
                        {
                            string s2 = r.ReadLine();
                            if (s2.Trim() != "")
                            {
                                DataRow newRow = dataTable.NewRow();

                                // In FixedLength mode, fields are split on spaces and empty pieces
                                // are dropped, so runs of padding collapse: "ID    Status" gives
                                // ["ID", "Status"], and a value that contains a space becomes two
                                // fields. Otherwise, each character of the separator setting
                                // splits on its own, so ";," splits on either character.
                                if (_transport.SettingsGetUniqueInstance().GetTXTColumnsSeparator() == "FixedLength")
                                {
                                    int num = 0;
                                    List<string> list = new List<string>();
                                    string[] separator = s2.Split(' ');

                                    foreach (string str in separator)
                                    {
                                        if (string.IsNullOrEmpty(str))
                                        {
                                            continue;
                                        }
                                        list.Add(str);
                                        num++;
                                    }
                                    s1 = list.ToArray();
                                }
                                else
                                {
                                    // Разделяем на колонки
                                    s1 = s2.Split(_transport.SettingsGetUniqueInstance().GetTXTColumnsSeparator().ToCharArray());
                                }

                                // The first non-blank line becomes the header array s and adds no
                                // row.
                                if (j == 0)
                                    s = s1;
                                else
                                {
                                    // Заносим данные из текущей строки в выделенный ряд новой таблицы
                                    foreach (DataColumn dataColumn in dataTable.Columns)
                                    {
                                        // For each table column, the field index is the header
                                        // position whose name matches the column name, ignoring
                                        // case. For example, header "Status;ID" and line "OK;5"
                                        // set ID to "5" and Status to "OK". A column missing from
                                        // the header, or a line with fewer fields than that
                                        // position, leaves the cell unset.
                                        int i = 0;
                                        foreach (string str in s)
                                        {
                                            if (i < s1.Length && str.Equals(dataColumn.ColumnName, System.StringComparison.InvariantCultureIgnoreCase))
                                                newRow[dataColumn.ColumnName] = s1[i];
                                            i++;
                                        }
                                    }
                                    // Записываем ряд в новую таблицу
                                    dataTable.Rows.Add(newRow);
                                }
                                // Blank or whitespace-only lines never reach here, so they neither
                                // count as the header nor add rows.
                                j++;
                            }
                        }
                    }
                }
            }

            try
            {
                // Processing runs even when no file was found. Any exception here, including one
                // caused by Init not having run, is logged and rethrown to the caller.
                return (DataSet)_processingContext.ProcessingFromXml(dataSet);
            }
            catch (System.Exception ex)
            {
                _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "ErrGetConformation"), ex);
                throw;
            }
        }

        /// <summary>
        /// Инициализация класса записи подтверждения.
        /// </summary>
        /// <param name="path">Путь к папке с подтверждениями.</param>
        public override void Init(string path)
        {
            _path = path;
            // Repeat calls only change the folder; the context keeps its first initialisation.
            if (_processingContext == null)
            {
                _processingContext = new DataProcessingContext(_transport);
                _processingContext.Init("Confirmations");
            }
            _transport.Log(LogLevel.Debug, string.Format(ResourcesManager.Instance().GetMember("solriTor", "ConformationReaderTXTinitSuccessfully"), path));
        }

        /// <summary>
        /// Закрывает файл подтверждения.
        /// </summary>
        /// <returns>Возвращает true.</returns>
        public override bool CloseFile()
        {
            // Every file is opened and closed inside GetConformation, so nothing is held open
            // here.
            return true;
        }
    }
}
