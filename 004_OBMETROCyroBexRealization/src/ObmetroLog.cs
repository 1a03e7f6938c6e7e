/*
 * Serializable log record implementing IObmetroLog, holding a node ID and last ID, an action, a
 * replication version field, and flags for new and replicatable nodes.
 */
using OBMETRO.SharedInterfaces.Specification;

namespace OBMETRO.CyroBex.Realization
{
	[System.Serializable]
	public class ObmetroLog : IObmetroLog
	{
        public string Action { get; set; }
        public string VersionReplication;
        
        public long ID { get; set; }

        public long ObmetroLastID { get; set; }

        public bool NewNode { get; set; }

	    public bool IsReplicatable { get; set; }
	}
}
