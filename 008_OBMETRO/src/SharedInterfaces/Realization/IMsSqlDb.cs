/*
 * Declares a database wrapper's operations: connection checks, replica version upkeep, pings, node
 * data, schema updates, session clearing, presenter lookup and stored procedure calls.
 */
using System.Collections.Generic;
using System.Collections;
using System.Data;

namespace SharedInterfaces.Realization
{
    public interface IMsSqlDb
    {
        bool CheckConnection(bool showMessage, bool storeConnOpened);
        /// <summary>
        /// Получить список дистрибуторов для отлова
        /// </summary>
        Dictionary<long, string> BackProbeDistributors();
        /// <summary>
        /// Обвновить версию реплики на репликаторе
        /// </summary>
        void UpdateReplVersion(string replVersionDesc, string updateReplVersion);

        void ClearParallelImportSync();

        void RemoveReplVersion(string replVersion);

        /// <summary>
        /// ipInternal defaults to null, so callers may pass only ip and nodeId.
        /// </summary>
        void StorePing(string ip, long nodeId, string ipInternal = null);

        void Init(bool checkConnection);

        ArrayList GetNewDocsList(string checkGroup);

        void UpdateDbSchema();

        /// <summary>
        /// routeContext defaults to an empty string when the caller omits it.
        /// </summary>
        void ClearMTSession(string routeContext = "");

        /// <summary>
        /// Takes a list of image ids plus task and route strings, and returns the rows as a
        /// DataTable.
        /// </summary>
        DataTable Presenters(List<string> imageIds, string task_id, string route_code);

        /// <summary>
        /// spArg is untyped, and the result comes back only as a bool.
        /// </summary>
        bool ExecSP(string spName, object spArg);
    }
}
