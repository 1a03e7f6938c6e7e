/*
 * Provides XML utilities used by the comparison code: a case-insensitive attribute lookup,
 * in-place removal of every comment from a file, and a generator of path strings for nodes. The
 * path strings name each element and describe its attributes as predicates, and they serve as the
 * identity of nodes in comparisons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace GarreNix
{
    public static class XmlHelper
    {
       /// <summary>
       /// Returns the first attribute whose name matches ignoring case, or null when none matches.
       /// </summary>
       public static XmlAttribute GetAttributeByName(XmlAttributeCollection attributeCollection, string attributeName)
       {
           return attributeCollection.Cast<XmlAttribute>().FirstOrDefault(attribute => attribute.Name.Equals(attributeName, StringComparison.OrdinalIgnoreCase));
       }

       /// <summary>
       /// Удаляем комменты из файла
       /// </summary>
       /// <param name="fileName"></param>
       public static void RemoveCommentsFromFile(string fileName)
       {
           // The file is overwritten with the comment-free document, so a read-only flag has to be
           // cleared first.
           File.SetAttributes(fileName, FileAttributes.Normal);
           var doc = new XmlDocument { XmlResolver = null };
           doc.Load(fileName);
           DeleteComments(doc.ChildNodes);
           doc.Save(fileName);
       }

       /// <summary>
       /// Рекурсивная функция для удаления комментов из xml
       /// </summary>
       /// <param name="nodes"></param>
       private static void DeleteComments(XmlNodeList nodes)
       {
           // Comments are collected first and removed after the loop, because removing nodes while
           // enumerating the same XmlNodeList would disturb the enumeration.
           var commentsForDelete = new List<XmlNode>();
           foreach (XmlNode node in nodes)
           {
               if (node.NodeType == XmlNodeType.Comment)
               {
                   commentsForDelete.Add(node);
                   continue;
               }

               DeleteComments(node.ChildNodes);
           }

           foreach (XmlNode comment in commentsForDelete)
           {
               if (comment.ParentNode != null) comment.ParentNode.RemoveChild(comment);
           }
       }

       /// <summary>
       /// Создает полное имя пути Xml - элемента относительно корня
       /// </summary>
       /// <param name="sourceDoc"></param>
       /// <returns></returns>
       public static string CreateXPath(XmlNode sourceDoc)
       {
           // The document node has no parent and yields "/". Its root element therefore yields
           // "//root", and a child yields "//root/child".
           if (sourceDoc.ParentNode == null)
           {
               return "/";
           }

           string path = CreateXPath(sourceDoc.ParentNode);

           // проверяем аттрибуты

           if (sourceDoc.Attributes != null && sourceDoc.Attributes.Count > 0)
           {
               // Attributes are sorted by name, using the local name when prefixed, so attribute
               // order in the source does not change the path. For example, <item id='5'
               // code='x'/> under root gives "//root/item[@code='x'][@id='5']".
               var attributes = sourceDoc.Attributes.Cast<XmlAttribute>().OrderBy(c => string.IsNullOrEmpty(c.Prefix) ? c.Name : c.LocalName).ToList();
               path += "/" + sourceDoc.Name;

               foreach (XmlAttribute attribute in attributes)
               {
                   string localName = string.IsNullOrEmpty(attribute.Prefix) ? attribute.Name : attribute.LocalName;

                   // The local names xsd and xsi are skipped, for example xmlns:xsi. An element
                   // whose only attributes are skipped still gets its "/name" segment.
                   if (localName.Equals("xsd") || localName.Equals("xsi"))
                   {
                       continue;
                   }

                   if (!attribute.Value.Contains("'"))
                   {
                       path += string.Format(@"[@{0}='{1}']", localName, attribute.Value);
                   }
                   else
                   {
                       // A value containing an apostrophe cannot sit inside a quoted literal, so
                       // only the part before the first apostrophe is matched with contains. For
                       // example, "it's" becomes [contains(@v, 'it')].
                       path += string.Format(@"[contains(@{0}, '{1}')]", localName, CutString(attribute.Value));
                   }
               }
           }
           else if (!sourceDoc.NodeType.Equals(XmlNodeType.Text))
           {
               path += "/" + sourceDoc.Name;
           }
           
           return path;
       }

       /// <summary>
       /// Returns the text before the first apostrophe, or the whole string if there is none. The
       /// loop stops after the first piece, so "a'b'c" yields "a", and an empty string yields "".
       /// </summary>
       public static string CutString(string source)
       {
           string result = string.Empty;
           string[] cutSimbols = source.Split(char.Parse("'"));

           for (int i = 0; i < cutSimbols.Length; i++)
           {
               string symbols = cutSimbols[i];
               result += string.Format("{0}", symbols);
               break;
           }

           return result;
       }
    }
}
