/*
 * Records exchanges with MT as audit entries and finds the MT sync folder. CreateAndSendLogAudit
 * sends an in-progress audit and returns it. The caller later passes that same object to
 * LogFailExchange or LogSuccessExchange, which overwrite its end state and send it again.
 * SyncFolderMT reads the folder once from a transport config file and caches it in a static field.
 * ClearSyncProcData passes a route to the database session cleanup only when a database object
 * exists.
 */
using System;
using System.IO;
using System.Xml;

using OBMETRO.SharedInterfaces.Realization;

using SharedInterfaces.Realization;

namespace OBMETRO.Sheduler
{
    /// <summary>
    /// Класс для вспомогательных методов по обмену с МТ.
    /// </summary>
    public class MtExhangeUtils
    { 
        /// <summary>
        /// Создает и отправляет аудит.
        /// </summary>
        /// <param name="auditType">The audit type.</param>
        /// <param name="routeCode">The route.</param>
        /// <param name="action">The action.</param>
        /// <returns>
        /// Аудит.
        /// </returns>
        public static LogDataExchangeAudit CreateAndSendLogAudit(AuditEventType auditType, string routeCode, ActionType action)
        { 
            var partnerDescription = string.Format(ResourcesManager.Instance().GetMember("brasaLix", "LogAuditAgentDesc"), routeCode); 

            // Sender and receiver swap on action. For send, the LogAuditCODesc resource is the
            // sender and the route's partner description is the receiver; for any other action the
            // order is reversed. Each call gets a fresh GUID.
            var audit = new LogDataExchangeAudit(AuditState.Audit_State_Progress, auditType, DateTime.Now, null, action == ActionType.send ? ResourcesManager.Instance().GetMember("brasaLix", "LogAuditCODesc") : partnerDescription, action == ActionType.send ? partnerDescription : ResourcesManager.Instance().GetMember("brasaLix", "LogAuditCODesc"), Guid.NewGuid().ToString(), ResourcesManager.Instance().GetMember("brasaLix", "ExchangeWithMTDesc"), AuditReason.Audit_Reason_Null);

            SheduleWorker.SendSaveLogDataExchangeAudit(audit, routeCode); 

            return audit;
        }

        /// <summary>
        /// Logs the fail.
        /// </summary>
        /// <param name="audit">The audit.</param>
        /// <param name="routeCode">The route code.</param>
        /// <param name="errorMsg">The error message.</param>
        public static void LogFailExchange(LogDataExchangeAudit audit, string routeCode, string errorMsg)
        {
            if(audit != null)
            {
                // Fields are changed in place on the object returned by CreateAndSendLogAudit, so
                // the same audit is sent a second time with IsUpdate set.
                audit.Processed = false;
                audit.IsUpdate = true;
                audit.EndDate = DateTime.Now; 
                audit.Reason = AuditReason.Audit_Reason_Error;
                audit.State = AuditState.Audit_State_Fail;
                audit.Description = string.Empty;

                SheduleWorker.SendSaveLogDataExchangeAudit(audit, routeCode);
            }
            else
            {
                // errorMsg is used only here; when an audit exists, the message is not stored on
                // it.
                LogAdapter.Log(LogLevel.Error, "", string.Format(ResourcesManager.Instance().GetMember("brasaLix", "ErrorLoggingExchangeWithMT"), errorMsg));
            }
        }
         
        /// <summary>
        /// Unlike LogFailExchange, there is no null check here, so audit must not be null. Reason
        /// keeps the value set at creation.
        /// </summary>
        public static void LogSuccessExchange(LogDataExchangeAudit audit, string routeCode)
        {
            audit.Processed = false;
            audit.IsUpdate = true;
            audit.EndDate = DateTime.Now;             
            audit.State = AuditState.Audit_State_Success;
            audit.Description = string.Empty;

            SheduleWorker.SendSaveLogDataExchangeAudit(audit, routeCode);
        }

        /// <summary>
        /// Empty means not yet resolved. A failed read is not cached, so the next call reads the
        /// file again, and so does an empty configured value.
        /// </summary>
        private static string _mtSyncFolder = string.Empty;
        /// <summary>Путь обменя с МТ</summary>
        public static string SyncFolderMT()
        {
            if(!string.IsNullOrEmpty(_mtSyncFolder))
            {
                return _mtSyncFolder;
            }

            try
            {
                // The path is relative and resolves against the process working directory; on
                // Windows it becomes Synchronization\Config\obmetro_SyncTransport.dll.config.
                var mtPath = string.Format("Synchronization{0}Config{0}obmetro_SyncTransport.dll.config", Path.DirectorySeparatorChar);
                var xDoc = new XmlDocument();
                // This stops the document from resolving external resources referenced in the XML.
                xDoc.XmlResolver = null;
                xDoc.Load(mtPath);
                // A missing node or attribute throws NullReferenceException, which the catch turns
                // into a warning and an empty result.
                _mtSyncFolder = xDoc.DocumentElement.SelectSingleNode("/configuration/asmSettings/add[@key='Path']").Attributes["value"].Value;

                return _mtSyncFolder;
            }
            catch(Exception ex)
            {
                SheduleWorker.Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("brasaLix", "UnknownASExchangePath"), ex.Message));
                return string.Empty;
            }
        }        

        internal static void ClearSyncProcData(string routeContext)
        {
            // Without a database object the call does nothing.
            if(SheduleWorker.MsSqlDb != null)
            {
                SheduleWorker.MsSqlDb.ClearMTSession(routeContext);
            }
        }
    }
}
