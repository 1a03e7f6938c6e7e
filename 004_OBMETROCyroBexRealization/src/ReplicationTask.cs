/*
 * Describes replication work as plain objects whose properties are set only by their constructors.
 * The base holds the DEMode and a timeout flag. One subclass adds an action, group name, numeric
 * context node and settings text. The other adds an action, version, string context ID and input
 * and output paths.
 */
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.CyroBex.Realization
{
    public class ReplicationTask
    {
        public ReplicationTask(DEMode mode, bool infiniteTimeout)
        {
            Mode = mode;
            InfiniteTimeout = infiniteTimeout;
        }

        public DEMode Mode { get; private set; }
        public bool InfiniteTimeout { get; private set; }
    }

    public class ReplicationSyncTask : ReplicationTask
    {
        /// <summary>
        /// Action comes first here, before mode and timeout; only mode and infiniteTimeout are
        /// passed to the base.
        /// </summary>
        public ReplicationSyncTask(CyroBexActionMode action, DEMode mode, bool infiniteTimeout, string groupName,
                                   long contextNodeId, string settings)
            : base(mode, infiniteTimeout)
        {
            Action = action;
            GroupName = groupName;
            ContextNodeID = contextNodeId;
            Settings = settings;
        }

        public CyroBexActionMode Action { get; private set; }
        public string GroupName { get; private set; }
        public long ContextNodeID { get; private set; }
        public string Settings { get; private set; }
    }

    public class ReplicationSyncMtTask : ReplicationTask
    {
        /// <summary>
        /// Unlike ReplicationSyncTask, action comes third, after mode and timeout, so callers must
        /// follow this order.
        /// </summary>
        public ReplicationSyncMtTask(DEMode mode, bool infiniteTimeout, CyroBexActionMode action, string version,
                                     string contextId, string inPath, string outPath)
            : base(mode, infiniteTimeout)
        {
            Action = action;
            Version = version;
            ContextID = contextId;
            InPath = inPath;
            OutPath = outPath;
        }

        public CyroBexActionMode Action { get; private set; }
        public string Version { get; private set; }
        /// <summary>
        /// Context identifier is a string here, whereas ReplicationSyncTask keeps a numeric
        /// ContextNodeID.
        /// </summary>
        public string ContextID { get; private set; }
        public string InPath { get; private set; }
        public string OutPath { get; private set; }
    }
}
