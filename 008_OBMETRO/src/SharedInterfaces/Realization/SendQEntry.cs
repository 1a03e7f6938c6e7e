/*
 * Holds a session number, a timestamp, a group name and an AutoResetEvent for one queued send.
 */
using System;
using System.Threading;

namespace SharedInterfaces.Realization
{
    public class SendQEntry
    {
        public UInt64 Session;
        public DateTime Timestamp;
        public string Group;
        public AutoResetEvent Trigger;
    }
}
