using System.Collections;
using System.Linq;
using System.Xml.Serialization;
using OBMETRO.SharedInterfaces.Specification;

namespace OBMETRO.CyroBex.Realization
{
    [System.Serializable]
    public class ObmetroLogs : ArrayList
    {
        public bool ContainsNode(long ID)
        {
            // Cast throws InvalidCastException if any element does not implement IObmetroLog; an empty
            // list returns false.
            return this.Cast<IObmetroLog>().Any(obmetroLog => obmetroLog.ID == ID);
        }

        public ObmetroLog GetNodeById(long ID)
        {
            // Matches the first entry with this ID only; duplicates stay behind, and null means no
            // match.
            return this.Cast<ObmetroLog>().FirstOrDefault(obmetroLog => obmetroLog.ID == ID);
        }

        /// <summary>
        /// Removes at most one entry per call, so repeat it to clear duplicate IDs.
        /// </summary>
        public bool RemoveNodeById(long ID)
        {
            ObmetroLog obmetroLog = GetNodeById(ID);
            if (obmetroLog != null)
            {
                Remove(obmetroLog);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The new indexer hides the ArrayList one and casts on read, so a non-ObmetroLog element
        /// throws here.
        /// </summary>
        [XmlArray(ElementName = "ObmetroLogs", IsNullable = true)]
        [XmlArrayItem(ElementName = "ObmetroLog", Type = typeof (ObmetroLog), IsNullable = false)]
        public new ObmetroLog this[int index]
        {
            get { return (ObmetroLog)base[index]; }
            set { base[index] = value; }
        }

        /// <summary>
        /// Builds a new list holding the same ObmetroLog references, filtered by NewNode; the source
        /// list is not changed.
        /// </summary>
        public ObmetroLogs GetLogs(bool isNew)
        {
            ObmetroLogs result = new ObmetroLogs();
            foreach (var obmetroLog in this.Cast<ObmetroLog>().Where(log => log.NewNode == isNew))
            {
                result.Add(obmetroLog);
            }
            return result;
        }
    }
}
