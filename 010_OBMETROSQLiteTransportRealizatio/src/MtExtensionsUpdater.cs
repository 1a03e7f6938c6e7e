/*
 * Applies optional SQL extension scripts from the extensions folder to the SQLite databases with
 * the same names in the protocols folder. Update returns true at once when either folder is
 * missing or none of the four scripts exists. Otherwise it calls UpdateDbFile for four names in a
 * fixed order, and the && chain stops at the first failure. Each script runs in its own
 * transaction. After a commit, the first two databases also go through
 * UpdateLocalStorage.CheckReplicationVerstampInDb, which adds the replication column to tables
 * that lack it.
 */
using System.Data.SQLite;
using System.IO;

using SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SQLiteTransport.Realization;

namespace OBMETRO.SQLiteTransport.Realization
{
    public static class MtExtensionsUpdater
    {
        /// <summary>
        /// Both folders are relative, so they resolve against the process's current directory.
        /// </summary>
        const string ExtensionFolder = @".\MT\Extensions\";
        const string ProtocolFolder = @".\MT\MT_Protocols\";

        public static bool Update()
        {
            if (!Directory.Exists(ExtensionFolder) // такой папки нет
                || !Directory.Exists(ProtocolFolder) // такой папки нет
                || (!File.Exists(ExtensionFolder + "GeneralScheme.sql")  // не существуют никакие расширялки
                    && !File.Exists(ExtensionFolder + "LocalStorage.sql")
                    && !File.Exists(ExtensionFolder + "template_FullSend.sql")
                    && !File.Exists(ExtensionFolder + "template_Send.sql"))
               )
            {
                LogAdapter.Log(LogLevel.Info, "obmetro_SQLiteTransport", ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "MtExtensionsNotExists", true));
                return true;
            }

            // Short-circuit order matters: if GeneralScheme fails, LocalStorage and the templates
            // are not touched, and the caller gets false.
            return UpdateDbFile("GeneralScheme", true)
                   && UpdateDbFile("LocalStorage", true)
                   && UpdateDbFile("template_FullSend", false)
                   && UpdateDbFile("template_Send", false);
        }

        /// <summary>
        /// Returns true when the script is absent or ran and committed, and false on an
        /// SQLiteException. Other exception types propagate to the caller after the finally block.
        /// </summary>
        private static bool UpdateDbFile(string dbFileName, bool checkReplVerstamp)
        {
            SQLiteConnection conn = null;
            SQLiteTransaction trans = null;
            try
            {
                // A missing script for this one name counts as success, so the chain in Update
                // continues.
                if (!File.Exists(Path.Combine(ExtensionFolder, dbFileName + ".sql")))
                    return true;

                LogAdapter.Log(LogLevel.Info, "obmetro_SQLiteTransport",
                                      string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "StartUpdateMtExtension", true), dbFileName));
                conn = new SQLiteConnection("Data Source = " + Path.Combine(ProtocolFolder, dbFileName) + ".db3");
                conn.Open();
                trans = conn.BeginTransaction();

                SQLiteCommand command = conn.CreateCommand();
                // The whole script file is sent as one command text, so every statement in it runs
                // inside the single transaction opened above.
                command.CommandText = File.ReadAllText(Path.Combine(ExtensionFolder, dbFileName + ".sql"));
                command.ExecuteNonQuery();
 
                trans.Commit();
                // The connection is closed before the replication check because that check opens
                // its own connection to the same file.
                conn.Close();
                if (checkReplVerstamp)
                {
                    UpdateLocalStorage.CheckReplicationVerstampInDb(Path.Combine(ProtocolFolder, dbFileName) + ".db3");
                }

                LogAdapter.Log(LogLevel.Info, "obmetro_SQLiteTransport",
                                          string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "FinishUpdateMtExtension", true), dbFileName));
                return true;
            }
            catch (SQLiteException ex)
            {
                LogAdapter.Log(LogLevel.Error, "obmetro_SQLiteTransport", ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "ErrorUpdateMtExtensions", true), ex);
                // trans may still be null if the failure happened while opening the connection,
                // before any transaction existed.
                if (trans != null)
                    trans.Rollback();

                return false;
            }
            finally
            {
                // Covers both the error path and the early return for a missing script, where conn
                // is still null.
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                    conn.Close();
            }
        }
    }
}
