namespace OBMETRO.SyncTransport.Realization
{
    using System;
    using System.Xml.Schema;
    using OBMETRO.SharedInterfaces.Realization;
    using System.Data;
    using System.Xml;

    /// <summary>
    /// Чтение подтверждений из Xml-файла.
    /// </summary>
    public class ConformationReaderXML : ConformationReader
    {
        private string _fileName;
        private DataProcessingContext _processingContext;

        /// <summary>
        /// Конструктор класса <see cref="ConformationReaderXML"/> учетной системой и задачей.
        /// </summary>
        /// <param name="transport">Транспорт.</param>
        public ConformationReaderXML(SyncTransport transport)
            : base(transport)
        {
        }

        /// <summary>
        /// Открывает файл выгрузки и устанавливает указатель на первую запись. 
        /// </summary>
        /// <param name="obj">Набор данных</param>
        /// <returns> Возвращает набор данных, полученный из файла подтверждения. </returns>
        public override DataSet GetConformation(object obj)
        {
            // A schema is built at run time from the tables and columns of the given set:
            // confirmations/confirmations, then any number of table elements, each holding
            // optional column elements.
            DataSet dataSet = (DataSet)obj;
            // Эта блок кода схемы создан с учетом динамических строк
            XmlReaderSettings rs = new XmlReaderSettings();
            rs.IgnoreWhitespace = true;
            rs.ValidationType = ValidationType.Schema;
            // Validation problems are only logged as warnings, so a file that does not match the
            // schema is still read.
            rs.ValidationEventHandler += new ValidationEventHandler(this.ValidationEventHandle);
            XmlSchemaSet set = new XmlSchemaSet();
            XmlSchema schema = new XmlSchema();
            XmlSchemaElement element = new XmlSchemaElement();
            schema.Items.Add(element);
            element.Name = "confirmations";
            XmlSchemaComplexType complexType = new XmlSchemaComplexType();
            element.SchemaType = complexType;
            XmlSchemaAll all = new XmlSchemaAll();
            complexType.Particle = all;
            XmlSchemaElement element2 = new XmlSchemaElement();
            all.Items.Add(element2);
            element2.Name = "confirmations";
            XmlSchemaComplexType type2 = new XmlSchemaComplexType();
            element2.SchemaType = type2;
            XmlSchemaSequence sequence = new XmlSchemaSequence();
            // Tables may appear any number of times and in any order because the outer sequence is
            // unbounded.
            sequence.MaxOccursString = "unbounded";
            type2.Particle = sequence;
            foreach (DataTable table in dataSet.Tables)
            {
                XmlSchemaElement table2 = new XmlSchemaElement();
                sequence.Items.Add(table2);
                table2.Name = table.TableName;
                table2.MinOccurs = 0;
                table2.MaxOccursString = "unbounded";
                XmlSchemaComplexType schemaType = new XmlSchemaComplexType();
                table2.SchemaType = schemaType;
                XmlSchemaSequence particle = new XmlSchemaSequence();
                schemaType.Particle = particle;
                particle.MaxOccursString = "unbounded";
                foreach (DataColumn column in table.Columns)
                {
                    XmlSchemaElement item = new XmlSchemaElement();
                    particle.Items.Add(item);
                    item.Name = column.ColumnName;
                    item.MinOccurs = 0;
                    item.MaxOccurs = 1;
                }
            }
            // If the file cannot be opened, Create throws here, before the try block, so the
            // exception reaches the caller without being logged.
            XmlReader reader = XmlReader.Create(this._fileName, rs);
            try
            {
                DataRow r = null;
                // Переменная для хранения текущей ноды (столбца)
                string nodeCol = string.Empty;
                // Переменная для хранения текущей таблицы
                string nodeTable = string.Empty;
                // Чтение полученного из Xml-схемы и записи в набор данных
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        // Если начало тэга
                        case XmlNodeType.Element:
                            // Если встретили таблицу (тэг совпадает с именем таблицы)  
                            if (dataSet.Tables.Contains(reader.Name.ToLower()))
                            {
                                // Each table element starts a new row; a row that was still open
                                // is dropped without being added.
                                r = dataSet.Tables[reader.Name].NewRow();
                                nodeTable = reader.Name.ToLower();
                            }
                            // Если встретили столбец (тэг совпадает со столбцом текущей таблицы)
                            if (r != null && r.Table.Columns.Contains(reader.Name.ToLower()))
                            {
                                // запомнили текущий столбец
                                nodeCol = reader.Name.ToLower();
                            }
                            break;
                        // Если конец тэга
                        case XmlNodeType.EndElement:
                            // закрытие тега столбца
                            if (reader.Name.Equals(nodeCol, System.StringComparison.InvariantCultureIgnoreCase))
                            {
                                nodeCol = string.Empty;
                            }
                            // закрытие тега таблицы, добавили заполненную строку этой таблице
                            if (reader.Name.Equals(nodeTable, System.StringComparison.InvariantCultureIgnoreCase))
                            {
                                // The row is added only when the table element closes, so a
                                // truncated file loses its last unfinished row.
                                dataSet.Tables[nodeTable].Rows.Add(r);
                                r = null;
                            }
                            break;
                        // если между тегами есть текст
                        case XmlNodeType.Text:
                            // Text is written only while inside a known column element; text
                            // anywhere else is ignored.
                            if (r != null && r.Table.Columns.Contains(nodeCol))
                            {
                                r[nodeCol] = reader.Value;
                            }
                            break;
                        // если между текущими тегами есть атрибут
                        case XmlNodeType.Attribute:
                            // The reader does not stop on attribute nodes during Read, so
                            // attribute-mapped columns are never filled.
                            break;
                    }
                }

                // Processing runs once after the whole file has been read.
                DataSet returnDataSet = (DataSet)_processingContext.ProcessingFromXml(dataSet);

                return returnDataSet;
            }
            catch (Exception ex)
            {
                _transport.Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember("solriTor", "UnableToReadFile"), _fileName), ex);
                // Any failure, including processing, is logged and reported as null rather than
                // thrown.
                return null;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        private void ValidationEventHandle(object sender, ValidationEventArgs e)
        {
            // Вывод ошибки
            _transport.Log(LogLevel.Warn, e.Message + " (line number - " + e.Exception.LineNumber + ", line position - " + e.Exception.LinePosition + ")");
        }

        /// <summary>
        /// Инициализация класса записи подтверждения.
        /// </summary>
        /// <param name="XmlFile">Имя файла подтверждения. </param>
        public override void Init(string XmlFile)
        {
            _fileName = XmlFile;
            if (_processingContext == null)
            {
                _processingContext = new DataProcessingContext(_transport);
                _processingContext.Init("Confirmations");
            }
        }

        /// <summary>
        /// Закрывает XML-файл подтверждения.
        /// </summary>
        /// <returns>Возвращает true.</returns>
        public override bool CloseFile()
        {
            return true;
        }
    }
}
