/*
 * Models serializable audit records of data-exchange events and a list that merges records sharing
 * the same `ID`. The full constructor describes a new event. The short constructor describes an
 * update to one and sets `IsUpdate`. `LogDataExchangeAuditList.Add` appends records with an unseen
 * `ID` and folds later ones into the earlier record, so each `ID` appears at most once when added
 * through this method.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Security.Permissions;


namespace OBMETRO.SharedInterfaces.Realization
{
    [Serializable]
    public class LogDataExchangeAudit
    {
        private AuditState _idState;
        private AuditEventType _idEventType;
        private DateTime _eventBeginDate;
        private DateTime? _eventEndDate;

        private string _source;
        private string _destination;

        private string _outercode;
        private string _description;

        private AuditReason _idReason;

        private bool _isUpdate;

        private bool _savedInDB;

        #region Static

        /// <summary>
        /// These static fields belong to the type, not to a record, so `XmlSerializer` does not
        /// write them with the list.
        /// </summary>
        public static DateTime Processing_Chicago2MT;
        public static DateTime GetData_Chicago2MT;


        public static long IdParent;
        public static long IdRoute;

        #endregion

        #region Constructors
        /// <summary>
        /// `XmlSerializer` needs a public parameterless constructor to rebuild records when reading
        /// a list.
        /// </summary>
        public LogDataExchangeAudit()
        {
        }

        public LogDataExchangeAudit(AuditState idState, AuditEventType idEventType, DateTime eventBeginDate, DateTime? eventEndDate, string source,
                                    string destination, string outercode, string description, AuditReason idReason)
        {
            _idState = idState;
            _idEventType = idEventType;

            _eventBeginDate = eventBeginDate;
            _eventEndDate = eventEndDate;

            _source = source;
            _destination = destination;

            _outercode = outercode;
            _description = description;

            _idReason = idReason;
        }

        /// <summary>
        /// This update form leaves event type, begin date, source and destination at their defaults
        /// and marks the record as an update.
        /// </summary>
        public LogDataExchangeAudit(AuditState idState, DateTime? eventEndDate, string outercode,  string description, AuditReason idReason)
        {
            _idState = idState;

            _eventEndDate = eventEndDate;

            _outercode = outercode;
            _description = description;

            _idReason = idReason;

            _isUpdate = true;
        }
        #endregion
        public AuditState State { get { return _idState; } set { _idState = value; } }
        public AuditEventType EventType { get { return _idEventType; } set { _idEventType = value; } }
        public DateTime BeginDate { get { return _eventBeginDate; } set { _eventBeginDate = value; } }
        public DateTime? EndDate { get { return _eventEndDate; } set { _eventEndDate = value; } }
        public string Source { get { return _source; } set { _source = value; } }
        public string Destination { get { return _destination; } set { _destination = value; } }
        /// <summary>
        /// `ID` exposes `_outercode`, the key that `LogDataExchangeAuditList` uses to find and
        /// merge records.
        /// </summary>
        public string ID { get { return _outercode; } set { _outercode = value; } }
        public string Description { get { return _description; } set { _description = value; } }
        public AuditReason Reason { get { return _idReason; } set { _idReason = value; } }

            public bool IsUpdate { get { return _isUpdate; } set { _isUpdate = value; } }

            /// <summary>
            /// `Processed` is excluded from XML, so it always reads back as `false` after
            /// deserialization.
            /// </summary>
            [XmlIgnoreAttribute]
            public bool Processed { get { return _savedInDB; } set { _savedInDB = value; } }
        }

    [XmlRoot("LogDataExchangeAudits")]
    public class LogDataExchangeAuditList: List<LogDataExchangeAudit>
    {
        /// <summary>
        /// `new` hides `List.Add` rather than overriding it, so adds made through a
        /// `List&lt;LogDataExchangeAudit&gt;` or `IList` reference skip this merging. A null record
        /// is ignored.
        /// </summary>
        public new void Add(LogDataExchangeAudit log)
        {
            if (log == null)
                return;

            LogDataExchangeAudit logExists = GetLogDataExchangeAuditByID(log.ID);
            if (logExists == null)
            {
                base.Add(log);
            }
            else
            {
                // The merge overwrites `State`, `EndDate` and `Reason` even when the incoming
                // values are null or default. `Source`, `Destination`, `BeginDate` and `EventType`
                // stay as first recorded.
                logExists.State = log.State;
                logExists.EndDate = log.EndDate;
                logExists.Reason = log.Reason;

                // Descriptions accumulate with `;` between them. Example: existing `"a"` plus
                // incoming `"b"` gives `"a;b"`, while an empty incoming description changes
                // nothing.
                if (!string.IsNullOrEmpty(log.Description))
                {
                    if (!string.IsNullOrEmpty(logExists.Description))
                        logExists.Description += ";";

                    logExists.Description += log.Description;
                }
            }
        }

        /// <summary>
        /// The search is linear and returns the first match, comparing with ordinal string
        /// equality. A null `id` matches a record whose `ID` is null.
        /// </summary>
        public LogDataExchangeAudit GetLogDataExchangeAuditByID(string id)
        {
            foreach (LogDataExchangeAudit audit in this)
                if (audit.ID == id)
                    return audit;

            return null;
        }
        }
}
