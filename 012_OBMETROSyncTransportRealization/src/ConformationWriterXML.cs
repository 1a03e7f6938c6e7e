namespace OBMETRO.SyncTransport.Realization
{
    using System.Data;
    using System.Linq;
    using System.Xml;
    using System;
    using OBMETRO.SharedInterfaces.Realization;

    /// <summary>
    /// Запись подтверждений из набора данных в Xml-файл.
    /// </summary>
    public class ConformationWriterXML : ConformationWriter
    {
        private XmlWriter _xmlWriter;

        /// <summary>
        /// Конструктор класса <see cref="ConformationWriterXML"/> учетной системой и задачей.
        /// </summary>
        /// <param name="transport">Транспорт.</param>
        public ConformationWriterXML(SyncTransport transport)
            : base(transport)
        {
        }

        /// <summary>
        /// Закрывает XML-файл подтверждения
        /// </summary>
        /// <returns>Возвращает true</returns>
        public override bool CloseFile()
        {
            if (_xmlWriter == null)
                return true;

            try
            {
                // The two end elements close the two nested "confirmations" elements opened in
                // Init.
                _xmlWriter.WriteEndElement();
                _xmlWriter.WriteEndElement();
                _xmlWriter.WriteEndDocument();
                _xmlWriter.Close();
            }
            catch
            {
                // On failure the writer is kept, so a later call tries to close it again.
                return false;
            }
            // Clearing the writer makes repeated calls return true without writing anything.
            _xmlWriter = null;
            return true;
        }

        /// <summary>
        /// Инициализация класса записи подтверждения.
        /// </summary>
        /// <param name="XmlFile">Имя файла подтверждения. </param>
        public override void Init(string XmlFile)
        {
            try
            {
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                // The encoding comes from the shared settings instance, not from _transport as the
                // other writers do.
                xmlWriterSettings.Encoding = Settings.Instance<SyncTransportSettings>().GetEncoding();
                xmlWriterSettings.Indent = true;
                _xmlWriter = XmlWriter.Create(XmlFile, xmlWriterSettings);
                _xmlWriter.WriteStartDocument();
                _xmlWriter.WriteStartElement("confirmations");
                // Confirmations are wrapped in two nested "confirmations" elements, which is the
                // layout the XML reader's schema expects.
                _xmlWriter.WriteStartElement("confirmations");
            }
            catch (Exception e)
            {
                _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "ObjectWriterInitUnsuccessfully"), e);
                throw;
            }
            _transport.Log(LogLevel.Debug, string.Format(ResourcesManager.Instance().GetMember("solriTor", "ConfirmationWriterInitSuccessfully"), XmlFile));
        }

        /// <summary>
        /// Записывает в XML-файл подтверждения набор данных.
        /// </summary>
        /// <param name="dataSet">Набор данных.</param>
        /// <returns>Возвращает true, если подтверждения записаны в файл</returns>
        public override bool WriteConformation(DataSet dataSet)
        {
            if (!base.WriteConformation(dataSet))
                return false;
            try
            {
                foreach (DataTable table in dataSet.Tables)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        // Rows that have a parent row are written nested under that parent, so
                        // they are not written again at the top level.
                        if (table.ParentRelations.Cast<DataRelation>().Any(r => row.GetParentRows(r).Length > 0))
                            continue;
                        if (WriteXml(row) == false)
                        {
                            return false;
                        }
                        // Flushing after each row puts completed rows on disk even if a later row
                        // fails.
                        _xmlWriter.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "ErrorWriteObject"), ex);
                return false;
            }
            return true;
        }

        private bool WriteXml(DataRow row)
        {
            try
            {
                _xmlWriter.WriteStartElement(row.Table.TableName);
                foreach (DataColumn col in row.Table.Columns.Cast<DataColumn>().OrderBy(c => c.ColumnMapping != MappingType.Attribute))
                {
                    // Columns with other mappings, such as Hidden or SimpleContent, are not
                    // written.
                    switch (col.ColumnMapping)
                    {
                        case MappingType.Attribute:
                            // Attributes must come before any child element of the same row, so
                            // attribute columns are taken first, keeping their order among themselves.
                            _xmlWriter.WriteAttributeString(col.ColumnName, row[col].ToString());
                            break;
                        case MappingType.Element:
                            _xmlWriter.WriteElementString(col.ColumnName, row[col].ToString());
                            break;
                    }
                }

                // Child rows are written nested inside the parent element, recursing through each
                // relation where this table is the parent.
                foreach (DataRelation relation in row.Table.DataSet.Relations)
                {
                    if (relation.ParentTable == row.Table)
                        foreach (DataRow childRow in row.GetChildRows(relation))
                        {
                            if (WriteXml(childRow) == false)
                                return false;
                        }
                }
                _xmlWriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "ErrorWriteDataToXml"), ex);
                return false;
            }
            return true;
        }

    }
}
