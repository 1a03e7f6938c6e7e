/*
 * Keeps a list of sync log entries, each a file name plus a list of strings, in an XML file named
 * after the executing assembly with a ".log" suffix, resolved against the current directory. Read
 * clears the list and reloads it from that file; Save overwrites the file with the current
 * entries.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml;

namespace OBMETRO.SyncTransport.Realization
{
    class SyncFileLog : ArrayList
    {
        /// <summary>
        /// Hides the untyped ArrayList indexer, so reading an element that is not a SyncItemLog
        /// throws InvalidCastException.
        /// </summary>
        public new SyncItemLog this[int index]
        {
            get { return (SyncItemLog)base[index]; }
            set { base[index] = value; }
        }

        public Boolean Read()
        {
            Clear();
            // A missing log counts as success and leaves the list empty.
            if (!File.Exists(Assembly.GetExecutingAssembly().GetName().Name + ".log"))
                return true;
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched during Load.
            doc.XmlResolver = null;
            try
            {
                doc.Load(Assembly.GetExecutingAssembly().GetName().Name + ".log");
                // Yields null when the root element is not named "log", so nothing is added.
                var n = doc["log"];
                if (n != null)
                    foreach (XmlElement e in n.ChildNodes)
                    {
                        var sli = new SyncItemLog { FileName = e.GetAttribute("FileName") };
                        // An empty attribute splits into one empty string, so that entry gets a
                        // single "" item.
                        string[] rbs = e.GetAttribute("ReadBOs").Split(';');
                        foreach (string s in rbs)
                            sli.ReadBOs.Add(s);
                        Add(sli);
                    }
            }
            catch
            {
                // Any load or parse failure returns false, keeping whatever entries were already
                // added.
                return false;
            }
            return true;
        }

        public void Save()
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("log"));
            foreach (SyncItemLog sil in this)
            {
                XmlElement el = doc.CreateElement("entry");
                el.SetAttribute("FileName", sil.FileName);
                // Joins the items with ';', the same separator Read splits on.
                string s = string.Empty;
                foreach (string r in sil.ReadBOs)
                {
                    if (s != string.Empty)
                        s += ";";
                    s += r;
                }
                el.SetAttribute("ReadBOs", s);
                if (doc.DocumentElement != null)
                    doc.DocumentElement.AppendChild(el);
            }
            // FileMode.Create truncates an existing log before writing.
            using (var st = new FileStream(Assembly.GetExecutingAssembly().GetName().Name + ".log", FileMode.Create))
            {
                doc.Save(st);
                st.Flush();
            }
        }
    }

    public class SyncItemLog
    {
        public string FileName;
        public ArrayList ReadBOs = new ArrayList();
    }
}
