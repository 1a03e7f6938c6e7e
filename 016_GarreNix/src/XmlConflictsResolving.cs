/*
 * Detects conflicts in an XML file: places where several nodes share one generated path and that
 * path is touched by a stored change set. Init must run first. It deserializes the NeededChanges
 * file and flattens the target document into node records. CheckConflicts then groups those
 * records by path and copies each qualifying group into Conflicts.
 */
namespace GarreNix
{
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Поиск конфликтов в xml
    /// </summary>
    public class XmlConflictsResolving
    {
        #region Boring Code

        private readonly XmlDocument _fileDocument;
        private readonly string _fileName;
        private readonly string _fileNameOfChangeSet;
        private NeededChanges _changes;
        public XmlDifference.ForCompareXmlNodesCollection Conflicts { get; private set; }

        #endregion

        /// <summary>
        /// Все xml - ноды
        /// </summary>
        private readonly XmlDifference.ForCompareXmlNodesCollection _nodes = new XmlDifference.ForCompareXmlNodesCollection();

        /// <summary>
        /// Only stores the two file names. Nothing is read until Init runs.
        /// </summary>
        public XmlConflictsResolving(string fileName, string fileNameOfChangeSet)
        {
            _fileName = fileName;
            _fileNameOfChangeSet = fileNameOfChangeSet;
            _fileDocument = new XmlDocument { XmlResolver = null };
            Conflicts = new XmlDifference.ForCompareXmlNodesCollection();
        }

        /// <summary>
        /// Returns false if either file is missing or if any exception occurs while deserializing
        /// or loading. CheckConflicts depends on _changes, which is set here.
        /// </summary>
        public bool Init()
        {
            if (!File.Exists(_fileName))
            {
                return false;
            }

            if (!File.Exists(_fileNameOfChangeSet))
            {
                return false;
            }

            try
            {
                // загружаем список изменений
                using (FileStream fs = new FileStream(_fileNameOfChangeSet, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // The change-set file must hold a serialized NeededChanges root. Any other
                    // shape throws, which the catch below turns into false.
                    XmlSerializer formatter = new XmlSerializer(typeof(NeededChanges));
                    _changes = (NeededChanges)formatter.Deserialize(fs);

                    // закрыли
                    fs.Close();
                }

                // загружаем таблицу для проверки
                _fileDocument.Load(_fileName);
                // Adds every node of the document, starting with the document node itself, in
                // depth-first order.
                _nodes.Load(_fileDocument);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// For &lt;root&gt;&lt;a/&gt;&lt;a/&gt;&lt;/root&gt;, both a elements get the path
        /// "//root/a", so they form a group of two. That group is kept only if some change's
        /// PathToValue contains "//root/a".
        /// </summary>
        public bool CheckConflicts()
        {
            // ищем конфликты
            // A text node carries its element's XPath, so only nodes without text are counted.
            var conflicts = (from change in _nodes where change.TextXml.Length == 0
                             group change by change.XPath
                             into grouping select new
                             {
                             grouping.Key,
                             Count=grouping.Count(),
                             grouping
                             }
                             into x where x.Count>1 

                             // оставляем только пути, затронутые изменениями
                             select x into conf where _changes.ListOfChangeLocalize.Any(c => c.PathToValue.Contains(conf.Key)) select conf).ToList();

            foreach (var conf in conflicts)
            {
                // All nodes of each qualifying group are added, not only the extra ones.
                Conflicts.AddRange(conf.grouping);
            }

            // Conflicts is not emptied here, so it also holds whatever earlier calls added.
            return Conflicts.Count>0;
        }
    }
}
