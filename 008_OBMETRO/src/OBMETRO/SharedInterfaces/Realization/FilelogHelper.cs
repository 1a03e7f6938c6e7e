using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;

namespace OBMETRO.SharedInterfaces.Realization
{
    /// <summary>
    /// The file logs of an exchange folder. An XML log (filelog.xml, confirmationslog.xml) has a
    /// root element with one section per side; a section lists each file as an element named
    /// after the file, with status "false" until the file is processed. A TXT log has the columns
    /// Creator, Dir and Status, split by the settings' separator or, for "FixedLength", padded to
    /// 10, 30 and 6 characters.
    /// </summary>
    public static class FilelogHelper
    {
        /// <summary>
        /// How often a log that another process holds is tried.
        /// </summary>
        public const uint Retries = 3;

        /// <summary>
        /// Makes sure the log exists with its root and both sections.
        /// </summary>
        public static bool Touch(string dir, string logName, string rootName, string section1, string section2)
        {
            string path = Path.Combine(dir, logName);
            using (ObmetroLocker.Create(path))
            {
                var doc = new XmlDocument();
                if (File.Exists(path))
                    doc.Load(path);
                else
                    doc.AppendChild(doc.CreateElement(rootName));
                foreach (string section in new[] { section1, section2 })
                    if (doc.DocumentElement.SelectSingleNode(section) == null)
                        doc.DocumentElement.AppendChild(doc.CreateElement(section));
                doc.Save(path);
            }
            return true;
        }

        /// <summary>
        /// Lists a file in a section as not processed.
        /// </summary>
        public static bool Insert(string dir, string logName, string fileName, string section)
        {
            return Update(dir, logName, section, fileName, false);
        }

        /// <summary>
        /// Sets the processed status of a file in a section, listing it when it is missing.
        /// </summary>
        public static bool Update(string dir, string logName, string section, string fileName, bool status)
        {
            string path = Path.Combine(dir, logName);
            string name = Path.GetFileNameWithoutExtension(fileName);
            using (ObmetroLocker.Create(path))
            {
                var doc = new XmlDocument();
                doc.Load(path);
                XmlNode sectionNode = doc.DocumentElement.SelectSingleNode(section) ??
                                      doc.DocumentElement.AppendChild(doc.CreateElement(section));
                var entry = (XmlElement)(sectionNode.SelectSingleNode(name) ?? sectionNode.AppendChild(doc.CreateElement(name)));
                entry.SetAttribute("status", status.ToString().ToLower());
                doc.Save(path);
            }
            return true;
        }

        /// <summary>
        /// The files of a section with the given status (false: not processed yet), as paths in the
        /// section's folder, where the exchange folder keeps them (client\, chicago\).
        /// </summary>
        public static List<string> NotProcessed(string dir, string logName, string section, bool status = false)
        {
            var files = new List<string>();
            string path = Path.Combine(dir, logName);
            if (!File.Exists(path))
                return files;
            var doc = new XmlDocument();
            using (ObmetroLocker.Create(path))
                doc.Load(path);
            foreach (XmlNode entry in doc.DocumentElement.SelectNodes(section + "/*[@status='" + status.ToString().ToLower() + "']"))
                files.Add(Path.Combine(dir, section, entry.Name + ".xml"));
            return files;
        }

        /// <summary>
        /// Reads a TXT log into a table with the columns Creator, Dir and Status; a header line is
        /// passed over.
        /// </summary>
        public static DataTable ReadTXTObjects(string path, Encoding encoding, string separator)
        {
            var table = new DataTable(Path.GetFileNameWithoutExtension(path));
            table.Columns.Add("Creator");
            table.Columns.Add("Dir");
            table.Columns.Add("Status");
            if (!File.Exists(path))
                return table;
            foreach (string line in File.ReadAllLines(path, encoding))
            {
                if (line.Trim().Length == 0)
                    continue;
                string[] values;
                if (separator == "FixedLength")
                    values = new[] { Cut(line, 0, 10), Cut(line, 10, 30), Cut(line, 40, 6) };
                else
                    values = line.Split(new[] { separator }, StringSplitOptions.None);
                if (values[0].Trim().Equals("Creator", StringComparison.OrdinalIgnoreCase))
                    continue;
                DataRow row = table.NewRow();
                for (int i = 0; i < 3 && i < values.Length; i++)
                    row[i] = values[i].Trim();
                table.Rows.Add(row);
            }
            return table;
        }

        private static string Cut(string line, int start, int length)
        {
            if (start >= line.Length)
                return string.Empty;
            return line.Substring(start, Math.Min(length, line.Length - start));
        }
    }
}
