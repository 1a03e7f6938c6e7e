/*
 * When an inbound messages DataSet has rows in messages_messagesets, empties the messages_agent
 * and messages_buypoint tables and their messages_messageagents and messages_messagebuypoints link
 * tables. The set rows are then the only ones left and the changes are committed. Outbound data
 * passes through unchanged.
 */
using System;
using System.Data;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
    class MessagesStrategy : DataProcessingStrategy
    {
        public MessagesStrategy(SyncTransport transport) : base(transport) { }

        internal override object ProcessingFromXml(object obj)
        {
            DataTable messages_agents = ((DataSet)obj).Tables["messages_messageagents"];
            DataTable messages_messageBuypoints = ((DataSet)obj).Tables["messages_messagebuypoints"];
            DataTable messages_sets = ((DataSet)obj).Tables["messages_messagesets"];
            // With no set rows, or no set table, the DataSet is returned untouched.
            if (messages_sets != null && messages_sets.Rows.Count > 0)
            {
                // Each Clear runs only if its table exists. An exception from any Clear skips the
                // remaining ones and is swallowed, and AcceptChanges still runs afterwards.
                try
                {
                    if (((DataSet)obj).Tables["messages_agent"] != null)
                    {
                        ((DataSet)obj).Tables["messages_agent"].Clear();
                    }
                    if (messages_agents != null)
                    {
                        messages_agents.Clear();
                    }
                    if (((DataSet)obj).Tables["messages_buypoint"] != null)
                    {
                        ((DataSet)obj).Tables["messages_buypoint"].Clear();
                    }
                    if (messages_messageBuypoints != null)
                    {
                        messages_messageBuypoints.Clear();
                    }
                }
                catch (Exception) { }
                ((DataSet)obj).AcceptChanges();
            }
            return obj;
        }



        internal override object ProcessingToXml(object obj)
        {
            return obj;
        }
    }
}
