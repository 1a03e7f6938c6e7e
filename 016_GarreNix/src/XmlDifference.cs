/*
 * Compares two XML documents as sets of node records, each built from a generated path, trimmed
 * text and attributes. The instance form first copies both files to fixed working names in the
 * current directory, strips comments from the copies and loads them. AreEqual then flattens both
 * documents, compares the record counts and takes the set difference in each direction, optionally
 * storing the leftovers in Differences. Dispose deletes the working copies. The static AreEqual
 * does the same comparison on two XML strings, without comment removal or stored differences.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace GarreNix
{
    public class XmlDifference : IDisposable
    {
        /// <summary>
        /// These are the keys under which AreEqual stores the records found only in the old file
        /// and only in the new file.
        /// </summary>
        public const string OldFileKey = "OldFile";
        public const string NewFileKey = "NewFile";
        private readonly XmlDocument _oldDocument;
        private readonly XmlDocument _newDocument;
        private readonly string _newFileName;
        private readonly string _oldFileName;
        

        /// <summary>
        /// Relative names resolve against the current directory, so two instances in the same
        /// directory overwrite each other's copies.
        /// </summary>
        private const string OldTemplate = "OldFile.xml";
        private const string NewTemplate = "NewFile.xml";
        /// <summary>
        /// Расхождения
        /// Первый элемент - старый файл
        /// Второй - новый
        /// </summary>
        public Dictionary<string, ForCompareXmlNodesCollection> Differences { get; private set; }

        public XmlDifference(string oldDocument, string newDocument)
        {
            _oldDocument = new XmlDocument { XmlResolver = null };
            _newDocument = new XmlDocument { XmlResolver = null };
            _newFileName = newDocument;
            _oldFileName = oldDocument;

            Differences = new Dictionary<string, ForCompareXmlNodesCollection>();
        }

        /// <summary>
        /// Removes the working copies made by Init. File.Delete does not throw when a file is
        /// absent.
        /// </summary>
        public void Dispose()
        {
            File.Delete(OldTemplate);
            File.Delete(NewTemplate);
        }

        /// <summary>
        /// Returns false if either source file is missing or if comment removal or loading throws.
        /// The copy step itself is outside the try, so its exceptions propagate.
        /// </summary>
        public bool Init()
        {
            if (!File.Exists(_newFileName))
            {
                return false;
            }

            if (!File.Exists(_oldFileName))
            {
                return false;
            }

            // создаем копии xml
            File.SetAttributes(_oldFileName, FileAttributes.Normal);
            File.SetAttributes(_newFileName, FileAttributes.Normal);
            File.Copy(_oldFileName, OldTemplate, true);
            File.Copy(_newFileName, NewTemplate, true);

            // удаляем комментарии из обоих файлов
            try
            {
                XmlHelper.RemoveCommentsFromFile(OldTemplate);
                XmlHelper.RemoveCommentsFromFile(NewTemplate);
                _oldDocument.Load(OldTemplate);
                _newDocument.Load(NewTemplate);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// When createDifferenes is false, the method returns at the first mismatch found. When it
        /// is true, all checks run and both leftover sets are stored. Differences.Add throws if the
        /// keys already exist, so it can be called with true only once per instance.
        /// </summary>
        public bool AreEqual(bool createDifferenes = false)
        {
            var firstForExcept = new ForCompareXmlNodesCollection();
            var secondForExcept = new ForCompareXmlNodesCollection();

            // теперь загружаем все уникальные xpath в специальные структуры
            var firstNodes = new ForCompareXmlNodesCollection();
            firstNodes.Load(_oldDocument);

            var secondNodes = new ForCompareXmlNodesCollection();
            secondNodes.Load(_newDocument);

            // The count check catches duplicated nodes that the set differences below cannot,
            // because Except yields each distinct record only once. For example, old
            // <r><a/><a/></r> and new <r><a/></r> have no leftovers but different counts.
            bool result = firstNodes.Count.Equals(secondNodes.Count);

            if (!createDifferenes && !result)
            {
                return false;
            }

            // проверяем то, что есть в первом документе
            firstForExcept.AddRange(firstNodes.Except(secondNodes));

            if (firstForExcept.Count > 0)
            {
                result = false;

                if (!createDifferenes)
                {
                    return false;
                }
            }

            // проверяем все что есть во втором документе
            secondForExcept.AddRange(secondNodes.Except(firstNodes));

            if (secondForExcept.Count > 0)
            {
                result = false;

                if (!createDifferenes)
                {
                    return false;
                }
            }

            // создаем различия по необходимости
            if (createDifferenes)
            {
               // Either collection may be empty. For example, a node added only in the new file
               // leaves OldFile empty and puts its records under NewFile.
               Differences.Add(OldFileKey, firstForExcept);
               Differences.Add(NewFileKey, secondForExcept);
            }

            return result;
        }

        /// <summary>
        /// LoadXml throws on malformed input, and nothing here catches it. Comments are not
        /// stripped, so comment nodes take part in the comparison.
        /// </summary>
        public static bool AreEqual(string oldString, string newString)
        {
            // инициализируем xml документы
            var firstDoc = new XmlDocument { XmlResolver = null };
            firstDoc.LoadXml(oldString);
            var secondDoc = new XmlDocument { XmlResolver = null };
            secondDoc.LoadXml(newString);
            var fExc = new ForCompareXmlNodesCollection();
            var sExc = new ForCompareXmlNodesCollection();
            var firstNodes = new ForCompareXmlNodesCollection();
            firstNodes.Load(firstDoc);
            var secondNodes = new ForCompareXmlNodesCollection();
            secondNodes.Load(secondDoc);
            bool result = firstNodes.Count.Equals(secondNodes.Count);
            if (!result)
            {
                return false;
            }

            // проверяем то, что есть в первом документе
            fExc.AddRange(firstNodes.Except(secondNodes));

            if (fExc.Count>0)
            {
                return false;
            }

            // проверяем все что есть во втором документе
            sExc.AddRange(secondNodes.Except(firstNodes));
            return sExc.Count == 0;
        }

        public class ForCompareXmlNodesCollection : List<ForCompareXmlNodes>
        {
            /// <summary>
            /// Adds a record for the given node, then recurses into its child nodes in document
            /// order. Attributes are captured in the record's dictionary, not added as separate
            /// records. Loading a document adds the document node itself with path "/" and an empty
            /// parent path.
            /// </summary>
            public void Load(XmlNode node)
            {
                // CreateXPath walks up to the root on every call, so building all records costs
                // work proportional to depth for each node.
                string xPath = XmlHelper.CreateXPath(node) ?? string.Empty;
                string xPathPrent = node.ParentNode == null ? string.Empty : XmlHelper.CreateXPath(node.ParentNode) ?? string.Empty;
                // Elements and the document have a null Value, so their text is empty. Text,
                // comment and similar nodes store their value with surrounding whitespace trimmed.
                string text = string.IsNullOrEmpty(node.Value) ? string.Empty : node.Value.Trim();
                string outerXml = node.OuterXml;
                var dict = new Dictionary<string, string>();

                // отбираем все аттрибуты
                if (node.Attributes != null)
                {
                    foreach (XmlAttribute attribute in node.Attributes)
                    {
                        dict.Add(attribute.Name, attribute.Value);
                    }
                }

                this.Add(new ForCompareXmlNodes
                         {
                             TextXml = text,
                             XPath = xPath,
                             XPathParent = xPathPrent,
                             Attributes = dict,
                             OuterXml = outerXml
                         });

                // Recursion depth equals the document's nesting depth.
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    Load(childNode);
                }
            }

            /// <summary>
            /// Replaces the contents with one record per group of equal records, using Equals and
            /// GetHashCode below. XPathParent and OuterXml play no part in this.
            /// </summary>
            public void DistinctCollection()
            {
                var newList = this.Distinct().ToList();
                this.Clear();
                this.AddRange(newList);
            }
        }

        /// <summary>
        /// Two records are equal when their attribute pairs, TextXml and XPath all match.
        /// XPathParent and OuterXml are carried along for display and do not affect equality.
        /// </summary>
        public class ForCompareXmlNodes : IEquatable<ForCompareXmlNodes>
        {
            public ForCompareXmlNodes()
            {
                Attributes = new Dictionary<string, string>();
            }

            public string TextXml { get; set; }
            
            /// <summary>
            /// Секция полного пути до ноды с учетом нодов-предков
            /// </summary>
            public string XPath { get; set; }
            
            /// <summary>
            /// Секция полного пути до ноды-предка
            /// </summary>
            public string XPathParent { get; set; }
            public string OuterXml { get; set; }
            public Dictionary<string, string> Attributes { get; set; }

            /// <summary>
            /// Представление аттрибутов в виде строки
            /// </summary>
            public string ViewAttribute
            {
                // For {b='2', a='1'}, the aggregate gives "a = '1', b = '2', " and Substring drops
                // the final space, so the result is "a = '1', b = '2',".
                get
                {
                    if (Attributes.Count==0)
                    {
                        return string.Empty;
                    }

                    var orderredByKeyAttributes = Attributes.OrderBy(c=>c.Key);

                    var result = orderredByKeyAttributes.Aggregate(string.Empty,
                        (current, attribute) =>
                        current + string.Format("{0} = '{1}', ", attribute.Key, attribute.Value));

                    result = result.Substring(0, result.Length - 1);

                    return result;
                }
            }

            public bool Equals(ForCompareXmlNodes other)
            {
                if (other == null)
                {
                    return false;
                }

                if (ReferenceEquals(this, other))
                {
                    return true;
                }

                // если наборы аттрибутов различаются то сразу выходим
                if (Attributes.Except(other.Attributes).ToList().Count > 0)
                {
                    return false;
                }

                // Except on KeyValuePair compares key and value together, so two empty differences
                // mean both dictionaries hold exactly the same pairs. That is why the indexer in
                // the next check finds every key.
                if (other.Attributes.Except(Attributes).ToList().Count > 0)
                {
                    return false;
                }

                // пробегаем по всем аттрибута и проверяем совпадают ли их значения
                if (Attributes.Any(attribute => !other.Attributes[attribute.Key].Equals(attribute.Value)))
                {
                    return false;
                }

                // осталось только проверить совпадения в текстовых значениях и в путях
                return this.TextXml.Equals(other.TextXml) && this.XPath.Equals(other.XPath);
            }

            /// <summary>
            /// The hash is consistent with Equals, since equal records share TextXml, XPath and
            /// attribute pairs. XOR is independent of order, so attribute order does not change the
            /// result.
            /// </summary>
            public override int GetHashCode()
            {
                //Get hash code for the TextXml field if it is not null.
                int hashTextXml = TextXml == null ? 0 : TextXml.GetHashCode();

                //Get hash code for the XPath field if it is not null.
                int hashXPath = XPath == null ? 0 : XPath.GetHashCode();

                int hashAttributes =  Attributes.OrderBy(c=>c.Key).Aggregate(0, (current, attribute) => current ^ attribute.Key.GetHashCode() ^ attribute.Value.GetHashCode());

                //Calculate the hash code for the node.
                return hashTextXml ^ hashXPath ^ hashAttributes;
            }
        }
    }
}
