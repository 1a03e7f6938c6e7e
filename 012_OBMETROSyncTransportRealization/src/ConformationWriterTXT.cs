/*
 * Appends confirmation rows as text, one file per non-empty table, in a folder derived from the
 * confirmation file name. Init must run first to set and create that folder. WriteConformation
 * runs the base processing step, then writes each table either with a separator between fields or,
 * in FixedLength mode, with each field padded to its column width. A header line of column names
 * is written only into a file that is being newly created.
 */
namespace OBMETRO.SyncTransport.Realization
{
    using System.Data;
    using System.IO;
    using OBMETRO.SharedInterfaces.Realization;
    using System;

    /// <summary>
    /// Запись подтверждений из набора данных в текстовые файлы.
    /// </summary>
    internal class ConformationWriterTXT : ConformationWriter
    {
        /// <summary>
        /// Folder that receives the "&lt;table name&gt;.txt" files; set by Init.
        /// </summary>
        private string path;

        /// <summary>
        /// Конструктор класса <see cref="ConformationWriterTXT"/> учетной системой и задачей.
        /// </summary>
        /// <param name="transport">Транспорт.</param>
        public ConformationWriterTXT(SyncTransport transport)
            : base(transport)
        {
        }

        /// <summary>
        /// Закрывает файл подтверждения
        /// </summary>
        /// <returns>Возвращает true</returns>
        public override bool CloseFile()
        {
            return true;
        }

        /// <summary>
        /// Инициализация класса записи подтверждений.
        /// </summary>
        /// <param name="XmlFile">Имя файла подтверждения. </param>
        public override void Init(string XmlFile)
        {
            // Drops the extension and uses the remaining name as a folder beside the file:
            // "C:\out\conf.xml" becomes "C:\out\conf".
            path = Path.GetDirectoryName(XmlFile) + @"\" + Path.GetFileNameWithoutExtension(XmlFile);
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            _transport.Log(LogLevel.Debug, string.Format(ResourcesManager.Instance().GetMember("solriTor", "ConfirmationWriterTXTinitSuccessfully"), path));
        }

        /// <summary>
        /// Записывает в текстовые файлы подтверждения набор данных.
        /// </summary>
        /// <param name="dataSet">Набор данных.</param>
        /// <returns>Возвращает true, если подтверждения записаны в файл</returns>
        public override bool WriteConformation(DataSet dataSet)
        {
            // Флаг - нужно ли создавать заголовки в файле
            bool new_file_status = true;

            // If base processing fails, it logs the error and no file is touched.
            if (!base.WriteConformation(dataSet))
                return false;

            foreach (DataTable datatable in dataSet.Tables)
            {
                // Empty tables are skipped, so they create no file.
                if (datatable.Rows.Count != 0)
                {
                    // True when the file already exists. It is passed as the append flag, so
                    // earlier lines are kept, and it also suppresses the header below so an
                    // appended file gets no second header.
                    new_file_status = File.Exists(path + @"\" + datatable.TableName + ".txt");

                    StreamWriter textFile = new StreamWriter(path + @"\" + datatable.TableName + ".txt", new_file_status, _transport.SettingsGetUniqueInstance().GetEncoding());
                    try
                    {
                        string textRow = "";
                        string separator;
                        switch (_transport.SettingsGetUniqueInstance().GetTXTColumnsSeparator())
                        {
                            // An empty separator is what selects padded fixed-width output in the
                            // loops below.
                            case "FixedLength":
                                separator = "";
                                break;
                            default:
                                separator = _transport.SettingsGetUniqueInstance().GetTXTColumnsSeparator();
                                break;
                        }

                        int length;
                        // Записываем заголовки если нужно
                        if (_transport.SettingsGetUniqueInstance().ExportTXTFields && new_file_status == false)
                        {
                            textRow = "";
                            int i = 0;
                            foreach (DataColumn dataColumn in datatable.Columns)
                            {
                                i++;
                                // A MaxLength of -1 means no limit was set on the column, so the
                                // ConfirmFieldsLength setting supplies the width.
                                if (dataColumn.MaxLength == -1)
                                    length = _transport.SettingsGetUniqueInstance().ConfirmFieldsLength;
                                else
                                    length = dataColumn.MaxLength;
                                // Because i counts columns from 1, no separator follows the last
                                // column. In fixed mode with width 10, "ID" gets 8 trailing
                                // spaces; a name longer than its width gets no padding.
                                textRow += (separator.Length == 0) ? (dataColumn.ColumnName + new string(' ', Math.Max(0, length - dataColumn.ColumnName.Length))) : (dataColumn.ColumnName + ((datatable.Columns.Count == i) ? "" : separator));
                            }
                            textFile.WriteLine(textRow);

                        }

                        foreach (DataRow dataRow in datatable.Rows)
                        {
                            textRow = "";

                            int i = 0;
                            foreach (DataColumn dataColumn in datatable.Columns)
                            {
                                i++;
                                if (dataColumn.MaxLength == -1)
                                    length = _transport.SettingsGetUniqueInstance().ConfirmFieldsLength;
                                else
                                    length = dataColumn.MaxLength;
                                // A value longer than its width gives a negative space count. The
                                // resulting exception is caught below and logged, and the method
                                // returns false with the remaining tables unwritten.
                                textRow += (separator.Length == 0) ? (dataRow[dataColumn.ColumnName] + new string(' ', length - dataRow[dataColumn.ColumnName].ToString().Length)) : (dataRow[dataColumn.ColumnName] + ((datatable.Columns.Count == i) ? "" : separator));
                            }
                            textFile.WriteLine(textRow);
                        }
                    }
                    catch (Exception ex)
                    {
                        _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "ErrorWriteObject"), ex);
                        // Closing here flushes the lines written so far into the file before
                        // returning.
                        textFile.Close();
                        return false;
                    }
                    textFile.Close();
                }
            }
            return true;
        }
    }
}
