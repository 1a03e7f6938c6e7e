/*
 * Holds a context id and action-group details, and compares two instances by value while ignoring
 * letter case; == and != are built on that comparison.
 */
using System;

namespace OBMETRO.Sheduler
{
    public class TaskContext
    {
        public string ContextId { get; set; }
        public string ActionGroupDetails { get; set; }

        public TaskContext(string contextId, string actiongroup)
        {
            this.ContextId = contextId;
            ActionGroupDetails = actiongroup;
        }

        public override bool Equals(object obj)
        {
            if (obj is TaskContext)
            {
                TaskContext other = (TaskContext)obj;
                // If one side's value is null or empty and the other side's is not, the instances
                // are unequal before any text is compared.
                if ((string.IsNullOrEmpty(this.ContextId) && !string.IsNullOrEmpty(other.ContextId))
                    || (!string.IsNullOrEmpty(this.ContextId) && (string.IsNullOrEmpty(other.ContextId)))
                    || (string.IsNullOrEmpty(this.ActionGroupDetails) && !string.IsNullOrEmpty(other.ActionGroupDetails))
                    || (!string.IsNullOrEmpty(this.ActionGroupDetails) && (string.IsNullOrEmpty(other.ActionGroupDetails))))
                    return false;
                // Both fields must match ignoring case, so ("Job1", "Daily") equals ("JOB1",
                // "daily").
                return string.Equals(this.ContextId, other.ContextId, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(this.ActionGroupDetails, other.ActionGroupDetails, StringComparison.OrdinalIgnoreCase);
            }
            // Any object that is not a TaskContext, including null, goes to object.Equals, which
            // compares references.
            return base.Equals(obj);
        }

        public static bool operator ==(TaskContext key1, TaskContext key2)
        {
            // Two nulls give true; a null with a non-null gives false.
            return ReferenceEquals(key1, key2) || (!ReferenceEquals(key1, null) && !ReferenceEquals(key2, null) && key1.Equals(key2));
        }

        public static bool operator !=(TaskContext key1, TaskContext key2)
        {
            return !(key1 == key2);
        }
    }
}
