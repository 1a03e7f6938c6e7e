/*
 * Caps bursts of log messages that share a filter code. Enqueue drops a coded message once six
 * with that code are already queued, and records timing between repeats. TryDequeue drains a side
 * queue first. When a dequeued coded message leaves exactly four peers behind, it returns a
 * generated summary instead and parks the real message for the next call. AllFilteredItemsIsClosed
 * uses the recorded times to judge whether repeats have gone quiet.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;

namespace SharedInterfaces.Realization
{
    /// <summary>
    /// Очередь сообщений лога с фильтрацией повторяющихся сообщений по коду.
    /// Сообщения с одинаковым кодом сверх maxFilterCount в очередь не добавляются.
    /// </summary>
    public class MessagesQueueWrapper : ConcurrentQueue<ReplicationLogMessage>
    {
        private int _maxFilterCount = 5;
        private ConcurrentQueue<ReplicationLogMessage> firstFilterdItems = new ConcurrentQueue<ReplicationLogMessage>();

        private TimeSpan? _maxFilteredMessageTime;
        private DateTime? _lastFilteredMessageTime;

        /// <summary>
        /// This method hides rather than overrides the base Enqueue, so filtering applies only when
        /// it is called through a MessagesQueueWrapper reference.
        /// </summary>
        public void Enqueue(ReplicationLogMessage message)
        {
            if (!string.IsNullOrEmpty(message.FilterCode))
            {
                _lastFilteredMessageTime = message.CrDate;
                var sameMessages = ToArray().Where(m => message.FilterCode.Equals(m.FilterCode));

                if (sameMessages.Count() > 0)
                {
                    // The gap is measured to the newest queued peer, e.g. a peer set at t and a
                    // new message at t+3 s give 3 s, kept only if larger than the stored gap.
                    if (_maxFilteredMessageTime == null) _maxFilteredMessageTime = message.CrDate - sameMessages.Last().CrDate;
                    else
                    {
                        var itemFilteredMessageTime = message.CrDate - sameMessages.Last().CrDate;
                        if (itemFilteredMessageTime > _maxFilteredMessageTime) _maxFilteredMessageTime = message.CrDate - sameMessages.Last().CrDate;
                    }
                }
                
                // This check follows the timing update, so a dropped message still moves both
                // timestamps.
                if (sameMessages.Count() > _maxFilterCount) return;
            }
            
            base.Enqueue(message);
        }

        /// <summary>
        /// Извлекает сообщение из очереди.
        /// Если в очереди остаётся maxFilterCount-1 сообщений с тем же кодом, вместо него выдаётся сводное сообщение,
        /// а само сообщение выдаётся при следующем вызове.
        /// </summary>
        public new bool TryDequeue(out ReplicationLogMessage message)
        {
            if (firstFilterdItems.Count > 0 && firstFilterdItems.TryDequeue(out message)) return true;

            if (!base.TryDequeue(out message)) return false;

            if (string.IsNullOrEmpty(message.FilterCode)) return true;

            var currFilterCode = message.FilterCode;
            // Counts same-coded peers still queued. Exactly four triggers the summary: with five
            // queued it replaces the first, with six the second, and with four or fewer it never
            // appears.
            if (ToArray().Where(m => currFilterCode.Equals(m.FilterCode)).Count() != _maxFilterCount - 1) return true;

            string resourceSrcName = string.Empty;
            // Unless the first part is "Message", the first two dot-separated parts name a
            // resource, so such codes need at least one dot.
            var filterCodes = currFilterCode.Split('.');
            if (filterCodes[0] != "Message") resourceSrcName = ResourcesManager.Instance().GetMember(filterCodes[0], filterCodes[1]);
            
            var messageText = string.Format(ResourcesManager.Instance().GetMember("cyroBex", "FindSameTypeMessages"), " >" + _maxFilterCount);

            messageText += string.Format(ResourcesManager.Instance().GetMember("cyroBex", "TemplateOfMessages"), resourceSrcName);

            messageText += string.Format(ResourcesManager.Instance().GetMember("cyroBex", "FirstMessages"), _maxFilterCount);

            // The summary copies source name, level, exception and time from the displaced message
            // and is addressed to Log.
            var logMessage = new SubjectState();
            logMessage.SetAttribute("SrcName", message.BaseSubject.GetAttribute("SrcName"));
            logMessage.SetAttribute("DstName", "Log");
            logMessage.SetAttribute("Level", message.Level);
            logMessage.SetAttribute("Message", messageText);
            if (message.Exception != null) logMessage.SetAttribute("Exception", message.Exception);
            logMessage.SetTime = message.BaseSubject.SetTime;
            firstFilterdItems.Enqueue(message);
            message = new ReplicationLogMessage(logMessage);
            return true;
        }

        public bool AllFilteredItemsIsClosed
        {
            get
            {
                // A coded message that never met a queued peer leaves the gap null and gives
                // false. Otherwise the silence since the last coded message must exceed five times
                // the longest gap, e.g. 2 s needs over 10 s.
                if (_lastFilteredMessageTime == null && _maxFilteredMessageTime == null) return true;
                if (_lastFilteredMessageTime == null || _maxFilteredMessageTime == null) return false;

                return ((DateTime.Now - (DateTime)_lastFilteredMessageTime).TotalSeconds > (((TimeSpan)_maxFilteredMessageTime).TotalSeconds * _maxFilterCount));
            }
        }
    }

    public class ReplicationLogMessage
    {
        public LogLevel Level { get; set; }
        public string Message { get; set; }
        public Exception Exception { get; set; }
        public bool Flush { get; set; }
        public string FilterCode { get; set; }
        public string SrcName { get; set; }
        public DateTime CrDate
        {
            get
            {
                return BaseSubject.SetTime;
            }
        }
        public ISubjectState BaseSubject { get; private set; }

        /// <summary>
        /// Reads each attribute only when present, mapping MsgCode to FilterCode and SyncCall to
        /// Flush; CrDate is read from SetTime on each access.
        /// </summary>
        public ReplicationLogMessage(ISubjectState subj)
        {
            BaseSubject = subj;
            if (subj.GetAttribute("Level") != null) Level = (LogLevel)subj.GetAttribute("Level");
            if (subj.GetAttribute("Message") != null) Message = (string)subj.GetAttribute("Message");
            if (subj.GetAttribute("MsgCode") != null) FilterCode = (string)subj.GetAttribute("MsgCode");
            if (subj.GetAttribute("Exception") != null) Exception = (Exception)subj.GetAttribute("Exception");
            if (subj.GetAttribute("SyncCall") != null) Flush = (bool)subj.GetAttribute("SyncCall");
            if (subj.GetAttribute("SrcName") != null) SrcName = (string)subj.GetAttribute("SrcName");
        }
    }
}
