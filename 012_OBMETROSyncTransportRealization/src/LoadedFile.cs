/*
 * Keeps an XML-serializable list of records, each pairing a file path and a rule name with a
 * timestamp, and looks up a record by path and rule. XmlSerializer writes the list under a
 * LoadedFiles root, with each record's three values as attributes.
 */
using System;
using System.Xml.Serialization;

namespace OBMETRO.SyncTransport.Realization
{
    [XmlRoot("LoadedFiles")]
    public class LoadedFiles : System.Collections.Generic.List<LoadedFile>
    {
        public LoadedFile GetLoadedFileByPath(string fileName, string groupRuleName)
        {
            foreach (LoadedFile file in this)
            {
                // Both values are compared ordinally, ignoring case; the first match wins, so
                // later duplicates are never returned.
                if (file.FileName.Equals(fileName, StringComparison.OrdinalIgnoreCase) && file.Rule.Equals(groupRuleName, StringComparison.OrdinalIgnoreCase))
                    return file;
            }

            // Reached when nothing matches, including on an empty list.
            return null;
        }
    }

    public class LoadedFile
    {
        private string _fileName;
        private string _rule;
        private DateTime _lastTimeWrite;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create records when reading.
        /// </summary>
        public LoadedFile()
        { }

        public LoadedFile(string fileName, string rule, DateTime loadDateTime)
        {
            _fileName = fileName;
            _rule = rule;
            _lastTimeWrite = loadDateTime;
        }

        [XmlAttribute("path")]
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        [XmlAttribute("rule")]
        public string Rule
        {
            get { return _rule; }
            set { _rule = value; }
        }

        /// <summary>
        /// The constructor's loadDateTime argument fills this value.
        /// </summary>
        [XmlAttribute("loadDateTime")]
        public DateTime LastTimeWrite
        {
            get { return _lastTimeWrite; }
            set { _lastTimeWrite = value; }
        }
    }
}
